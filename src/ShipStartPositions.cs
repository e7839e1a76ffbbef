/*
 * Orders ships by ascending ID, lowest ID first.
 */
using System.Collections.Generic;

public class ShipStartPositions : IComparer<ShipController>
{
    public int Compare(ShipController a, ShipController b)
    {
        return (a.ID < b.ID) ? -1 : 1;
    }
}
