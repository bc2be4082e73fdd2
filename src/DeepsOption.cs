using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class DeepsOption : BaseToggleOption
{
	public DeepsOption()
		: base("Deeps")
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
		return SunRays.DeepsEnabled;
	}

	protected override void OnChanged(bool value)
	{
		SunRays.DeepsEnabled = value;
	}
}
