/*
 * Toggle entry whose availability, current state and change handling are delegates given to the
 * constructor, so callers can add toggles without subclassing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ToggleOption : BaseToggleOption
{
	Func<bool> _isAvailable;
	Func<bool> _isOn;
	Action<bool> _onChanged;
	string _category;

	/// <summary>
	/// With no parameterless constructor, reflection-based registration skips this type.
	/// </summary>
	public ToggleOption(string caption, string category, Func<bool> isAvailable, Func<bool> isOn, Action<bool> onChanged)
		: base(caption)
	{
		_isOn = isOn;
		_category = category;
		_onChanged = onChanged;
		_isAvailable = isAvailable;
	}

	public override string Category {
		get { return _category; }
	}

	public override bool IsAvailable()
	{
		return _isAvailable();
	}

	protected override bool IsOn()
	{
		return _isOn();
	}

	protected override void OnChanged(bool value)
	{
		_onChanged(value);
	}

	/// <summary>
	/// The same category and caption make two entries equal, regardless of their delegates.
	/// </summary>
	public override bool Equals(IMenuOption other)
	{
		var opt = other as ToggleOption;
		if (opt != null)
		{
			return (_category == opt._category && _caption == opt._caption);
		}
		return false;
	}
}
