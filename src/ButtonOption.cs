/*
 * Button entry whose click runs a delegate given at construction, filed under "Gameplay" unless
 * another category is passed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ButtonOption : BaseButtonOption
{
	System.Action _clickAction;
	string _category;

	public ButtonOption(string caption,Action clickAction, string category = "Gameplay")
		: base(caption)
	{
		_category = category;
		_clickAction = clickAction;
	}

	public override string Category {
		get { return _category; }
	}

	protected override void OnClicked()
	{
		_clickAction();
	}

	public override bool Equals(IMenuOption other)
	{
		var opt = other as ButtonOption;
		if (opt != null)
		{
			// Equality ignores the delegate, so the same category and caption make two entries
			// equal.
			return (_category == opt._category && _caption == opt._caption);
		}
		return false;
	}
}
