/*
 * Graphics-menu toggle that shows or hides the active terrain's trees and foliage, offered only
 * while a terrain is active.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TerrainObjectsToggle : BaseToggleOption
{
	public TerrainObjectsToggle()
		: base("Draw terrain objects")
	{ }

	public override bool IsAvailable()
	{
		return Terrain.activeTerrain != null;
	}

	protected override bool IsOn()
	{
		var ter = Terrain.activeTerrain;
		return ter != null && ter.drawTreesAndFoliage;
	}

	protected override void OnChanged(bool value)
	{
		var ter = Terrain.activeTerrain;
		// If no terrain is active when the toggle changes, the change is ignored.
		if(ter != null)
		{
			ter.drawTreesAndFoliage = value;
		}
	}

	public override string Category {
		get { return MenuCategories.Graphics; }
	}
}
