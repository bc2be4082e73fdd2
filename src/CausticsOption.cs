using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CausticsOption : BaseToggleOption
{
	public CausticsOption()
		: base("Caustics")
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
		return SunRays.SunShaftsEnabled;
	}

	protected override void OnChanged(bool value)
	{
		SunRays.SunShaftsEnabled = value;
	}
}
