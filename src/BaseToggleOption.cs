/*
 * Base for menu entries drawn as a toggle. CreateView clones the factory's "Toggle" template,
 * captions it and sends every state change to the subclass's OnChanged.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public abstract class BaseToggleOption : IMenuOption
{
	protected string _caption;
	
	public abstract bool IsAvailable();
	
	public abstract string Category { get; }
	
	protected abstract bool IsOn();
	
	protected abstract void OnChanged(bool value);

	public BaseToggleOption(string caption)
	{
		_caption = caption;
	}
	
	public virtual GameObject CreateView()
	{
		Toggle toggle = SimpleMenu.GetFactory().CreateElement<Toggle>("Toggle");
		toggle.onValueChanged.AddListener(OnChanged);
		toggle.GetComponentInChildren<Text>().text = _caption;
		// This is set after the listener is attached, so OnChanged also runs here when the state
		// differs from the template's default.
		toggle.isOn = IsOn();
		return toggle.gameObject;
	}

	public virtual bool Equals(IMenuOption other)
	{
		return other.GetType() == this.GetType();
	}
}
