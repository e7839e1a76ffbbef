/*
 * Orders spawn entries by ascending retryCount for ObjectSpawner's sorts. Ties return 1 instead of
 * 0, so equal entries get no defined order.
 */
using System.Collections.Generic;

public class SpawnEntryComparer : IComparer<ObjectSpawner.SpawnEntry>
{
    public int Compare(ObjectSpawner.SpawnEntry a, ObjectSpawner.SpawnEntry b)
    {
        return a.retryCount < b.retryCount ? -1 : 1;
    }
}

public class SpawnEntryComparerNew : IComparer<ObjectSpawner.SpawnEntryNew>
{
    public int Compare(ObjectSpawner.SpawnEntryNew a, ObjectSpawner.SpawnEntryNew b)
    {
        return a.retryCount < b.retryCount ? -1 : 1;
    }
}
