/*
 * Orders ships by ascending total time, fastest ship first.
 */
using System.Collections.Generic;

public class ShipTimesComparer : IComparer<ShipController>
{
    public int Compare(ShipController a, ShipController b)
    {
        return (a.totalTime < b.totalTime) ? -1 : 1;
    }
}
