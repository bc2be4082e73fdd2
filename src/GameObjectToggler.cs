using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class GameObjectToggler : BaseToggleOption
{
	GameObject _target;

	public GameObjectToggler(GameObject target)
		: base(target != null ? target.name : string.Empty)
	{
		_target = target;
	}

	public override string Category {
		get { return MenuCategories.Graphics; }
	}

	public override bool IsAvailable()
	{
		return _target != null;
	}

	protected override bool IsOn()
	{
		return _target.activeSelf;
	}

	protected override void OnChanged(bool value)
	{
		_target.SetActive(value);
	}

	public override bool Equals(IMenuOption other)
	{
		var opt = other as GameObjectToggler;
		return opt != null && opt._target == _target;
	}
}
