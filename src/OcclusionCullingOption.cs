using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class OcclusionCullingOption : BaseToggleOption
{
	public OcclusionCullingOption()
		: base("Occlusion culling")
	{}

	public override string Category {
		get { return MenuCategories.Performance; }
	}

	public override bool IsAvailable()
	{
		return Camera.main != null;
	}

	protected override bool IsOn()
	{
		var cam = Camera.main;
		return cam != null && cam.useOcclusionCulling;
	}

	protected override void OnChanged(bool value)
	{
		var cam = Camera.main;
		if(cam != null)
		{
			cam.useOcclusionCulling = value;
		}
	}
}
