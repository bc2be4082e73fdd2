/*
 * Glides the player along the head camera's gaze each frame while movement is on. Speed is scaled
 * by a slowdown factor, a shift-key doubling and an ad bonus, and the candidate position is pushed
 * out of solid scenery before it is applied. A detached sphere collider supplies the shape for
 * those overlap and penetration checks. BeginMoving and StopMoving switch travel and the overlay
 * canvas, and they raise an event carrying the transform or null. Back either toggles the debug
 * menu in debug builds or leaves for the main menu.
 */
using UnityEngine;


public class Move : MonoBehaviour
{
    public float Speed = 1.2f;
    public float SpeedBonusMul = 1.2f;
    /// <summary>
    /// Either 1 or SpeedBonusMul, switched by GiveAdsBonus and RemoveAdsBonus.
    /// </summary>
    private float curSpeedBonusMul = 1.0f;
    public float slowdownSpeed = 1.0f;
    /// <summary>
    /// Kept in 0..1 and multiplied into the speed. It falls while the Daydream click is held and
    /// recovers when released.
    /// </summary>
    private float _slowdownFactor = 1.0f;
    private bool _moving;
    private bool _locked;
    public GameObject HeadCam;
    public GameObject Canvas;

    private Terrain terrain;

    private SphereCollider ourCollider;
    /// <summary>
    /// Fixed buffer for OverlapSphereNonAlloc, so at most 16 overlapping colliders are resolved per
    /// frame.
    /// </summary>
    private Collider[] overlapped = new Collider[16];
    int overlapCount = 0;

    public bool Moving
    {
        // _locked is set from the debug menu and halts travel without clearing _moving.
        get { return _moving && !_locked; }
    }

    public Vector3 Velocity
    {
        get
        {
            // forward is a unit vector, so the magnitude is Speed, 1.2 units per second by
            // default.
            return HeadCam.transform.forward * Speed;
        }
    }

    // Use this for initialization
    void Start()
    {
        terrain = Terrain.activeTerrain;
        if (Debug.isDebugBuild)
        {
            RegisterOptions();
        }

        // This object's own transform is not used for the push-out, because ComputePenetration is
        // handed pos and an identity rotation explicitly.
        var phantom = new GameObject("phantom-collider");
        phantom.transform.position = new Vector3(5000, 5000, 5000);
        ourCollider = phantom.AddComponent<SphereCollider>();
        ourCollider.radius = 4.0f;
    }

    void RegisterOptions()
    {
        SimpleMenu menu = SimpleMenu.Instance;
        if (menu != null)
        {
            menu.Add(new CausticsOption());
            menu.Add(new DeepsOption());
            menu.Add(new OcclusionCullingOption());
            menu.Add(new FogOption());
            menu.Add(new LodBiasOption(4));
            menu.Add(new GameObjectToggler(GameObject.Find("SunRayes")));
            menu.Add(new GameObjectToggler(GameObject.Find("sun-shafts")));
            menu.Add(new GameObjectToggler(GameObject.Find("corals")));
            menu.Add(new GameObjectToggler(GameObject.Find("Lighting")));
            menu.Add(new GameObjectToggler(GameObject.Find("Rocks")));
            // The menu option writes _locked, so turning it on stops travel.
            menu.Add(new ToggleOption("Toggle moving", "Performance", SimpleMenu.True, GetLocked, ToggleMoving));
            menu.Add(new ToggleOption("Toggle rotation", "Performance", SimpleMenu.True, GetHeadRotation, ToggleGvrRotation));
            menu.Add(new ButtonOption("Resume", CloseDbgMenu, "Gameplay"));
        }
    }

    bool GetLocked()
    {
        return this._locked;
    }

    void ToggleMoving(bool value)
    {
        this._locked = value;
    }

    bool GetHeadRotation()
    {
        GvrHead head = GameObject.FindObjectOfType<GvrHead>();
        return head.trackRotation;
    }

    void ToggleGvrRotation(bool value)
    {
        GvrHead head = GameObject.FindObjectOfType<GvrHead>();
        head.trackRotation = value;
    }

    void CloseDbgMenu()
    {
        _moving = true;
        SimpleMenu.Instance.Hide();
    }

    void ShowDebugMenu()
    {
        _moving = false;
        SimpleMenu.Instance.Show();
    }

    // Update is called once per frame
    void Update()
    {
        if (Platform.IsQuitPressed())
        {
            Application.Quit();
            return;
        }

        if (Platform.IsBackPressed())
        {
            if (Debug.isDebugBuild && SimpleMenu.Instance != null)
            {
                // Showing the menu clears _moving, so the player stops while it is open, and
                // closing it sets _moving again.
                if (_moving)
                {
                    ShowDebugMenu();
                }
                else
                {
                    CloseDbgMenu();
                }
            }
            // back to main menu for non-dbg
            else
            {
                // Clears movement and the event target before the scene switch.
                AdsProxy.OnGameSceneExit();
                StopMoving();
                ScreenManager.Instance.LoadScene("MainMenu");
                return;
            }
        }

        if (_moving && !_locked)
        {
            if (Platform.IsDaydream && GvrController.ClickButton)
            {
                // With slowdownSpeed 1, holding the click for 0.5 s from full speed takes the
                // factor from 1 to 0.5, and releasing it climbs back to 1 over a second.
                _slowdownFactor -= Time.deltaTime * slowdownSpeed;
                
            }
            else
            {
                _slowdownFactor += Time.deltaTime * slowdownSpeed;
            }
            // The clamp keeps the factor from dropping below zero or adding speed above 1 when the
            // button is held or released for a long time.
            _slowdownFactor = Mathf.Clamp01(_slowdownFactor);

            Vector3 shift = Velocity;
            if (Input.GetKey(KeyCode.LeftShift))
            {
                shift *= 2;
            }
            shift *= _slowdownFactor;
            // With defaults and the bonus on, the speed is 1.2 × 1 × 1.2 = 1.44 units per second,
            // or 2.88 with shift held.
            shift *= curSpeedBonusMul;

            var pos = transform.position + (shift * Time.deltaTime);

            // Overlaps are gathered once at the unadjusted candidate position, using the phantom's
            // 4-unit radius.
            overlapCount = Physics.OverlapSphereNonAlloc(pos, ourCollider.radius, overlapped);
            for (int i = 0; i < overlapCount; ++i)
            {
                var col = overlapped[i];
                // Triggers, the colliders named Player or FishCatcher, and the Visibility layer
                // never block movement.
                if (col.isTrigger || 
                    col.name == "Player" || col.name == "FishCatcher" 
                    || col.gameObject.layer == LayerMask.NameToLayer("Visibility") )
                {
                    continue;
                }
                {
                    Vector3 dir = new Vector3();
                    float dist = 0f;

                    if (Physics.ComputePenetration(ourCollider, pos, Quaternion.identity,
                                                   col, col.transform.position, col.transform.rotation,
                                                   out dir, out dist))
                    {
                        // Corrections accumulate, so each later collider is tested against the
                        // already shifted pos.
                        pos += dir * dist;
                    }
                }
            }

            transform.position = pos;
        }
    }

    public void BeginMoving()
    {
        _moving = true;
        Canvas.SetActive(false);
        Events.Raise(transform);
    }

    public void StopMoving()
    {
        _moving = false;
        // The canvas is shown again only in Predator mode.
        Canvas.SetActive(GameManager.Mode == GameMode.Predator);
        Events.Raise<Transform>(null);
    }

    public void GiveAdsBonus()
    {
        curSpeedBonusMul = SpeedBonusMul;
    }

    public void RemoveAdsBonus()
    {
        curSpeedBonusMul = 1.0f;
    }
}
