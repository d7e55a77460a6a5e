// Stand-in for 2D Toolkit's tk2dBaseSprite, tk2dSprite and tk2dSlicedSprite: a sprite shown by name from
// its collection, with a colour, a scale (FlipX mirrors it) and local bounds. Nothing is drawn; the
// GameObject gets the Renderer that the real sprite requires.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public abstract class tk2dBaseSprite : MonoBehaviour
{
	[SerializeField] protected tk2dSpriteCollectionData collection;
	[SerializeField] protected Color _color = Color.white;
	[SerializeField] protected Vector3 _scale = new Vector3(1f, 1f, 1f);
	[SerializeField] protected int _spriteId = 0;
	// With no collection, a sprite is just its name (placeholder art).
	[SerializeField] protected string _spriteName;

	public Color color { get { return _color; } set { _color = value; } }
	public bool FlipX
	{
		get { return _scale.x < 0f; }
		set { _scale.x = value ? -Mathf.Abs(_scale.x) : Mathf.Abs(_scale.x); }
	}

	public tk2dSpriteDefinition CurrentSprite
	{
		get
		{
			if (collection != null && _spriteId >= 0 && _spriteId < collection.spriteDefinitions.Length) return collection.spriteDefinitions[_spriteId];
			return new tk2dSpriteDefinition { name = _spriteName };
		}
	}

	/// <summary>Shows the sprite of that name; false (and an error, as tk2d logs) when the collection has none.</summary>
	public bool SetSprite(string spriteName)
	{
		if (collection != null)
		{
			int id = collection.GetSpriteIdByName(spriteName);
			if (id < 0)
			{
				Debug.LogError("SetSprite - Sprite not found in collection: " + spriteName);
				return false;
			}
			_spriteId = id;
		}
		_spriteName = spriteName;
		return true;
	}

	/// <summary>Local-space bounds of the sprite mesh, scaled by the sprite's scale.</summary>
	public virtual Bounds GetBounds()
	{
		tk2dSpriteDefinition def = CurrentSprite;
		return ScaledBounds(def.boundsData[0], def.boundsData[1]);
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

/// <summary>A nine-sliced sprite drawn at `dimensions` texels, anchored at its lower left (tk2d's default).</summary>
public class tk2dSlicedSprite : tk2dBaseSprite
{
	[SerializeField] Vector2 _dimensions = new Vector2(50f, 50f);
	public Vector2 dimensions { get { return _dimensions; } set { _dimensions = value; } }

	public override Bounds GetBounds()
	{
		Vector2 texel = CurrentSprite.texelSize;
		Vector3 size = new Vector3(_dimensions.x * texel.x, _dimensions.y * texel.y, 0f);
		return ScaledBounds(size * 0.5f, size);
	}
}
