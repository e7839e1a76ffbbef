/*
 * Shows text messages by easing message-box prefab instances under messageBoxParent, reached
 * through the static Current that Awake sets. ShowMessage creates up to three pooled boxes, then
 * reuses parked ones, or else makes a box that is destroyed after one use. coAnimateMessage sets
 * the text and eases the box into a slot that depends on how many animations are running. It then
 * optionally hides the box after duration, and parks or destroys it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CustomMessages : MonoBehaviour {
	private static CustomMessages s_Inst = null;
	/// <summary>
	/// If no instance has run Awake yet, this logs an error and still returns null.
	/// </summary>
	public static CustomMessages Current { get {
			if (s_Inst == null) {
				Debug.Log("Error! No Existing Custom Message Manager!");
			}
			return s_Inst;
		}
	}
	
	void Awake (){
		s_Inst = this;
	}
	
	public Transform messageBoxParent;
	public GameObject messageBox;		// Message Box Prefab 
	/// <summary>
	/// Counts the animations in progress; each message takes its vertical slot from this count.
	/// </summary>
	private int count = 0;
	
	private List<GameObject> listOfAvailableObjects = new List<GameObject>();
	private List<GameObject> listOfObjects = new List<GameObject>();
	private int maxInList = 3;
	
	public void ShowMessage(string message, bool stayOnScreen, float duration) {
		if(listOfObjects.Count < maxInList) {
			GameObject obj = Instantiate(messageBox) as GameObject;
			obj.transform.parent = messageBoxParent;
			obj.transform.localPosition = new Vector3(0f, 0f, obj.transform.localPosition.z);
			
			listOfObjects.Add(obj);

			StartCoroutine(coAnimateMessage(obj, message, true, stayOnScreen, duration));
		}
		else {
			if(listOfAvailableObjects.Count > 0) {
				StartCoroutine(coAnimateMessage(listOfAvailableObjects[0], message, true, stayOnScreen, duration));
				listOfAvailableObjects.Remove(listOfAvailableObjects[0]);
			}
			else {
				GameObject obj = Instantiate(messageBox) as GameObject;
				obj.transform.parent = messageBoxParent;
				obj.transform.localPosition = new Vector3(0f, 0f, obj.transform.localPosition.z);
				
				listOfObjects.Add(obj);
				
				StartCoroutine(coAnimateMessage(obj, message, false, stayOnScreen, duration));
			}
		}
	}
	
	IEnumerator coAnimateMessage(GameObject gameObjectToAnimate, string message, bool saveIntoList, bool stayOnScreen, float duration) {
		count++;
		
		tk2dTextMesh textMesh = gameObjectToAnimate.transform.FindChild("Message").GetComponent<tk2dTextMesh>();
		textMesh.text = string.Empty;
		textMesh.Commit();
		textMesh.text = message;
		textMesh.Commit();
		textMesh.cachedRenderer.enabled = true;
		
		// Target slot, for example: with the parent at y 200 and one animation running, yVal is
		// 100 - 50 - 0 = 50 and the box eases to -50. A second concurrent message gets yVal -4 and
		// rises to 4, which is 54 units higher.
		float yVal = (messageBoxParent.localPosition.y  / 2f) - 50f - ((count - 1) * 54);
		
		float t = 0f;
		float dur = 1f;
		while(t < dur) {
			t += Time.deltaTime;
			if(t >= dur) {
				t = dur;
			}
			float val = tk2dEasing.Ease(0f, -yVal, t / dur);
			
			gameObjectToAnimate.transform.localPosition = new Vector3(0f, val, gameObjectToAnimate.transform.localPosition.z);
			yield return 0;
		}
		
		if(gameObjectToAnimate && !stayOnScreen) {
			yield return new WaitForSeconds(duration);
			
			gameObjectToAnimate.transform.localPosition = new Vector3(0f, 0f, gameObjectToAnimate.transform.localPosition.z);
			textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, 1f);
			textMesh.cachedRenderer.enabled = false;
		}
		
		// Pooled boxes are parked for reuse, up to three of them; one-use boxes are removed from
		// tracking and destroyed.
		if(saveIntoList) {
			if(listOfAvailableObjects.Count < maxInList) {
				listOfAvailableObjects.Add(gameObjectToAnimate);
			}
		}
		else {
			listOfObjects.Remove(gameObjectToAnimate);
			DestroyObject(gameObjectToAnimate);
		}
		
		count--;
	}
	
	/// <summary>
	/// Stops every animation, so count is reset here rather than by the coroutines that were
	/// stopped.
	/// </summary>
	public void RemoveMessages() {
		StopAllCoroutines();
		foreach(GameObject obj in listOfObjects) {
			Destroy(obj);
		}
		listOfObjects.Clear();
		listOfAvailableObjects.Clear();
		count = 0;
	}
}
