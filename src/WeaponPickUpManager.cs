using UnityEngine;

/// <summary>
/// Keeps a weapon pick-up from spawning on top of on-track assets or collectibles on the same track
/// piece.
/// </summary>
public class WeaponPickUpManager : MonoBehaviour {
	
	private Transform m_Transform;
	private tk2dSprite m_Sprite;
	
	public Weapons weaponType;
	public GameObject pickUpParent;
	
	public bool checkUnderAsset;
	public bool trackIsThere;
	
	public float distanceOfRay = 100;
	
	/// <summary>
	/// Other objects are checked with bounds twice their sprite size, so pick-ups keep a margin
	/// around them.
	/// </summary>
	public void FindSpaceForAsset(){
		this.enabled = false;
		
		Bounds tempBoundPickups = new Bounds(cachedTransform.position, new Vector3(
			cachedSprite.size.x,
			cachedSprite.size.y,
			50));
		
		Bounds tempBoundsAssets;
		Bounds tempBoundCollectibles;
		foreach(GameObject asset in RaceMaster.Current.trackMaker.onTrackAssets){
			
			//if the asset is on the same track as the weapon pickup
			if(asset.transform.parent.parent.parent.name == cachedTransform.parent.name){
				OnTrackAssetManager onTrackTemp = asset.GetComponent<OnTrackAssetManager>();
				tk2dSprite spriteTemp = onTrackTemp.cachedSprite;
				
				//Create bounds
				tempBoundsAssets = new Bounds(onTrackTemp.transform.position, new Vector3(
					spriteTemp.size.x * 2,
					spriteTemp.size.y * 2,
					1));
					
				Debug.Log(tempBoundsAssets.extents);
				
				if(tempBoundsAssets.Intersects(tempBoundPickups)){
					Debug.Log("Something is there so dont Spawn " + spriteTemp.name);
					TogglePickUp(false);
					// Moves the pick-up to a new random spot but does not check it again; a later
					// call must do that. The collectibles are left unchecked, so none shows it again.
					PositionPickUp();
					return;
				}else{
					Debug.Log("bound dont intersect " + spriteTemp.name);
					// The pick-up is shown as soon as one object clears, but a later overlap still
					// hides it again.
					TogglePickUp(true);
				}
			}
		}
		
		foreach(GameObject collec in RaceMaster.Current.trackMaker.trackCollectibles){
			if(collec.transform.parent.parent.parent.name == cachedTransform.parent.name){
				
				TrackCollectibleManager trackCollec = collec.GetComponent<TrackCollectibleManager>();
				tk2dSprite spriteTemp = trackCollec.cachedSprite;
				
				//Create bounds
				tempBoundCollectibles = new Bounds(trackCollec.transform.position, new Vector3(
					spriteTemp.size.x * 2,
					spriteTemp.size.y * 2,
					1));
					
				Debug.Log(tempBoundCollectibles.extents);
				
				if(tempBoundCollectibles.Intersects(tempBoundPickups)){
					Debug.Log("Something is there so dont Spawn 2 " + trackCollec.name);
					TogglePickUp(false);
					PositionPickUp();
					break;
				}else{
					Debug.Log("bound dont intersect 2 " + trackCollec.name);
					TogglePickUp(true);
				}
			}
		}
		
	}
	
	public void TogglePickUp(bool on){
		cachedSprite.cachedRenderer.enabled = cachedSprite.cachedCollider.enabled 
												= cachedSprite.cachedCollider.isTrigger 
												= on;
	}
	
	public void PositionPickUp(){
		this.enabled = false;
		tk2dSprite track = pickUpParent.transform.FindChild("Track").GetComponent<tk2dSprite>();
		
		// Ranges over twice the track sprite's size around its centre, so spots can fall outside
		// the sprite.
		Vector3 randomPos = new Vector3(Random.Range(-track.size.x, track.size.x),
										Random.Range(-track.size.y, track.size.y),
										-13);
		cachedTransform.localPosition = randomPos;
		this.enabled = true;
	}
	
	bool IsOnTrack(){
		return trackIsThere;
	}
	
	public Transform cachedTransform{
		get{
			if(m_Transform == null){
				m_Transform = transform;
			}
			return m_Transform;
		}
	}
	
	public tk2dSprite cachedSprite{
		get{
			if(m_Sprite == null){
				m_Sprite = cachedTransform.FindChild("Asset").GetComponent<tk2dSprite>();
			}
			return m_Sprite;
		}
	}
}
