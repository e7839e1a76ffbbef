/*
 * Carries ships along a vertical ride while any of them is on the platform. OnTriggerEnter
 * reparents a ship and its three cameras under the platform and lists the ship. The first arrival
 * starts MovePlatform, guarded by move, which repeats: wait, ease local y from minYPos to maxYPos,
 * wait, ease back. OnTriggerExit returns the ship and cameras to playerParent and unlists it. Once
 * the list is empty, MovePlatformToBegining eases the platform back to minYPos.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlatformManager : MonoBehaviour
{
    public Transform cachedTransform { get { if(m_Transform == null) {m_Transform = transform;} return m_Transform; } }
	private Transform m_Transform;
	private Transform shipControllerOriginalParent;
	
	public List<ShipController> shipControllerList = new List<ShipController>();
	public ShipController currentShipController;
	
	/// <summary>
	/// With these defaults the first leg moves local y from 135 down to 0 and the second from 0
	/// back up to 135.
	/// </summary>
	public float minYPos = 135f;
	public float maxYPos = 0;
	
	/// <summary>
	/// True while MovePlatform runs, so ships boarding mid-ride don't start a second copy.
	/// </summary>
	public bool move;
	
	public float duration = 10f;
	public float durationToWait = 2f;

   	void OnTriggerEnter(Collider col) 
    {
		if(col.GetComponent<ShipController>())
		{
			StartMovingPlatform(col);
		}
    }
    
    private void StartMovingPlatform(Collider col)
    {
		// A ship that enters twice is listed twice, and each exit removes only one entry.
		shipControllerList.Add(col.GetComponent<ShipController>());
		Transform shipTransform = col.GetComponent<ShipController>().cachedTransform;
		Transform platformTransform = cachedTransform;
		
		// The ship and cameras follow the platform's movement once reparented; Unity keeps their
		// world positions at the moment of the change.
		col.GetComponent<ShipController>().cameraThree.transform.parent = platformTransform;
		col.GetComponent<ShipController>().cameraTwo.transform.parent = platformTransform;
		col.GetComponent<ShipController>().cameraOne.transform.parent = platformTransform;
		
		shipTransform.parent = platformTransform;
		// StopMovingPlatform restores both flags. MovePlatform uses onPlatform to choose which
		// ships get background speeds.
		col.GetComponent<ShipController>().belowRayNeeded = false;
		col.GetComponent<ShipController>().onPlatform = true;

		if(!move)
		{
			StartCoroutine("MovePlatform");
		}
    }
    
    private IEnumerator MovePlatform()
    {
    	move = true;
    	float t = 0;
    	float val = 0;
    	
    	while(shipControllerList.Count > 0)
    	{
	        t = 0;
	        while(t < durationToWait)
	        {
	            t += Time.deltaTime;
	            if(t >= durationToWait)
	            {
					t = durationToWait;
				}
				// t has already gained this frame's delta, and frames spent paused add nothing, so
				// paused time is not counted.
				while(GameManager.Current.pause)
				{
					yield return null;
				}
		        yield return null;
		    }
		    
		    
    		t = 0;
    		while(t < duration)
	        {
	            t += Time.deltaTime;
	            if(t >= duration)
	            {
					t = duration;
				}
				while(GameManager.Current.pause)
				{
					yield return null;
				}
				
				// Every race ship with onPlatform set gets positive layer speeds on this leg and
				// negative ones on the return, not just this platform's listed ships.
				foreach(ShipController ship in RaceMaster.Current.ships)
				{
					if(ship.onPlatform)
					{
						ship.tiledBackgrounds.m_LayerSpeedsY[0] = 1f;
						ship.tiledBackgrounds.m_LayerSpeedsY[1] = 2f;
						ship.tiledBackgrounds.m_LayerSpeedsY[2] = 3f;
					}
				}
				
				// An empty list cuts only the travel legs short; the waits run in full. After the
				// last ship leaves, the platform can sit for up to durationToWait more before the
				// outer loop ends.
				if(shipControllerList.Count == 0)
				{
					break;
				}
	            val = tk2dEasing.Ease(minYPos, maxYPos, t/duration);
	            cachedTransform.localPosition = new Vector3(cachedTransform.localPosition.x, val, cachedTransform.localPosition.z);
		        yield return null;
		    }
	        
	        t = 0;
	        while(t < durationToWait)
	        {
	            t += Time.deltaTime;
	            if(t >= durationToWait)
	            {
					t = durationToWait;
				}
				while(GameManager.Current.pause)
				{
					yield return null;
				}
		        yield return null;
		    }
		    
		    t = 0;
    		while(t < duration)
	        {
	            t += Time.deltaTime;
	            if(t >= duration)
	            {
					t = duration;
				}
				while(GameManager.Current.pause)
				{
					yield return null;
				}
				
				
				foreach(ShipController ship in RaceMaster.Current.ships)
				{
					if(ship.onPlatform)
					{
						ship.tiledBackgrounds.m_LayerSpeedsY[0] = -1f;
						ship.tiledBackgrounds.m_LayerSpeedsY[1] = -2f;
						ship.tiledBackgrounds.m_LayerSpeedsY[2] = -3f;
					}
				}
				if(shipControllerList.Count == 0)
				{
					break;
				}
	            val = tk2dEasing.Ease(maxYPos, minYPos, t/duration);
	            cachedTransform.localPosition = new Vector3(cachedTransform.localPosition.x, val, cachedTransform.localPosition.z);
		        yield return null;
		    }
		}
		
    	StartCoroutine("MovePlatformToBegining");
		// Clearing move lets the next ship that boards start a new ride.
		move = false;
    }
    
    void OnTriggerExit(Collider col) 
    {
		StopMovingPlatform(col);
    }
    
    /// <summary>
    /// Eases local y from where the ride stopped to minYPos over 1 s, then snaps exactly there. It
    /// holds while any racing ship is paused, unlike MovePlatform's global pause check.
    /// </summary>
    private IEnumerator MovePlatformToBegining()
    {
        float t = 0;
    	float backDuration = 1f;
    	float val = 0;
    	float startY = cachedTransform.localPosition.y;
	    while(t < backDuration)
	    {
	        t += Time.deltaTime;
	        if(t >= backDuration)
	        {
				t = backDuration;
			}
			foreach(ShipController ship in RaceMaster.Current.shipsRacing)
			{
				while(ship.pause)
				{
					yield return null;
				}
			}

			// A ship that gets on during the return ends it: the snap below puts the platform at
			// minYPos, where MovePlatform starts its travel.
			if(shipControllerList.Count > 0)
			{
				break;
			}
			val = tk2dEasing.Ease(startY, minYPos, t/backDuration);
			cachedTransform.localPosition = new Vector3(cachedTransform.localPosition.x, val, cachedTransform.localPosition.z);
	        yield return null;
	    }
	    cachedTransform.localPosition = new Vector3(cachedTransform.localPosition.x, minYPos, cachedTransform.localPosition.z);
    }
    
    private void StopMovingPlatform(Collider col)
    {        
		// IndexOf gives -1 for colliders without a ShipController and for ships that never
		// boarded, so those exits change nothing.
		int index = shipControllerList.IndexOf(col.GetComponent<ShipController>());
		if(index < 0)
		{
			return;
		}
		Transform shipTransform = shipControllerList[index].cachedTransform;
		Transform playerParent = shipControllerList[index].playerParent;
		
		
		shipControllerList[index].cameraThree.transform.parent = playerParent;
		shipControllerList[index].cameraTwo.transform.parent = playerParent;
		shipControllerList[index].cameraOne.transform.parent = playerParent;
		
		shipTransform.parent = playerParent;
		shipControllerList.Remove(col.GetComponent<ShipController>());
		col.GetComponent<ShipController>().belowRayNeeded = true;
		col.GetComponent<ShipController>().onPlatform = false;
    }
}
