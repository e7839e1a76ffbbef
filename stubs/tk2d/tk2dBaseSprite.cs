// Plain stand-in for the 2D Toolkit plug-in: a sprite that keeps its values and draws nothing.
using UnityEngine;

/// <summary>
/// Base of the sprites. The art is missing, so a sprite is its collection, sprite id, colour and
/// size; setting them keeps the values, nothing is drawn.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : tk2dGuiElement
{
	[SerializeField] tk2dSpriteCollectionData m_Collection = null;
	[SerializeField] int m_SpriteId = 0;
	[SerializeField] Color m_Color = Color.white;

	/// <summary>
	/// Width and height of the sprite in local units.
	/// </summary>
	public Vector2 size = Vector2.zero;

	Collider m_Collider = null;

	/// <summary>
	/// A sprite given no collection uses tk2dSpriteCollectionData.defaultCollection.
	/// </summary>
	public tk2dSpriteCollectionData collection
	{
		get
		{
			if (m_Collection == null) m_Collection = tk2dSpriteCollectionData.defaultCollection;
			return m_Collection;
		}
		set { m_Collection = value; }
	}

	public int spriteId { get { return m_SpriteId; } set { m_SpriteId = value; } }

	public Color color { get { return m_Color; } set { m_Color = value; } }

	public int GetSpriteIdByName(string name)
	{
		return collection.GetSpriteIdByName(name);
	}

	public Collider cachedCollider
	{
		get
		{
			if (m_Collider == null) m_Collider = GetComponent<Collider>();
			return m_Collider;
		}
	}

	/// <summary>
	/// Adds a new box collider the size of the sprite (one unit deep) and makes it cachedCollider.
	/// </summary>
	public void CreateCollider()
	{
		BoxCollider box = gameObject.AddComponent<BoxCollider>();
		box.size = new Vector3(size.x, size.y, 1f);
		m_Collider = box;
	}
}
