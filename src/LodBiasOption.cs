using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class LodBiasOption : BaseSliderOption
{
	float _max;

	public LodBiasOption(float max)
		: base("LOD bias")
	{
		_max = max;
	}

	public override string Category {
		get { return MenuCategories.Performance; }
	}

	public override bool IsAvailable()
	{
		return true;
	}

	protected override float GetValue()
	{
		return QualitySettings.lodBias / _max;
	}

	protected override void OnChanged(float value)
	{
		QualitySettings.lodBias = value * _max;
	}
}
