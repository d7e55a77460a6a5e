// Stand-in for 2D Toolkit's sprite collection data and sprite definitions: a named list of sprites with
// their local bounds. Art is a placeholder, so a definition is a name, bounds and a texel size.
using System;
using UnityEngine;

public class tk2dSpriteCollectionData : ScriptableObject
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

	public int GetSpriteIdByName(string name)
	{
		for (int i = 0; i < spriteDefinitions.Length; i++)
			if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name) return i;
		return -1;
	}
}

[Serializable]
public class tk2dSpriteDefinition
{
	public string name;
	// boundsData[0] is the centre and boundsData[1] the size, in the sprite's local space.
	public Vector3[] boundsData = { Vector3.zero, Vector3.zero };
	// World units per texel (used by sliced sprites, whose size is given in texels).
	public Vector2 texelSize = new Vector2(1f, 1f);
}
