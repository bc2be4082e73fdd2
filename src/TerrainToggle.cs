/*
 * Graphics-menu toggle bound to whether the active terrain draws its heightmap. It is offered only
 * while a terrain exists and reads as off when none does.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TerrainToggle : BaseToggleOption
{
	public TerrainToggle()
		: base("Draw terrain")
	{}

	public override string Category {
		get { return MenuCategories.Graphics; }
	}

	public override bool IsAvailable()
	{
		return Terrain.activeTerrain != null;
	}

	protected override bool IsOn()
	{
		var ter = Terrain.activeTerrain;
		return ter != null && ter.drawHeightmap;
	}

	protected override void OnChanged(bool value)
	{
		var ter = Terrain.activeTerrain;
		if(ter != null)
		{
			ter.drawHeightmap = value;
		}
	}
}
