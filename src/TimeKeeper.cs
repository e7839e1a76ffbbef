/*
 * Counts play time against a fixed trial limit and keeps the seconds played in PlayerPrefs between
 * sessions. Awake disables the component, so counting starts only once something enables it, and
 * OnEnable resumes from the saved total. When the limit passes, the trial flag is saved, the game
 * is reloaded and counting stops. After that, TurnOn can show a timed message.
 */
using UnityEngine;
using System.Collections;

public class TimeKeeper : MonoBehaviour {
	public tk2dTextMesh timeKeeperText;
	private static TimeKeeper s_Inst = null;
	public float currentTime, previousTime, totalSeconds = 3600f;
	public bool trialOver;
	private string oldMessage;
	private tk2dGuiElement[] m_Elements;
	
	public static TimeKeeper Current{
		get{
			if(s_Inst == null){Debug.Log("Error! No Existing Time Keeper!");}
			return s_Inst;
		}
	}
	
	void Awake(){
		s_Inst = this;
		enabled = false;
	}
	
	void OnEnable () {
		previousTime = PlayerPrefs.GetFloat("SecondsPlayed", 0f);
		currentTime = previousTime;
	}
	
	void Update () {
		currentTime += Time.deltaTime;
		GetTime();
	}
	
	void GetTime () {
		// Minutes left, e.g. 3600 minus 3000 seconds played gives 10, shown as "10 Mins". Zero or
		// negative takes the expiry branch.
		float minutes = (totalSeconds - currentTime)/60f;
		if(minutes > 0){
			timeKeeperText.text = minutes.ToString("0") + " Mins\nRemaining";
			timeKeeperText.Commit();
		}else{
			PlayerPrefs.SetInt("TrialPeriod",1);
			PlayerPrefs.Save();
			timeKeeperText.text = "Trial Period over!\nBuy Full Version\nfrom Menu!";
			timeKeeperText.Commit();
			GameManager.Current.fullGame = 0;
			trialOver = true;
			GameManager.Current.ReloadGame();
			// Disabling stops Update, so the expiry branch runs once per enable.
			enabled = false;
		}
	}
	
	public tk2dGuiElement[] cachedElements
	{
		get {
			if (m_Elements == null) {
				m_Elements = GetComponentsInChildren<tk2dGuiElement>();
			}
			return m_Elements;
		}
	}
	
	public void TurnOff(){
		foreach (tk2dGuiElement element in cachedElements) {
			element.cachedRenderer.enabled = false;
		}
	}
	
	public void ShowPreviousMessage () {
		if(trialOver && GameManager.Current.fullGame == 0){
			timeKeeperText.text = oldMessage;
			timeKeeperText.Commit();
		}
	}
	
	public void TurnOn (string message, float time, bool turnOff) {
		if(trialOver){
			// Keeps the current text so ShowPreviousMessage can restore it when the timer ends
			// with turnOff false.
			oldMessage = timeKeeperText.text;
			timeKeeperText.text = message;
			timeKeeperText.Commit();
			foreach (tk2dGuiElement element in cachedElements) {
				element.cachedRenderer.enabled = true;
			}
			StartCoroutine(coKeepOnScreen(time, turnOff));
		}
	}
	
	IEnumerator coKeepOnScreen (float time, bool turnOff) {
		yield return new WaitForSeconds(time);
		if(!turnOff){
			ShowPreviousMessage();
		}else{
			TurnOff();
		}
	}
	
	public void SaveTime(){
		// Once the trial is over, the saved seconds are left at their last stored value.
		if(!trialOver){
			PlayerPrefs.SetFloat("SecondsPlayed",currentTime);
			PlayerPrefs.Save();
			Debug.Log(PlayerPrefs.GetFloat("SecondsPlayed",0f));
		}
	}
	
	void OnApplicationPause () {
		SaveTime();	
	}
	
	void OnApplicationQuit () {
		SaveTime();	
	}
}
