/*
 * Orders player and lap-time pairs by ascending time, so the fastest lap sorts first.
 */
using System.Collections.Generic;
using UnityEngine;

public class LapTimesComparer : IComparer<KeyValuePair<PlayerManager, float>>
{
    public int Compare(KeyValuePair<PlayerManager, float> a, KeyValuePair<PlayerManager, float> b)
    {
        return (a.Value < b.Value) ? -1 : 1;
    }
}
