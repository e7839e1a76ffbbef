/*
 * Replays a recorded ghost path. GetDetails hides the sprites and, if positions exist, snaps to
 * the first sample and starts playback. FixedUpdate then steps one sample per TIME_STEP and lerps
 * toward the current sample in between. When the samples run out, PlaybackGhost hides the ghost
 * and disables this component. listOfPos and listOfRot are read with the same index, so they must
 * have equal lengths.
 */
using UnityEngine;
using System.Collections.Generic;
public class ShipGhostController : MonoBehaviour
{
	private Transform m_Transform;
	
	public ShipController player1;
	
	public float playbackTime=0;
	public float totalTime = 0;
	public float TIME_STEP = 0.02f;
	public int index = 0;
	
	public List<Vector3> listOfPos= new List<Vector3>();
	public List<Vector3> listOfRot= new List<Vector3>();
	
	public bool shadow= false;
	
	public void GetDetails()
	{
		// Disable all renderers
		foreach(tk2dSprite sprite in cachedTransform.GetComponentsInChildren<tk2dSprite>())
		{
			sprite.cachedRenderer.enabled = false;
		}
		
		Debug.Log(listOfPos.Count + " Pos Count Ghost");
		
		// If the list is empty, the sprites stay hidden and playback never starts.
		if(listOfPos.Count > 0)
		{
			// Enable all renderers
			foreach(tk2dSprite sprite in cachedTransform.GetComponentsInChildren<tk2dSprite>())
			{
				sprite.cachedRenderer.enabled = true;
			}
			
			cachedTransform.localPosition = listOfPos[0];
			cachedTransform.localEulerAngles = listOfRot[0];
			
			Debug.Log("Count of List: " +listOfPos.Count);
			
			index = 0;
			shadow = true;
			
			// Enable all renderers
			foreach(tk2dSprite sprite in cachedTransform.GetComponentsInChildren<tk2dSprite>())
			{
				sprite.cachedRenderer.enabled = true;
			}
		}
	}
	
	void FixedUpdate ()
	{
		if(shadow)
			{
				// Inside FixedUpdate, Time.deltaTime returns the fixed timestep. With a 0.02
				// timestep, every call reaches TIME_STEP and advances one sample.
				playbackTime += Time.deltaTime;
				totalTime += Time.deltaTime;
				
				if(playbackTime >= TIME_STEP)
				{
					if(listOfPos.Count > 0)
					{
						PlaybackGhost();
					}
					
					playbackTime = 0;
				}
			
				if (index < listOfPos.Count)
				{
					// Right after a step, playbackTime is reset to 0, so the lerp factor is 0
					// then. It only grows toward 1 when TIME_STEP covers several fixed steps.
					cachedTransform.localPosition = Vector3.Lerp (cachedTransform.localPosition, listOfPos[index],playbackTime/TIME_STEP);
					cachedTransform.localEulerAngles = Vector3.Lerp (cachedTransform.localEulerAngles, listOfRot[index],playbackTime/TIME_STEP);
				}
			}
	}
	
	void PlaybackGhost()
	{
		if(index < listOfPos.Count)
		{
			cachedTransform.localPosition = listOfPos[index];
			cachedTransform.localEulerAngles = listOfRot[index];
			
			index++;
		}
		else
		{
			foreach(tk2dSprite sprite in cachedTransform.GetComponentsInChildren<tk2dSprite>())
			{
				sprite.cachedRenderer.enabled = false;
			}
			
			playbackTime = 0;
			index = 0;
			totalTime = 0;
			shadow = false;
			
			enabled = false;
			
			// If no ship has finished when the ghost runs out, every ship's ghost recording and
			// its string forms are cleared. Otherwise the first finisher is logged.
			if(RaceMaster.Current.shipsFinished.Count == 0)
			{
				// Disable
				foreach(ShipController ship in RaceMaster.Current.ships)
				{
					ship.shadow = false;
					ship.playerGhostPos.Clear();
					ship.playerGhostRot.Clear();
					ship.ghostPosString = string.Empty;
					ship.ghostRotString = string.Empty;
				}
			}
			else
			{
				Debug.Log(RaceMaster.Current.shipsFinished[0].playerManager.playerName + " beat the previous best!");
			}
		}
	}
	
	public Transform cachedTransform
	{
		get 
		{
			if (m_Transform == null)
			{
				m_Transform = transform;
			}
			
			return m_Transform;
		}
	}
}
