using UnityEngine;

public class Corpse : Poolable
{
}
