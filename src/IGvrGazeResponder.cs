/*
 * Callbacks a GameObject implements to react when the controller pointer's raycast enters, leaves
 * or triggers on its collider.
 */
using UnityEngine;

public interface IGvrGazeResponder {
  // A GameObject is "gazed" when a user traces the controller pointer and the
  // raycast "hits" a collider on the GameObject.
  void OnGazeEnter();    // Called when the controller pointer enters a collider.
  void OnGazeExit();     // Called when the controller pointer recedes from a collider.
  void OnGazeTrigger();  // Called when the user pulls the controller's trigger while a
                         // GameObject is gazed.
}
