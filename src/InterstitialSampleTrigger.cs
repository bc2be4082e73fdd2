/*
 * A gaze trigger that starts an interstitial ad. In Awake the base class runs SetButtonText, which
 * shows a loading label, disables the button and keeps the final label aside. Once the placement
 * reports its ad unit ready, that label is swapped in and the button enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Quarafen.Interface;
using Quarafen.Internal;

public class InterstitialSampleTrigger : SampleTrigger
{
    public InterstitialPlacement interstitialControl;
    private string _buttonMessage;
        
    #region implemented abstract members of SampleTrigger
    void Start()
    {
        if(interstitialControl.AdUnitIsReady)
        {
            HandleInterstitialReady();
        }
        else
        {
            interstitialControl.AssetReady += HandleInterstitialReady;
        }
    }

    void HandleInterstitialReady ()
    {
        // Unsubscribes itself so the label swap runs once, whichever path called it.
        interstitialControl.AssetReady -= HandleInterstitialReady;
        buttonText.text = _buttonMessage;
        _button.interactable = true;
        
    }

    protected override void SetButtonText ()
    {
        buttonText.text = "Content is loading...";
        _button.interactable = false;
        _buttonMessage = "Look Here To\nPlay Interstitial";
    }



    public override void ButtonPressed ()
    {
        if(interstitialControl.AdUnitIsReady)
        	interstitialControl.TryPlayInterstitial();
    }

    #endregion
}
