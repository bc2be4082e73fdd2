/*
 * Base for menu entries drawn as a slider. CreateView clones the factory's "Slider" template,
 * captions it and sends every value change to the subclass's OnChanged.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public abstract class BaseSliderOption : IMenuOption
{
	protected string _caption;
	
	public abstract bool IsAvailable();
	
	public abstract string Category { get; }
	
	protected abstract float GetValue();
	
	protected abstract void OnChanged(float value);

	public BaseSliderOption(string caption)
	{
		_caption = caption;
	}
	
	public virtual GameObject CreateView()
	{
		Slider slider = SimpleMenu.GetFactory().CreateElement<Slider>("Slider");
		slider.onValueChanged.AddListener(OnChanged);
		slider.GetComponentInChildren<Text>().text = _caption;
		// This is set after the listener is attached, so OnChanged also receives this initial
		// value when it differs from the template's value.
		slider.value = GetValue();
		return slider.gameObject;
	}

	public virtual bool Equals(IMenuOption other)
	{
		return other.GetType() == this.GetType();
	}
}
