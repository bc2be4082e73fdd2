/*
 * Selects sample triggers by gaze. Each frame it casts a 15-unit ray along this transform's
 * forward axis, and holding it on one trigger for 1.5 seconds calls ButtonPressed while the fill
 * image shows progress.
 */
using UnityEngine;
using UnityEngine.UI;

public class SampleGazeSelection : MonoBehaviour
{
    private const float MAX_GAZE_TIME = 1.5f;
        
    public Image reticle;
    public Image fillImage;
        
    private SampleTrigger _trigger;
    private float _elapsedGazeTime;

    private void Awake()
    {

    }

    private void Update()
    {
        RaycastHit hit;
            
        if(Physics.Raycast(new Ray(transform.position, transform.forward), out hit, 15.0f))
        {
            // A new target resets the previous trigger and the timer; a hit object with no
            // SampleTrigger leaves _trigger null.
            if(_trigger == null || hit.collider.gameObject != _trigger.gameObject)
            {
                if (_trigger != null)
                {
                    _trigger.Reset();
                }
                _elapsedGazeTime = 0;
                _trigger = hit.collider.gameObject.GetComponent<SampleTrigger>();                
            }
        }
        else if (_trigger != null)
        {
            _trigger.Reset();
            _trigger = null;
        }
        float fillAmount = 0;
        if (_trigger != null && !_trigger.activated){
                
            _elapsedGazeTime += Time.deltaTime;                
            fillAmount =  _elapsedGazeTime / MAX_GAZE_TIME;
            

            // Fill is elapsed time over 1.5 s, so 0.75 s gives 0.5. On reaching 1 the timer
            // restarts, so a steady gaze fires again every 1.5 s while the trigger is not
            // activated.
            if(fillAmount >= 1.0f)
            {
                _elapsedGazeTime = 0;
                _trigger.ButtonPressed();
            }
        }
        else
        {
            _elapsedGazeTime = 0;
        }
        fillImage.fillAmount = fillAmount;

            


    }
}
