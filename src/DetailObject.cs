/*
 * Poolable type that adds no members; all its behavior comes from Poolable.
 */
using UnityEngine;

public class DetailObject : Poolable
{
}
