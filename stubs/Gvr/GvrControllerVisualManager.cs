// Stand-in for the Google VR SDK's GvrControllerVisualManager: the controller model's root object.
using UnityEngine;

public class GvrControllerVisualManager : MonoBehaviour { }
