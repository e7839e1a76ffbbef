// Plain stand-in for the Flurry analytics plug-in: records nothing and sends nothing anywhere.
using System.Collections.Generic;

public static class FlurryAndroid
{
	public static void logEvent(string eventName, Dictionary<string, string> parameters, bool timed)
	{
	}

	public static void endTimedEvent(string eventName)
	{
	}

	public static void onError(string errorId, string message, string errorClass)
	{
	}

	public static void setUserID(string userId)
	{
	}
}
