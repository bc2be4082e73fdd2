using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class FogOption : BaseToggleOption
{
	public FogOption()
		: base("Fog")
	{}

	public override string Category {
		get { return MenuCategories.Graphics; }
	}

	public override bool IsAvailable()
	{
		return true;
	}

	protected override bool IsOn()
	{
		return RenderSettings.fog;
	}

	protected override void OnChanged(bool value)
	{
		RenderSettings.fog = value;
	}
}
