using UnityEngine;

public class PerlinNoiseVectorFieldGenerator : MonoBehaviour
{
}
