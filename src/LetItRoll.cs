/*
 * Polls every three seconds until a BoxCollider exists among the children. It then adds a
 * Rigidbody to the parent Object3dPlacement's object, and the coroutine ends once a sibling object
 * holds a copy of that box.
 */
using UnityEngine;
using System.Collections;
using Quarafen.Interface;

public class LetItRoll : MonoBehaviour {
	
	// Use this for initialization
	IEnumerator Start () {
		while (true)
		{
			BoxCollider box = GetComponentInChildren<BoxCollider>();
			if (box != null )
			{
				Object3dPlacement placement = GetComponentInParent<Object3dPlacement>();
				placement.gameObject.AddComponent<Rigidbody>();
				
				// The copy takes the box's scale, local rotation and world position, so its center
				// and size line up with the original.
				var go = new GameObject("dummy");
				go.transform.parent = box.gameObject.transform.parent;
				go.transform.localScale = box.transform.localScale;
				go.transform.localRotation = box.transform.localRotation;
				go.transform.position = box.transform.position;
				
				var copy = go.AddComponent<BoxCollider>();
				copy.center = box.center;
				copy.size = box.size;
				
				break;
			}
			yield return new WaitForSeconds(3);
		}
		yield return null;
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
