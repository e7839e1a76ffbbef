using UnityEngine;

/// <summary>
/// Base of every tk2d GUI piece (sprites, text meshes, buttons, gradients). It caches the
/// components menus and animations look up each frame; a lookup that finds nothing stays null and
/// is tried again on the next get.
/// </summary>
public class tk2dGuiElement : MonoBehaviour, tk2dRuntime.ISpriteCollectionForceBuild
{
	Transform m_CachedTransform = null;
	Renderer m_CachedRenderer = null;
	tk2dBaseSprite m_CachedSprite = null;
	tk2dTextMesh m_CachedText = null;
	tk2dButton m_CachedButton = null;
	FourVertexGradient m_CachedGradient = null;

	public Transform cachedTransform
	{
		get
		{
			if (m_CachedTransform == null) m_CachedTransform = transform;
			return m_CachedTransform;
		}
	}

	public Renderer cachedRenderer
	{
		get
		{
			if (m_CachedRenderer == null) m_CachedRenderer = GetComponent<Renderer>();
			return m_CachedRenderer;
		}
	}

	/// <summary>
	/// Any sprite on the object: plain, sliced or animated.
	/// </summary>
	public tk2dBaseSprite cachedSprite
	{
		get
		{
			if (m_CachedSprite == null) m_CachedSprite = GetComponent<tk2dBaseSprite>();
			return m_CachedSprite;
		}
	}

	public tk2dTextMesh cachedText
	{
		get
		{
			if (m_CachedText == null) m_CachedText = GetComponent<tk2dTextMesh>();
			return m_CachedText;
		}
	}

	public tk2dButton cachedButton
	{
		get
		{
			if (m_CachedButton == null) m_CachedButton = GetComponent<tk2dButton>();
			return m_CachedButton;
		}
	}

	public FourVertexGradient cachedGradient
	{
		get
		{
			if (m_CachedGradient == null) m_CachedGradient = GetComponent<FourVertexGradient>();
			return m_CachedGradient;
		}
	}

	// tk2dRuntime.ISpriteCollectionForceBuild: elements that draw from a sprite collection
	// override these so a rebuilt collection can refresh them.
	public virtual bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection) { return false; }
	public virtual void ForceBuild() { }
}
