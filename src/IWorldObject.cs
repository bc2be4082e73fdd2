/*
 * Object tracked in a world grid by name, position, size and an optional, settable cell.
 */
using UnityEngine;

public interface IWorldObject
{
    string name { get; }

    Vector3 Position { get; }
    float Size { get; }
    WorldGrid.Cell? Cell { get; set; }
}
