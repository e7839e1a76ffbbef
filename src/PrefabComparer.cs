using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PrefabComparer : IComparer<Transform> {

    public int Compare(Transform a, Transform b) {
        // Sorts by descending y; equal heights give 0.
        return b.localPosition.y.CompareTo(a.localPosition.y);
    }
}
