using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PrefabComparer : IComparer<Transform> {

    public int Compare(Transform a, Transform b) {
        // Sorts by descending y. It never returns 0, so equal heights give -1.
        return a.localPosition.y < b.localPosition.y ? 1 : -1;
    }
}
