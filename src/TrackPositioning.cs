/*
 * Decorates track pieces when they are enabled. A straight piece that is not the start piece has a
 * chance to get a randomly chosen cover sprite. TurnOffBorders hides the border GUI elements that
 * have colliders and keeps the track sprite visible.
 */
using UnityEngine;

public class TrackPositioning : MonoBehaviour {
		
	private tk2dSprite m_Sprite;
	public TrackType trackType;
		
	public tk2dSprite trackCover;
	
	public tk2dSprite cachedSprite
	{
		get 
		{
			if (m_Sprite == null)
			{
				m_Sprite = transform.FindChild("Track").GetComponent<tk2dSprite>();
			}
			
			return m_Sprite;
		}
	}
	
	void OnEnable()
	{
		if(gameObject != GameManager.Current.startPiece)
		{
			if(trackType == TrackType.Straight)
			{
				AddRoof();
			}
		}
	}
	
	public void AddRoof()
	{			
		// Random.Range with ints excludes the max, so only 8 or 9 pass, a 20% chance.
		if(Random.Range(0,10)> 7)
		{
			if(trackCover)
			{
				// Picks one of track-cover-1 through track-cover-6.
				int ran = Random.Range(1,7);
				trackCover.spriteId = trackCover.GetSpriteIdByName("track-cover-"+ran.ToString());
				
				trackCover.cachedRenderer.enabled = true;
				trackCover.cachedTransform.localPosition = new Vector3(0,0,-24);
			}
		}
	}
	
	public void TurnOffBorders()
	{
		tk2dGuiElement[] elements = cachedSprite.GetComponentsInChildren<tk2dGuiElement>();
		
		foreach(tk2dGuiElement element in elements)
		{
			// Elements without a collider are left as they are.
			if(element.cachedSprite.cachedCollider)
			{
				element.cachedRenderer.enabled = false;
				element.cachedSprite.cachedCollider.enabled = false;
			}
		}
		
		cachedSprite.cachedRenderer.enabled = true;
	}
}
