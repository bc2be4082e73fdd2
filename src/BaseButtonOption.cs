/*
 * Base for menu entries drawn as a button whose click runs the subclass's OnClicked, captioned
 * with the text passed to the constructor.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public abstract class BaseButtonOption : IMenuOption
{
	protected string _caption;
	
	public abstract string Category { get; }
	
	protected abstract void OnClicked();

	public BaseButtonOption(string caption)
	{
		_caption = caption;
	}
	
	public virtual bool IsAvailable()
	{
		return true;
	}
	
	public virtual GameObject CreateView()
	{
		// The name must match a template held by the factory.
		Button button = SimpleMenu.GetFactory().CreateElement<Button>("Button");
		button.onClick.AddListener(OnClicked);
		button.GetComponentInChildren<Text>().text = _caption;
		return button.gameObject;
	}

	public virtual bool Equals(IMenuOption other)
	{
		// Equal whenever the runtime types match, regardless of caption.
		return other.GetType() == this.GetType();
	}
}
