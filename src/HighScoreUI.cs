/*
 * Shows one high-score entry. GetDetails copies fields out of currentJsonData into the string
 * fields, then UpdateDetails rescales the lap and total times, writes every string to its text
 * mesh, and starts a short flicker on each mesh. FadeOutAssets sets one fixed alpha on every mesh
 * and on any text mesh found on each mesh's parent. currentJsonData must be assigned before
 * GetDetails is called.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class HighScoreUI : MonoBehaviour
{
	public string rank;
	public string playerName;
	public string shipID;
	public string track;
	public string date;
	public string time;
	public string lap1;
	public string lap2;
	public string lap3;
	public string overallTime;
	
	/// <summary>
	/// Read only by GetDetails; the keys it indexes must all be present.
	/// </summary>
	public JsonData currentJsonData;
	
	public tk2dTextMesh cachedRank;
	public tk2dTextMesh cachedName;
	public tk2dTextMesh cachedShipID;
	public tk2dTextMesh cachedTrack;
	public tk2dTextMesh cachedDate;
	public tk2dTextMesh cachedTime;
	public tk2dTextMesh cachedLap1;
	public tk2dTextMesh cachedLap2;
	public tk2dTextMesh cachedLap3;
	public tk2dTextMesh cachedOverallTime;
	public tk2dTextMesh cachedLapTimes;
	
	//dispay
	public float alphaValue;
	
	/// <summary>
	/// Each repeat eases alpha from alphaValue down to 0 over dur seconds, then back up over dur,
	/// keeping the colour's RGB. So 0.1 and 1 give one dip lasting about 0.2 s. Commit pushes each
	/// change to the mesh.
	/// </summary>
	IEnumerator coFlicker(tk2dTextMesh textMesh, float dur, int repeat){
		float t = 0;
		int index = 0;

		while (index < repeat){		
			t = 0;
			while(t < dur) {
				t += Time.deltaTime;
				
				// Clamping makes t / dur exactly 1 on the last frame, so each half ends on its
				// target alpha.
				if (t >= dur)
					t = dur;
				
				float val = tk2dEasing.Ease(alphaValue, 0.0f, t / dur);
				textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, val);
				textMesh.Commit();
				
				yield return 0;
			}
			t = 0;
			while(t < dur) {
				t += Time.deltaTime;
				
				if (t >= dur)
					t = dur;
				
				float val = tk2dEasing.Ease(0.0f, alphaValue, t / dur);
				textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, val);
				textMesh.Commit();
				
				yield return 0;
			}				
			
			index++;
		}
	}
	
	/// <summary>
	/// The times are converted in place, so each call divides them by 1000 again: "83450" becomes
	/// "83.45", and a second call would turn that into "0.08".
	/// </summary>
	public void UpdateDetails()
	{
		lap1 = ConvertStringToFloat(lap1);
		lap2 = ConvertStringToFloat(lap2);
		lap3 = ConvertStringToFloat(lap3);
		overallTime = ConvertStringToFloat(overallTime);
		
		cachedRank.text = rank;
		cachedName.text = playerName;
		cachedShipID.text = shipID;
		cachedTrack.text = track;
		cachedDate.text = date;
		cachedTime.text = time;
		cachedLap1.text = lap1;
		cachedLap2.text = lap2;
		cachedLap3.text = lap3;
		cachedOverallTime.text = overallTime;
		
		StartCoroutine(coFlicker(cachedRank, 0.1f, 1));
		StartCoroutine(coFlicker(cachedName, 0.1f, 1));
		StartCoroutine(coFlicker(cachedShipID, 0.1f, 1));
		StartCoroutine(coFlicker(cachedTrack, 0.1f, 1));
		StartCoroutine(coFlicker(cachedDate, 0.1f, 1));
		StartCoroutine(coFlicker(cachedTime, 0.1f, 1));
		StartCoroutine(coFlicker(cachedLap1, 0.1f, 1));
		StartCoroutine(coFlicker(cachedLap2, 0.1f, 1));
		StartCoroutine(coFlicker(cachedLap3, 0.1f, 1));
		StartCoroutine(coFlicker(cachedOverallTime, 0.1f, 1));
		// cachedLapTimes only flickers; this method sets no text on it.
		StartCoroutine(coFlicker(cachedLapTimes, 0.1f, 1));
	}
	
	/// <summary>
	/// Text that fails to parse becomes 0 and shows "0.00". For example, "83456" gives 83.456,
	/// which rounds to "83.46".
	/// </summary>
	string ConvertStringToFloat(string stringToConvert)
	{
		float floatToConvert = 0.0f;
		float.TryParse(stringToConvert, out floatToConvert); 
		
		floatToConvert = floatToConvert / 1000;
				
		return floatToConvert.ToString("0.00");
	}
	
	public void GetDetails()
	{
		rank = currentJsonData["rank"].ToString();
		playerName = currentJsonData["profileName"].ToString();
		shipID = currentJsonData["ship"].ToString();
		track = currentJsonData["trackID"].ToString();
		date = currentJsonData["dateTime"].ToString();
		// Remove(0, 10) drops the first ten characters of dateTime and keeps the rest. It throws
		// if the string is shorter than ten characters.
		time = currentJsonData["dateTime"].ToString().Remove(0, 10);
		// Expects at least three lapTimes entries, each with a "time" key.
		lap1 = currentJsonData["lapTimes"][0]["time"].ToString();
		lap2 = currentJsonData["lapTimes"][1]["time"].ToString();
		lap3 = currentJsonData["lapTimes"][2]["time"].ToString();
		overallTime = currentJsonData["totalTime"].ToString();
		
		UpdateDetails();
	}
	
	public void FadeOutAssets(float amountToFade)
	{
		FadeOutAsset(cachedRank, amountToFade);
		FadeOutAsset(cachedName, amountToFade);
		FadeOutAsset(cachedShipID, amountToFade);
		FadeOutAsset(cachedTrack, amountToFade);
		FadeOutAsset(cachedDate, amountToFade);
		FadeOutAsset(cachedTime, amountToFade);
		FadeOutAsset(cachedLap1, amountToFade);
		FadeOutAsset(cachedLap2, amountToFade);
		FadeOutAsset(cachedLap3, amountToFade);
		FadeOutAsset(cachedOverallTime, amountToFade);
		FadeOutAsset(cachedLapTimes, amountToFade);
	}
	
	/// <summary>
	/// Sets alpha at once, with no easing. The parent transform must exist, because its text mesh
	/// is read first.
	/// </summary>
	void FadeOutAsset(tk2dTextMesh textMesh, float amountToFade)
	{
		tk2dTextMesh underLayTextMesh = textMesh.cachedTransform.parent.GetComponent<tk2dTextMesh>();
		
		textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, amountToFade);
		textMesh.Commit();
		
		if (underLayTextMesh != null)
		{
			underLayTextMesh.color = new Color(underLayTextMesh.color.r, underLayTextMesh.color.g, underLayTextMesh.color.b, amountToFade);
			underLayTextMesh.Commit();
		}
	}
}
