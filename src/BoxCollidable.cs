using UnityEngine;

public class BoxCollidable : MonoBehaviour {

	private Transform m_Transform;
	private BoxCollider m_Collider;
	public float friction = 0.0f;
	private bool m_AlwaysEnabled = false;
	
	void Awake ()
	{
		// Colliders start off in play mode and turn on only while a camera sees the renderer. In
		// the editor they stay as they are.
		if (Application.isPlaying && !alwaysEnabled) cachedCollider.enabled = false;
	}
	
	void OnBecameVisible()
	{
		if (!alwaysEnabled) cachedCollider.enabled = true;	
	}
	
	void OnBecameInvisible()
	{
		if (Application.isPlaying && !alwaysEnabled) cachedCollider.enabled = false;	
	}
	
    public Transform cachedTransform{
		get{
			if(m_Transform == null){
				m_Transform = transform;	
			}
			return m_Transform;
		}
    }
	
    public BoxCollider cachedCollider{
		get{
			if(m_Collider == null){
				m_Collider = GetComponent<BoxCollider>();	
			}
			return m_Collider;
		}
    }
	
	public bool alwaysEnabled {
		get {
			return m_AlwaysEnabled;
		}
		set {
			m_AlwaysEnabled = value;
			// Turning the flag off leaves the collider enabled until the next visibility change.
			if (m_AlwaysEnabled) cachedCollider.enabled = true;
		}
	}
	
	// Convenience accessors
	//! \return Local x-coordinate of the collider left edge
	//! left and right in combination with top, bottom and worldPosition are used
	//! for verifying if a collider is overlapping with a rect
	public float cachedLeft { 
		get { 
			// This adds the parent's local position, so the result is relative to the grandparent.
			// It requires the object to have a parent.
			return cachedTransform.parent.localPosition.x + cachedTransform.localPosition.x + cachedCollider.center.x - cachedCollider.size.x / 2; 
		} 
	}
	//! \return World x-coordinate of the transform position
	public float cachedWorldLeft { 
		get { 
			return cachedTransform.position.x;
		} 
	}
	//! \return Local x-coordinate of the collider right edge
	public float cachedRight { 
		get { 
			return cachedTransform.parent.localPosition.x + cachedTransform.localPosition.x + cachedCollider.center.x + cachedCollider.size.x / 2; 
		} 
	}
	//! \return World x-coordinate of the collider right edge
	public float cachedWorldRight { 
		get { 
			// Unlike cachedWorldTop, this ignores the collider centre and adds the full width to
			// the position.
			return cachedTransform.position.x + cachedCollider.size.x;
		} 
	}
	//! \return Local y-coordinate of the collider top edge
	public float cachedTop { 
		get { 
			return cachedTransform.parent.localPosition.y + cachedTransform.localPosition.y + cachedCollider.center.y + cachedCollider.size.y / 2; 
		} 
	}
	//! \return World y-coordinate of the collider top edge
	public float cachedWorldTop {
		get {
			return cachedTransform.position.y + cachedCollider.center.y + (cachedCollider.size.y/2);
		}
	}
	//! \return Local y-coordinate of the collider bottom edge
	public float cachedBottom {
		get { 
			return cachedTransform.parent.localPosition.y + cachedTransform.localPosition.y + cachedCollider.center.y - cachedCollider.size.y / 2; 
		}
	}
	//! \return World y-coordinate of the collider bottom edge
	public float cachedWorldBottom {
		get {
			return cachedTransform.position.y + cachedCollider.center.y - (cachedCollider.size.y/2);
		}
	}

}
