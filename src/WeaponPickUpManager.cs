/*
 * Keeps a weapon pick-up clear of other items on its track piece. FindSpaceForAsset tests the
 * pick-up's sprite bounds against on-track assets, then against collectibles, both taken from the
 * track maker. Each clear item shows the pick-up, and the first overlap hides it and moves it with
 * PositionPickUp to a random spot on the piece's Track sprite.
 */
using UnityEngine;

public class WeaponPickUpManager : MonoBehaviour {
	
	private Transform m_Transform;
	private tk2dSprite m_Sprite;
	
	public Weapons weaponType;
	public GameObject pickUpParent;
	
	public bool checkUnderAsset;
	public bool trackIsThere;
	
	public float distanceOfRay = 100;
	
	public void FindSpaceForAsset(){
		this.enabled = false;
		
		// The pick-up box is its sprite size with a depth of 50, while other items use twice their
		// sprite size with a depth of 1. For example, a 40-wide item sprite reaches 40 either side
		// of its centre.
		Bounds pickUpBounds = new Bounds(cachedTransform.position, new Vector3(
			cachedSprite.size.x,
			cachedSprite.size.y,
			50));
		
		Bounds assetBounds;
		Bounds collectibleBounds;
		foreach(GameObject asset in RaceMaster.Current.trackMaker.onTrackAssets){
			
			//if the asset is on the same track as the weapon pickup
			if(asset.transform.parent.parent.parent.name == cachedTransform.parent.name){
				OnTrackAssetManager onTrackAsset = asset.GetComponent<OnTrackAssetManager>();
				tk2dSprite sprite = onTrackAsset.cachedSprite;
				
				//Create bounds
				assetBounds = new Bounds(onTrackAsset.transform.position, new Vector3(
					sprite.size.x * 2,
					sprite.size.y * 2,
					1));
					
				Debug.Log(assetBounds.extents);
				
				if(assetBounds.Intersects(pickUpBounds)){
					Debug.Log("Something is there so dont Spawn " + sprite.name);
					TogglePickUp(false);
					// Moves the pick-up to a new random spot but does not check it again; a later
					// call must do that. The collectibles are left unchecked, so none shows it again.
					PositionPickUp();
					return;
				}else{
					Debug.Log("bound dont intersect " + sprite.name);
					TogglePickUp(true);
				}
			}
		}
		
		foreach(GameObject collectibleObject in RaceMaster.Current.trackMaker.trackCollectibles){
			if(collectibleObject.transform.parent.parent.parent.name == cachedTransform.parent.name){
				
				TrackCollectibleManager collectible = collectibleObject.GetComponent<TrackCollectibleManager>();
				tk2dSprite sprite = collectible.cachedSprite;
				
				//Create bounds
				collectibleBounds = new Bounds(collectible.transform.position, new Vector3(
					sprite.size.x * 2,
					sprite.size.y * 2,
					1));
					
				Debug.Log(collectibleBounds.extents);
				
				if(collectibleBounds.Intersects(pickUpBounds)){
					Debug.Log("Something is there so dont Spawn 2 " + collectible.name);
					TogglePickUp(false);
					// Here the loop ends with break instead of return, but nothing follows it, so
					// the result matches the asset case.
					PositionPickUp();
					break;
				}else{
					Debug.Log("bound dont intersect 2 " + collectible.name);
					TogglePickUp(true);
				}
			}
		}
		
	}
	
	/// <summary>
	/// Renderer visibility, collider enabled and the trigger flag all take the same value.
	/// </summary>
	public void TogglePickUp(bool on){
		cachedSprite.cachedRenderer.enabled = cachedSprite.cachedCollider.enabled 
												= cachedSprite.cachedCollider.isTrigger 
												= on;
	}
	
	public void PositionPickUp(){
		this.enabled = false;
		// Needs a child named Track holding a tk2dSprite under pickUpParent. A Track 300 wide
		// gives a local X anywhere from -300 to 300, and Z stays at -13.
		tk2dSprite track = pickUpParent.transform.FindChild("Track").GetComponent<tk2dSprite>();
		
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
