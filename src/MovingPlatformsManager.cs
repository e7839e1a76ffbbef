/*
 * Loads the platforms prefab from Resources on Start, parents the copy under this object at local
 * z 12, and hides the placeholder sprite on the child named Asset.
 */
using UnityEngine;

public class MovingPlatformsManager : MonoBehaviour
{
	public Transform cachedTransform { get { if(m_Transform == null) {m_Transform = transform;} return m_Transform; } }
	private Transform m_Transform;
    
	private GameObject m_AllPlatforms;
	
	public tk2dSprite cachedSprite { get { if(m_Sprite == null) {m_Sprite = cachedTransform.FindChild("Asset").GetComponent<tk2dSprite>();} return m_Sprite; } }
	private tk2dSprite m_Sprite;
    
	void Start()
    {
    	m_AllPlatforms = Instantiate(Resources.Load("Stuff/Platforms")) as GameObject;
    	// The parent is set before localPosition, so the z of 12 is measured from this object.
    	m_AllPlatforms.transform.parent = cachedTransform;
    	m_AllPlatforms.transform.localPosition = new Vector3(0, 0, 12);
        cachedSprite.cachedRenderer.enabled = false;
    }
}
