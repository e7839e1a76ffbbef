/*
 * Decorates a track piece with a cover, or with one random pickup or obstacle. On Start, if
 * canHaveCover is set, GenerateATrackCover adds a cover 2 times in 10 and sets hasCover; otherwise
 * it calls GenerateAsset. GenerateAsset skips covered pieces and picks an avoidable 1 time in 4,
 * else a collectible. Spawned objects become children on layer 9, with their Object sprite turned
 * by the parent's z angle minus the track sprite's.
 */
using UnityEngine;

public class TrackAssetGenerator : MonoBehaviour 
{
	public Vector3 generateAssetPosition;
	public Bounds generateAssetBounds;
   public tk2dSprite cachedSprite { get { if(m_Sprite == null) {m_Sprite = transform.FindChild("Track").GetComponent<tk2dSprite>();} return m_Sprite; } }
	private tk2dSprite m_Sprite;
    
	public GameObject[] collectibles;
	public GameObject[] avoidables;
	public GameObject trackCover;
	public bool canHaveCover;
	public bool hasCover;
	
	
	void Start()
	{
		if(canHaveCover)
		{
			GenerateATrackCover();
		}
	}
	
	public void GenerateAsset()
	{
		if(!hasCover)
		{
			// Random.Range on ints excludes the maximum, so 0..3 is drawn and only 3 gives an
			// avoidable.
			if(Random.Range(0, 4) > 2)
			{
				GenerateAvoidable();
			}
			else
			{
				GenerateCollectible();
			}
		}
	}
	
	private void GenerateCollectible()
	{
		// This needs at least one prefab: an empty array still gives index 0, which is out of
		// range.
		int iconToGenerate = Random.Range(0, collectibles.Length);
		float randYPosLimit = 0f;

		float randomY = 0;
		float randomX = 0;

		// The value from half the sprite's height becomes local x and the one from half its width
		// local y. For a 400 by 200 sprite, x falls in 0..100 and y in 0..200.
		randomY = Random.Range(randYPosLimit, cachedSprite.size.y/2f);

		float randomInstantiateX = Random.Range(randomX, cachedSprite.size.x/2f);
		
		GameObject tempCollectible = Instantiate(collectibles[iconToGenerate]) as GameObject;
		tk2dSprite tmpSprite = tempCollectible.transform.FindChild("Object").GetComponent<tk2dSprite>();
		tempCollectible.transform.parent = transform;
		tempCollectible.transform.localPosition = new Vector3(randomY, randomInstantiateX, -2);
		// E.g. a parent at 90° and a track sprite at 30° turn the icon to 60°.
		float tmpSpriteRot = cachedSprite.cachedTransform.parent.transform.localEulerAngles.z - cachedSprite.cachedTransform.localEulerAngles.z;
		tmpSprite.cachedTransform.localEulerAngles = new Vector3(0,0,tmpSpriteRot);
		tempCollectible.layer = tmpSprite.gameObject.layer = 9;
	}
	
	private void GenerateAvoidable()
	{
		int iconToGenerate = Random.Range(0, avoidables.Length);
		float randYPosLimit = 0f;
		
		float randomY = 0;
		float randomX = 0;
		
		randomY = Random.Range(randYPosLimit, cachedSprite.size.y/2);
		float randomInstantiateX = Random.Range(randomX, cachedSprite.size.x/2);
		
		GameObject tempAvoidable = Instantiate(avoidables[iconToGenerate]) as GameObject;
		tk2dSprite tmpSprite = tempAvoidable.transform.FindChild("Object").GetComponent<tk2dSprite>();
		tempAvoidable.transform.parent = transform;
		tempAvoidable.transform.localPosition = new Vector3(randomY, randomInstantiateX, -2);
		float tmpSpriteRot = cachedSprite.cachedTransform.parent.transform.localEulerAngles.z - cachedSprite.cachedTransform.localEulerAngles.z;
		tmpSprite.cachedTransform.localEulerAngles = new Vector3(0, 0, tmpSpriteRot);
		tempAvoidable.layer = tmpSprite.gameObject.layer = 9;
	}
	
	public void GenerateATrackCover()
	{
		// Draws 0..9, so only 8 or 9 (20%) adds a cover; otherwise the piece gets an asset
		// instead.
		if(Random.Range(0,10) > 7)
		{
			GameObject cover = Instantiate(trackCover) as GameObject;
			tk2dSprite cachedCover = cover.transform.FindChild("Cover").GetComponent<tk2dSprite>();
			// Picks track-cover-1 to track-cover-6, since the upper bound 7 is excluded.
			int index = Random.Range(1, 7);
			cover.transform.parent = transform;
			cover.transform.localPosition = new Vector3(0, 0, -100);
			float tmpSpriteRot = cachedSprite.cachedTransform.parent.transform.localEulerAngles.z - cachedSprite.cachedTransform.localEulerAngles.z;
			cachedCover.cachedTransform.localEulerAngles = new Vector3(0,0,tmpSpriteRot);
			cachedCover.spriteId = cachedCover.GetSpriteIdByName("track-cover-" + index.ToString());
			cover.layer = cachedCover.gameObject.layer = 9;
			hasCover = true;
		}
		else
		{
			hasCover = false;
			GenerateAsset();
		}
	}
}
