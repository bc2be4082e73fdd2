/*
 * A gaze trigger whose label asks the user to look at it, and which swaps the linked 3D
 * placement's ad when fired.
 */
using UnityEngine;
using UnityEngine.UI;
using Quarafen.Interface;

public class AdRevolveSampleTrigger : SampleTrigger
{
    public Object3dPlacement object3dControl;
    
    #region implemented abstract members of SampleTrigger

    protected override void SetButtonText ()
    {
        buttonText.text = "Look Here To\nRevolve Ad";
    }

    public override void ButtonPressed ()
    {
        object3dControl.RevolveAd();
    }

    #endregion

}
