// Stand-in for 2D Toolkit's tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite and tk2dSpriteDefinition: a sprite shown
// by name (placeholder art), with a colour, a scale (FlipX mirrors it) and local bounds. Nothing is drawn; the
// GameObject gets the Renderer that the real sprite requires.
using System;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public abstract class tk2dBaseSprite : MonoBehaviour
{
	[SerializeField] protected Color _color = Color.white;
	[SerializeField] protected Vector3 _scale = new Vector3(1f, 1f, 1f);
	[SerializeField] protected string _spriteName;

	public Color color { get { return _color; } set { _color = value; } }
	public bool FlipX
	{
		get { return _scale.x < 0f; }
		set { _scale.x = value ? -Mathf.Abs(_scale.x) : Mathf.Abs(_scale.x); }
	}

	public tk2dSpriteDefinition CurrentSprite { get { return new tk2dSpriteDefinition { name = _spriteName }; } }

	/// <summary>Shows the sprite of that name.</summary>
	public bool SetSprite(string spriteName)
	{
		_spriteName = spriteName;
		return true;
	}

	/// <summary>Local-space bounds of the sprite mesh (placeholder art has none), scaled by the sprite's scale.</summary>
	public virtual Bounds GetBounds()
	{
		return ScaledBounds(Vector3.zero, Vector3.zero);
	}

	protected Bounds ScaledBounds(Vector3 center, Vector3 size)
	{
		return new Bounds(new Vector3(center.x * _scale.x, center.y * _scale.y, center.z * _scale.z),
			new Vector3(Mathf.Abs(size.x * _scale.x), Mathf.Abs(size.y * _scale.y), Mathf.Abs(size.z * _scale.z)));
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

/// <summary>A nine-sliced sprite drawn at `dimensions` texels (a world unit each), anchored at its lower left (tk2d's default).</summary>
public class tk2dSlicedSprite : tk2dBaseSprite
{
	[SerializeField] Vector2 _dimensions = new Vector2(50f, 50f);
	public Vector2 dimensions { get { return _dimensions; } set { _dimensions = value; } }

	public override Bounds GetBounds()
	{
		Vector3 size = new Vector3(_dimensions.x, _dimensions.y, 0f);
		return ScaledBounds(size * 0.5f, size);
	}
}

[Serializable]
public class tk2dSpriteDefinition
{
	public string name;
}
