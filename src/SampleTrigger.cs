/*
 * Base for gaze-selectable buttons. Awake caches the required Button before calling SetButtonText,
 * so subclasses can already use _button there.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(UnityEngine.UI.Button))]
public abstract class SampleTrigger : MonoBehaviour {

    public Text buttonText;
    protected Button _button;
    protected bool _activated;

    public bool activated
    {
        get { return _activated; }
    }

    void Awake()
    {
        _button = GetComponent<Button>();
        SetButtonText();
    }

    protected abstract void SetButtonText();

    public abstract void ButtonPressed();

    public void Reset()
    {
        _activated = false;
    }
}
