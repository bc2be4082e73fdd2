/*
 * Draws a single IMGUI button. When it is pressed, the button creates one new GameObject for each
 * entry in placements, each carrying an Object3dPlacement with that id and bottom model alignment.
 */
using UnityEngine;
using Quarafen.Interface;
using Quarafen.Internal;

public class SpawnPlacements : MonoBehaviour
{ 
	/// <summary>
	/// Each entry gets one GameObject, and pressing the button again creates another full set.
	/// </summary>
	string[] placements = {
		"YOUR_PLACEMENT_ID_01",//1 
		"YOUR_PLACEMENT_ID_02",//2 
		"YOUR_PLACEMENT_ID_03",//3 
		"YOUR_PLACEMENT_ID_04",//4 
		"YOUR_PLACEMENT_ID_05",//5 
		"YOUR_PLACEMENT_ID_06",//6 
		"YOUR_PLACEMENT_ID_07",//7 
		"YOUR_PLACEMENT_ID_08",//8 
		"YOUR_PLACEMENT_ID_09",//9 
		"YOUR_PLACEMENT_ID_10",//10 
		"YOUR_PLACEMENT_ID_11",//11 
		"YOUR_PLACEMENT_ID_12",//12 
		"YOUR_PLACEMENT_ID_13",//13 
		"YOUR_PLACEMENT_ID_14",//14 
		"YOUR_PLACEMENT_ID_15",//15 
		"YOUR_PLACEMENT_ID_16",//16
		"YOUR_PLACEMENT_ID_17",//17
		"YOUR_PLACEMENT_ID_18",//18
		"YOUR_PLACEMENT_ID_19",//19
		"YOUR_PLACEMENT_ID_20",//20
		"YOUR_PLACEMENT_ID_21" //21
	};

	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	public void OnGUI()
	{
		if(GUILayout.Button("CREATE PLACEMENTS"))
		{
			// The objects are created at the scene root with a default transform, so they all
			// share the origin.
			foreach(var pl in placements)
			{
				var go = new GameObject("quarafen-placement");
				var comp = go.AddComponent<Object3dPlacement>();
				comp.placementId = pl;
				comp.modelAlignment = Object3dAlignment.Bottom;
			}
		}
	}
}
