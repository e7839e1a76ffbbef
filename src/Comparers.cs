/*
 * Comparers for ascending sorts: player pairs by their PlayerManager's playerPosition, and
 * name-and-time pairs by their float time, so the smaller value comes first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerManagerAndOuyaPlayerComparer : IComparer<KeyValuePair<OuyaPlayer, PlayerManager>>
{
    public int Compare(KeyValuePair<OuyaPlayer, PlayerManager> a, KeyValuePair<OuyaPlayer, PlayerManager> b)
    {
        return a.Value.playerPosition < b.Value.playerPosition ? -1 : 1;
    }
}

public class BestLapTimes : IComparer<KeyValuePair<string, float>> {
	public int Compare(KeyValuePair<string, float> a, KeyValuePair<string, float> b) {
		return a.Value < b.Value ? -1 : 1;
	}
}
