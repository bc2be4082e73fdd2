/*
 * Layout element for one menu category: a caption Text above a LayoutGroup that receives option
 * views through Append. Width values come straight from the inner group, and the height is group
 * plus caption plus spacing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[ExecuteInEditMode]
public class MenuCategoryItem : UIBehaviour, ILayoutElement
{
	#region Inspector fields
	
	[SerializeField]
	protected float _spacing;
	
	[SerializeField]
	protected Text _caption;

	[SerializeField]
	protected LayoutGroup _layout;
	
	#endregion

	public string Caption {
		get { return _caption.text; }
		set { _caption.text = value; }
	}

	public void Append(GameObject element)
	{
		// Passing false for worldPositionStays keeps the element's local values, so the group can
		// lay it out.
		element.transform.SetParent(_layout.transform, false);
	}

	public void CalculateLayoutInputHorizontal()
	{ }

	public void CalculateLayoutInputVertical()
	{
		// With a group of 120, a caption of 30 and spacing of 10 this gives 160, and minHeight
		// reports the same value.
		preferredHeight = _layout.preferredHeight + _caption.preferredHeight + _spacing;
	}

	public float minWidth {
		get { return _layout.minWidth; }
	}

	public float preferredWidth {
		get { return _layout.preferredWidth; }
	}

	public float flexibleWidth {
		get { return _layout.flexibleWidth; }
	}

	public float minHeight {
		get { return preferredHeight; }
	}

	public float preferredHeight {
		get;
		protected set;
	}

	public float flexibleHeight {
		get { return _layout.flexibleHeight; }
	}

	public int layoutPriority {
		get { return _layout.layoutPriority; }
	}
}
