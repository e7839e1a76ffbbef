/*
 * Talks to a leaderboard web API over HTTP with Basic authentication, all through coroutines on
 * this component. Every call first runs CheckConnection, which fetches the server root and sets
 * isInternetAvailable, and only goes on if that request had no error. The GetLeaderboard, GetGhost
 * and GetLap overloads build a path under /api/ and share coGetLeaderboardMain. That method leaves
 * the reply text, or ERROR, in GameManager.Current.textFromServer. The PostResult overloads start
 * matching coPost bodies, which build a JSON result, sign its core fields with a SHA-1 hex digest
 * and POST it.
 */
using UnityEngine;
using System.Collections;
using HTTP;

public class TestAPICalls : MonoBehaviour {
	/// <summary>
	/// Written only by CheckConnection, and read by each request coroutine right after it has
	/// yielded on that check.
	/// </summary>
	public bool isInternetAvailable;
	// The leaderboard server: LEADERBOARD_URL, by default the local stand-in (stubs/LeaderboardServer). Host and port, no scheme.
	private static string server = (System.Environment.GetEnvironmentVariable("LEADERBOARD_URL") ?? "http://127.0.0.1:5080").Replace("http://", "").TrimEnd('/');
	/// <summary>
	/// Base for every request: host and port plus /api/, so command strings are appended with no
	/// leading slash.
	/// </summary>
	private string url = server + "/api/";
	/// <summary>
	/// The same credentials go into the URL's user-info part and, Base64 encoded, into the Basic
	/// Authorization header of each request.
	/// </summary>
	private string username = "YOUR_API_USERNAME";
	private string password = "YOUR_API_PASSWORD";

	/// <summary>
	/// The void overloads start the fetch and return at once, so textFromServer is filled only some
	/// frames later. The IEnumerator overloads below end when the fetch does, so a caller that runs
	/// them through StartCoroutine and yields on them can read the result right after.
	/// </summary>
	public void GetLeaderboard() {
		string commandToGet = "leaderboard";
		StartCoroutine(coGetLeaderboardMain(commandToGet));
	}
	public void GetLeaderboard(int trackID) {
		string commandToGet = "leaderboard/" + trackID.ToString();
		StartCoroutine(coGetLeaderboardMain(commandToGet));
	}
	/// <summary>
	/// The path is leaderboard/track/laps; for example, track 3 over 5 laps gives leaderboard/3/5.
	/// </summary>
	public IEnumerator GetLeaderboard(int trackID, int numOfLaps) {
		string commandToGet = "leaderboard/" + trackID.ToString() + "/" + numOfLaps.ToString();
		yield return StartCoroutine(coGetLeaderboardMain(commandToGet));
	}
	/// <summary>
	/// Adds a result count as a fourth segment; the paged overload below adds a page number as a
	/// fifth.
	/// </summary>
	public IEnumerator GetLeaderboard(int trackID, int numOfLaps, int numOfResults) {
		string commandToGet = "leaderboard/" + trackID.ToString() + "/" + numOfLaps.ToString() + "/" + numOfResults.ToString();
		yield return StartCoroutine(coGetLeaderboardMain(commandToGet));
	}
	public void GetLeaderboard(int trackID, int numOfLaps, int numOfResults, int numPage) {
		string commandToGet = "leaderboard/" + trackID.ToString() + "/" + numOfLaps.ToString() + "/" + numOfResults.ToString() + "/" + numPage.ToString();
		StartCoroutine(coGetLeaderboardMain(commandToGet));
	}

	/// <summary>
	/// Ghost replies go through the same fetch as leaderboards, so they also land in
	/// GameManager.Current.textFromServer and replace any earlier reply.
	/// </summary>
	public IEnumerator GetGhost(int leaderBoardID) {
		string commandToGet = "ghost/leaderboard/" + leaderBoardID.ToString();
		yield return StartCoroutine(coGetLeaderboardMain(commandToGet));
	}

	/// <summary>
	/// Picks a ghost by track and lap count instead of by leaderboard entry, for example
	/// ghost/track/3/5 for track 3 over 5 laps.
	/// </summary>
	public IEnumerator GetGhost(int trackID, int numOfLaps) {
		string commandToGet = "ghost/track/" + trackID.ToString() + "/" + numOfLaps.ToString();
		yield return StartCoroutine(coGetLeaderboardMain(commandToGet));
	}
	/// <summary>
	/// Lap fetches are fire-and-forget; the path is laps/ID, or laps/ID/lap when a lap number is
	/// given.
	/// </summary>
	public void GetLap(int leaderBoardID) {
		string commandToGet = "laps/" + leaderBoardID.ToString();
		StartCoroutine(coGetLeaderboardMain(commandToGet));
	}
	public void GetLap(int leaderBoardID, int lapNumber) {
		string commandToGet = "laps/" + leaderBoardID.ToString() + "/" + lapNumber.ToString();
		StartCoroutine(coGetLeaderboardMain(commandToGet));
	}

	/// <summary>
	/// The four PostResult overloads differ only in which optional parts the JSON body carries:
	/// ghost data, three lap times or both. Each one starts the coPost overload with the same
	/// arguments and returns at once.
	/// </summary>
	public void PostResult(int trackID, int shipID, string userGUID, string profileName, int numOfLaps, string totalTime) {
		StartCoroutine(coPost(trackID, shipID, userGUID, profileName, numOfLaps, totalTime));
	}

	public void PostResult(int trackID, int shipID, string userGUID, string profileName, int numOfLaps, string totalTime, string ghostString) {
		StartCoroutine(coPost(trackID, shipID, userGUID, profileName, numOfLaps, totalTime, ghostString));
	}

	public void PostResult(int trackID, int shipID, string userGUID, string profileName, int numOfLaps, string totalTime, string lap1, string lap2, string lap3) {
		StartCoroutine(coPost(trackID, shipID, userGUID, profileName, numOfLaps, totalTime, lap1, lap2, lap3));
	}

	public void PostResult(int trackID, int shipID, string userGUID, string profileName, int numOfLaps, string totalTime, string lap1, string lap2, string lap3, string ghostString) {
		StartCoroutine(coPost(trackID, shipID, userGUID, profileName, numOfLaps, totalTime, lap1, lap2, lap3, ghostString));
	}
	
	/// <summary>
	/// The post without ghost or lap data. It checks the connection, stamps local time, signs the
	/// fields, builds the JSON body, sends it and then logs the reply.
	/// </summary>
	private IEnumerator coPost(int trackID, int shipID, string userGUID, string profileName, int numOfLaps, string totalTime) {
		yield return StartCoroutine(CheckConnection());
		if(isInternetAvailable) {
			WWWForm form = new WWWForm();
			form.headers["Content-Type"] = "application/json";
			
			// Local time as fourteen digits: a four-digit year, then two-digit month, day, hour,
			// minute and second with no separators. The same string is both hashed and sent.
			string dateTime = System.DateTime.Now.Year.ToString("0000") + System.DateTime.Now.Month.ToString("00") + System.DateTime.Now.Day.ToString("00") +
				System.DateTime.Now.Hour.ToString("00") + System.DateTime.Now.Minute.ToString("00") + System.DateTime.Now.Second.ToString("00");
			
			// Pipe-delimited label and value pairs that end in a fixed trailing segment. The hash
			// takes profileName as given, while the body below carries its JSON-escaped form.
			string shaString = "|dateAndTime|" + dateTime + "|trackID|" + trackID.ToString() + "|shipID|" + shipID.ToString() + "|userGUID|" + userGUID.ToString() + 
				"|profileName|" + profileName + "|numLaps|" + numOfLaps.ToString() + "|totalTime|" + totalTime.ToString() + "|YOUR_SIGNING_SALT|";
			System.Security.Cryptography.SHA1 sha1 = System.Security.Cryptography.SHA1.Create();
			
			// Encoding.Default turns the string into bytes with the platform's default encoding
			// before SHA-1, which yields 20 bytes.
			byte[] hashData = sha1.ComputeHash(System.Text.Encoding.Default.GetBytes(shaString));
			string returnValue = string.Empty;
			
			// Builds an uppercase hex string with two characters per byte. For example, 0x0A
			// formats as A and gets a leading zero to become 0A, while 0xFF stays FF, giving 40
			// characters in all.
			for(int i = 0; i < hashData.Length; i++) {
				string hashStr = string.Empty;
				if(hashData[i].ToString("X").Length < 2)
				{
					hashStr = "0" + hashData[i].ToString("X");
				}
				else
				{
					hashStr = hashData[i].ToString("X");
				}
				returnValue += hashStr;
			}
			
			// Takes the text inside the parentheses of the culture's English name: English (United
			// States) gives United States. A name with no parentheses, where both indexes are -1,
			// gives an empty string.
			string culture = System.Globalization.CultureInfo.CurrentCulture.EnglishName;
			string country = (culture.LastIndexOf(')') > culture.IndexOf('(')) ? culture.Substring(culture.IndexOf('(') + 1, culture.LastIndexOf(')') - culture.IndexOf('(') - 1) : string.Empty;
			
			Debug.Log(country + "*/*");
			
			// The JSON is written with single quotes, which are turned into double quotes at the
			// end. Every value, numbers included, is sent as a string inside the data object.
			string jsonText = "{'data':{'dateAndTime':'" + dateTime + "','trackID':'" + trackID.ToString() + "','shipID':'" + shipID.ToString() + "','userGUID':'" + userGUID + 
				"','profileName':'" + JsonText(profileName) + "','country':'" + country + "','platform':'OUYA','numLaps':'" + numOfLaps.ToString() + "','totalTime':'" + totalTime.ToString() + "\'}";
			
			// Closes the outer object: magicPassword sits beside data and holds the lowercase hex
			// digest.
			jsonText += ",'magicPassword':'" + returnValue.ToString().ToLower() + "'}";
			
			jsonText = jsonText.Replace("'", "\"");
			
			Debug.Log(jsonText);
			Debug.Log(returnValue.ToString().ToLower());
			
			// The body is encoded as UTF-8, whatever encoding was used for the hash.
			byte[] pData = System.Text.Encoding.UTF8.GetBytes(jsonText.ToCharArray());
			
			// The credentials are URL-escaped here, so an @ or : in them stays inside the
			// user-info part.
			string bigURL = "http://" + WWW.EscapeURL(username) + ":" + WWW.EscapeURL(password) + "@" + url + "leaderboard";
			
			
			string authString = username + ":" + password;
			byte[] authBytes = System.Text.Encoding.UTF8.GetBytes(authString);
			string base64 = System.Convert.ToBase64String(authBytes);
			
			Request r = new Request("POST", bigURL, pData);
			r.AddHeader("Authorization", "Basic " + base64);
			r.SetHeader("Content-type", "application/json");
			r.Send();
			
			// Yields one frame at a time until the request reports done; the reply text is then
			// logged.
			while(!r.isDone) {
				yield return 0;
			}
			
			Debug.Log(r.response.Text);
			Debug.Log("Posted");
			yield return 0;
		}
		else	// No internet connection
		{
			// With no connection nothing is sent; the failure is only reported through
			// FlurryAndroid.onError.
			FlurryAndroid.onError("Posting Scores Error", "No Internet Connection", "TestAPICalls");
			
			yield return 0;
		}
	}
	
	/// <summary>
	/// Same flow and same hashed fields as the plain post. The ghost string is added as an extra
	/// data field and is not part of the hashed string.
	/// </summary>
	private IEnumerator coPost(int trackID, int shipID, string userGUID, string profileName, int numOfLaps, string totalTime, string ghostString) {
		yield return StartCoroutine(CheckConnection());
		if(isInternetAvailable) {
			WWWForm form = new WWWForm();
			form.headers["Content-Type"] = "application/json";
			
			string dateTime = System.DateTime.Now.Year.ToString("0000") + System.DateTime.Now.Month.ToString("00") + System.DateTime.Now.Day.ToString("00") +
				System.DateTime.Now.Hour.ToString("00") + System.DateTime.Now.Minute.ToString("00") + System.DateTime.Now.Second.ToString("00");
			
			string shaString = "|dateAndTime|" + dateTime + "|trackID|" + trackID.ToString() + "|shipID|" + shipID.ToString() + "|userGUID|" + userGUID.ToString() + 
				"|profileName|" + profileName + "|numLaps|" + numOfLaps.ToString() + "|totalTime|" + totalTime.ToString() + "|YOUR_SIGNING_SALT|";
			System.Security.Cryptography.SHA1 sha1 = System.Security.Cryptography.SHA1.Create();
			
			byte[] hashData = sha1.ComputeHash(System.Text.Encoding.Default.GetBytes(shaString));
			string returnValue = string.Empty;
			
			for(int i = 0; i < hashData.Length; i++) {
				string hashStr = string.Empty;
				if(hashData[i].ToString("X").Length < 2)
				{
					hashStr = "0" + hashData[i].ToString("X");
				}
				else
				{
					hashStr = hashData[i].ToString("X");
				}
				returnValue += hashStr;
			}
			
			string culture = System.Globalization.CultureInfo.CurrentCulture.EnglishName;
			string country = (culture.LastIndexOf(')') > culture.IndexOf('(')) ? culture.Substring(culture.IndexOf('(') + 1, culture.LastIndexOf(')') - culture.IndexOf('(') - 1) : string.Empty;
			
			Debug.Log(country + "*/*");
			
			// ghost follows totalTime inside data before the closing brace, so the magicPassword
			// line below closes the outer object.
			string jsonText = "{'data':{'dateAndTime':'" + dateTime + "','trackID':'" + trackID.ToString() + "','shipID':'" + shipID.ToString() + "','userGUID':'" + userGUID + 
				"','profileName':'" + JsonText(profileName) + "','country':'" + country + "','platform':'OUYA','numLaps':'" + numOfLaps.ToString() + "','totalTime':'" + totalTime.ToString() + "','ghost':'" + ghostString + "'}";
			jsonText += ",'magicPassword':'" + returnValue.ToString().ToLower() + "'}";
			
			jsonText = jsonText.Replace("'", "\"");
			
			Debug.Log(jsonText);
			Debug.Log(returnValue.ToString().ToLower());
			
			byte[] pData = System.Text.Encoding.UTF8.GetBytes(jsonText.ToCharArray());
			
			string bigURL = "http://" + WWW.EscapeURL(username) + ":" + WWW.EscapeURL(password) + "@" + url + "leaderboard";
			
			
			string authString = username + ":" + password;
			byte[] authBytes = System.Text.Encoding.UTF8.GetBytes(authString);
			string base64 = System.Convert.ToBase64String(authBytes);
			
			Request r = new Request("POST", bigURL, pData);
			r.AddHeader("Authorization", "Basic " + base64);
			r.SetHeader("Content-type", "application/json");
			r.Send();
			
			while(!r.isDone) {
				yield return 0;
			}
			
			Debug.Log(r.response.Text);
			Debug.Log("Posted");
			yield return 0;
		}
		else	// No internet connection
		{
			FlurryAndroid.onError("Posting Scores Error", "No Internet Connection", "TestAPICalls");
			
			yield return 0;
		}
	}
	
	/// <summary>
	/// Adds a lapTimes array of three objects numbered 1 to 3, each with its time string. The
	/// hashed fields are the same as in the plain post.
	/// </summary>
	private IEnumerator coPost(int trackID, int shipID, string userGUID, string profileName, int numOfLaps, string totalTime, string lap1, string lap2, string lap3) {
		yield return StartCoroutine(CheckConnection());
		if(isInternetAvailable) {
			WWWForm form = new WWWForm();
			form.headers["Content-Type"] = "application/json";
			
			string dateTime = System.DateTime.Now.Year.ToString("0000") + System.DateTime.Now.Month.ToString("00") + System.DateTime.Now.Day.ToString("00") +
				System.DateTime.Now.Hour.ToString("00") + System.DateTime.Now.Minute.ToString("00") + System.DateTime.Now.Second.ToString("00");
			
			string shaString = "|dateAndTime|" + dateTime + "|trackID|" + trackID.ToString() + "|shipID|" + shipID.ToString() + "|userGUID|" + userGUID.ToString() + 
				"|profileName|" + profileName + "|numLaps|" + numOfLaps.ToString() + "|totalTime|" + totalTime.ToString() + "|YOUR_SIGNING_SALT|";
			System.Security.Cryptography.SHA1 sha1 = System.Security.Cryptography.SHA1.Create();
			
			byte[] hashData = sha1.ComputeHash(System.Text.Encoding.Default.GetBytes(shaString));
			string returnValue = string.Empty;
			
			for(int i = 0; i < hashData.Length; i++) {
				string hashStr = string.Empty;
				if(hashData[i].ToString("X").Length < 2)
				{
					hashStr = "0" + hashData[i].ToString("X");
				}
				else
				{
					hashStr = hashData[i].ToString("X");
				}
				returnValue += hashStr;
			}
			
			string culture = System.Globalization.CultureInfo.CurrentCulture.EnglishName;
			string country = (culture.LastIndexOf(')') > culture.IndexOf('(')) ? culture.Substring(culture.IndexOf('(') + 1, culture.LastIndexOf(')') - culture.IndexOf('(') - 1) : string.Empty;
			
			Debug.Log(country + "*/*");
			
			// The array closes with ]}, which also closes data and leaves the outer object open
			// for magicPassword.
			string jsonText = "{'data':{'dateAndTime':'" + dateTime + "','trackID':'" + trackID.ToString() + "','shipID':'" + shipID.ToString() + "','userGUID':'" + userGUID + 
				"','profileName':'" + JsonText(profileName) + "','country':'" + country + "','platform':'OUYA','numLaps':'" + numOfLaps.ToString() + "','totalTime':'" + totalTime.ToString() + "','lapTimes':[" + 
					"{'lap':'1','time':'" + lap1 + "'},{'lap':'2','time':'" + lap2 + "'},{'lap':'3','time':'" + lap3 + "'}]}";
			
			jsonText += ",'magicPassword':'" + returnValue.ToString().ToLower() + "'}";
			
			jsonText = jsonText.Replace("'", "\"");
			
			Debug.Log(jsonText);
			Debug.Log(returnValue.ToString().ToLower());
			
			byte[] pData = System.Text.Encoding.UTF8.GetBytes(jsonText.ToCharArray());
			
			string bigURL = "http://" + WWW.EscapeURL(username) + ":" + WWW.EscapeURL(password) + "@" + url + "leaderboard";
			
			string authString = username + ":" + password;
			byte[] authBytes = System.Text.Encoding.UTF8.GetBytes(authString);
			string base64 = System.Convert.ToBase64String(authBytes);
			
			Request r = new Request("POST", bigURL, pData);
			r.AddHeader("Authorization", "Basic " + base64);
			r.SetHeader("Content-type", "application/json");
			r.Send();
			
			while(!r.isDone) {
				yield return 0;
			}
			
			// This overload also logs the HTTP status before the reply text.
			Debug.Log(r.response.status);
			Debug.Log(r.response.Text);
			Debug.Log("Posted");
			yield return 0;
		}
		else	// No internet connection
		{
			FlurryAndroid.onError("Posting Scores Error", "No Internet Connection", "TestAPICalls");
			
			yield return 0;
		}
	}
	
	/// <summary>
	/// Combines both extras: ghost comes before lapTimes in data, and neither one enters the hashed
	/// string.
	/// </summary>
	private IEnumerator coPost(int trackID, int shipID, string userGUID, string profileName, int numOfLaps, string totalTime, string lap1, string lap2, string lap3, string ghostString) {
		yield return StartCoroutine(CheckConnection());
		if(isInternetAvailable) {
			WWWForm form = new WWWForm();
			form.headers["Content-Type"] = "application/json";
			
			string dateTime = System.DateTime.Now.Year.ToString("0000") + System.DateTime.Now.Month.ToString("00") + System.DateTime.Now.Day.ToString("00") +
				System.DateTime.Now.Hour.ToString("00") + System.DateTime.Now.Minute.ToString("00") + System.DateTime.Now.Second.ToString("00");
			
			string shaString = "|dateAndTime|" + dateTime + "|trackID|" + trackID.ToString() + "|shipID|" + shipID.ToString() + "|userGUID|" + userGUID.ToString() + 
				"|profileName|" + profileName + "|numLaps|" + numOfLaps.ToString() + "|totalTime|" + totalTime.ToString() + "|YOUR_SIGNING_SALT|";
			System.Security.Cryptography.SHA1 sha1 = System.Security.Cryptography.SHA1.Create();
			
			byte[] hashData = sha1.ComputeHash(System.Text.Encoding.Default.GetBytes(shaString));
			string returnValue = string.Empty;
			
			for(int i = 0; i < hashData.Length; i++) {
				string hashStr = string.Empty;
				if(hashData[i].ToString("X").Length < 2)
				{
					hashStr = "0" + hashData[i].ToString("X");
				}
				else
				{
					hashStr = hashData[i].ToString("X");
				}
				returnValue += hashStr;
			}
			
			string culture = System.Globalization.CultureInfo.CurrentCulture.EnglishName;
			string country = (culture.LastIndexOf(')') > culture.IndexOf('(')) ? culture.Substring(culture.IndexOf('(') + 1, culture.LastIndexOf(')') - culture.IndexOf('(') - 1) : string.Empty;
			
			Debug.Log(country + "*/*");
			
			string jsonText = "{'data':{'dateAndTime':'" + dateTime + "','trackID':'" + trackID.ToString() + "','shipID':'" + shipID.ToString() + "','userGUID':'" + userGUID + 
				"','profileName':'" + JsonText(profileName) + "','country':'" + country + "','platform':'OUYA','numLaps':'" + numOfLaps.ToString() + "','totalTime':'" + totalTime.ToString() + "','ghost':'" + ghostString + "','lapTimes':[" + 
					"{'lap':'1','time':'" + lap1 + "'},{'lap':'2','time':'" + lap2 + "'},{'lap':'3','time':'" + lap3 + "'}]}";
			
			jsonText += ",'magicPassword':'" + returnValue.ToString().ToLower() + "'}";
			
			jsonText = jsonText.Replace("'", "\"");
			
			// Unlike the other posts, this one logs only the body and not the digest on its own.
			Debug.Log(jsonText);
			
			byte[] pData = System.Text.Encoding.UTF8.GetBytes(jsonText.ToCharArray());
			
			string bigURL = "http://" + WWW.EscapeURL(username) + ":" + WWW.EscapeURL(password) + "@" + url + "leaderboard";
			
			
			string authString = username + ":" + password;
			byte[] authBytes = System.Text.Encoding.UTF8.GetBytes(authString);
			string base64 = System.Convert.ToBase64String(authBytes);
			
			Request r = new Request("POST", bigURL, pData);
			r.AddHeader("Authorization", "Basic " + base64);
			r.SetHeader("Content-type", "application/json");
			r.Send();
			
			while(!r.isDone) {
				yield return 0;
			}
			
			Debug.Log(r.response.Text);
			Debug.Log("Posted");
			yield return 0;
		}
		else	// No internet connection
		{
			FlurryAndroid.onError("Posting Scores Error", "No Internet Connection", "TestAPICalls");
			
			yield return 0;
		}
	}

	/// <summary>
	/// The shared GET used by every fetch method. Its only output is
	/// GameManager.Current.textFromServer, which holds the JSON part of the reply or the string
	/// ERROR.
	/// </summary>
	private IEnumerator coGetLeaderboardMain(string commandToExecute) {
		yield return StartCoroutine(CheckConnection());

		if(isInternetAvailable)
		{
			// The URL is url plus the command, for example ending in /api/leaderboard/3/5. The
			// credentials go in its user-info part and again as a Basic header.
			string bigURL = "http://" + username + ":" + password + "@" + url + commandToExecute;
			
			string authString = username + ":" + password;
			byte[] authBytes = System.Text.Encoding.UTF8.GetBytes(authString);
			string base64 = System.Convert.ToBase64String(authBytes);
			
			Request r = new Request("GET", bigURL);
			r.AddHeader ("Authorization", "Basic " + base64);
			r.Send();

			// The inner loop yields until the request is done; t is then set to timeOut, so the
			// outer loop ends after one more frame.
			float timeOut = 5.0f;
			float t = 0f;
			while(t < timeOut)
			{
				t += Time.deltaTime;

				while (!r.isDone)
				{
					yield return 0;
				}
				if(r.isDone)
				{
					t = timeOut;
				}
				yield return 0;
			}

			// Any reply object, whatever its status, goes through the JSON trimming below rather
			// than straight to ERROR.
			if(r.response != null)
			{
				GameManager.Current.textFromServer = r.response.Text;
				// An answer with no JSON in it (an error page, an empty body) is an error as no answer is.
				int jsonStart = GameManager.Current.textFromServer.IndexOf('{');
				// Keeps everything from the first brace onward, so text before the JSON is
				// dropped: abc{"x":1} becomes {"x":1}.
				GameManager.Current.textFromServer = (jsonStart >= 0) ? GameManager.Current.textFromServer.Substring(jsonStart) : "ERROR";
			}
			else
			{
				// With no reply object, readers see ERROR and the failure is reported through
				// FlurryAndroid.
				GameManager.Current.textFromServer = "ERROR";
				FlurryAndroid.onError("GetLeaderboardError", "r.response was null", "TestAPICalls");
			}
		}
		else
		{
			// No request is made without a connection. textFromServer is still set to ERROR, so a
			// waiting reader does not pick up the previous reply.
			GameManager.Current.textFromServer = "ERROR";
			FlurryAndroid.onError("GetLeaderboardError", "No Internet Connection", "TestAPICalls");
			
			yield return 0;
		}
	}
	
	// User text as the inside of a JSON string. The bodies are written with ' for " and turned at the end, so the
	// encoder's escapes of ' and " (\u0027, \u0022) keep the text's own quotes from ending the string.
	static string JsonText(string text) {
		// Null becomes an empty string. Allowing all Unicode ranges keeps non-ASCII letters in
		// names as literal characters, while control characters and backslashes are still escaped.
		return System.Text.Json.JsonEncodedText.Encode(text ?? string.Empty, System.Text.Encodings.Web.JavaScriptEncoder.Create(System.Text.Unicode.UnicodeRanges.All)).ToString();
	}
	
	/// <summary>
	/// Requests the server root and treats any WWW error as no connection. It must be run through
	/// StartCoroutine, and callers yield on it before reading isInternetAvailable.
	/// </summary>
	public IEnumerator CheckConnection()
	{
		WWW www = new WWW("http://" + server + "/");
		yield return www;
		if (www.error != null)
		{
			isInternetAvailable = false;
		}
		else
		{
			isInternetAvailable = true;
		}
	}
}
