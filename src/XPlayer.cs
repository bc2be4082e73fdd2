/*
 * Runs the shark's game loop. Start moves the rig to a random interesting location, handles an ads
 * reward, sets up the HUD for the mode and calls StartGame one second later. In Predator mode
 * health drains while the shark moves, and each eaten fish adds score and EatHealth. Reaching zero
 * ends the game with analytics and a stored best score. On Daydream, movement pauses for a popup
 * every POPUP_DELAY seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using UnityAnalyticsHeatmap;
using UnityEngine.Analytics;

public class XPlayer : MonoBehaviour
{
    public int ScoreInt;
    public Text LeftScore, InstructionText;

    public Transform head;

    public Canvas vrHud;
    public Slider HealthSlider;
    /// <summary>
    /// With DieSpeed 1 and EatHealth 25, a full 140 lasts 140 seconds of movement and each fish
    /// adds 25 more. OnKill adds without a cap, so health can exceed this while the slider just
    /// shows full.
    /// </summary>
    public const float MaxHealth = 140;

    public Transform GameOverPanel;
    public Text DeadText, StartButtonText, HighScoresText, UnlockText, LocalScoresText, GlobalScoresText;
    public Score Score;

    public Text[] ScoreLines, GlobScoreLines;
    public Text RankText;

    public GameObject CinemaClap;
    public GameObject FastShark;

    private float ingameTime;
    private static float POPUP_DELAY = 40f;

    public int scorePerFish = 1;

    public SphereCollider fishCatcher;

    public float DieSpeed = 1f;
    public float EatHealth = 25f;
    private float health;
    private bool isAlive = true;

    private Move moveScript;
    private Vector3 _initPosition, _gameStartPosition;

    /// <summary>
    /// The fast-shark object always starts hidden; only GiveAdsReward shows it again.
    /// </summary>
    void ProcessAds()
    {
        if (AdsProxy.CheckAdsReward(AdsProxy.Reward.SceneEnter))
        {
            Analytics.CustomEvent("Ads:Finished");
        }

        FastShark.SetActive(false);
    }

    void Awake()
    {
        moveScript = gameObject.GetComponent<Move>();
    }
    // Use this for initialization
    void Start()
    {
        ingameTime = Time.time;

        SelectInterestingLocation();

        ProcessAds();
        Debug.Log("[XPlayer] Mode: " + GameManager.Mode);
        Init();
        // Recorded after the rig has moved to its start location, so the session distance in Die
        // is measured from there.
        _initPosition = transform.position;
    }

    private void SelectInterestingLocation()
    {
        var locationObject = GameObject.Find("INTERESTING_LOCATIONS");
        if (locationObject == null) return;

        int count = locationObject.transform.childCount;
        Debug.Log(string.Format("There are {0} interesting locations", count));
        // Random.Range with ints excludes the upper bound, so any child from 0 to count-1 can be
        // chosen; the parent rig is moved, not this object.
        var location = locationObject.transform.GetChild(Random.Range(0, count));
        var player = transform.parent;
        player.position = location.position;
        player.rotation = location.rotation;
    }

    void Init()
    {
        Analytics.CustomEvent("Game:Init");
        if (GameManager.Mode == GameMode.Predator)
        {
            ScoreInt = 0;
            Score.Reset();
            if (vrHud != null) vrHud.gameObject.SetActive(true);
        }
        else
        {
            // Free mode widens the catcher, doubling its radius on every Init.
            if(fishCatcher != null)
                fishCatcher.radius *= 2;
            if (vrHud != null) vrHud.gameObject.SetActive(false);

        }

        // Positions the canvas in front of the head and then hides it straight away, so it is
        // placed but not shown.
        PlaceCanvas();
        HideCanvas();
        GameOverPanel.gameObject.SetActive(false);

        InstructionText.text = Locale.GetText("Instruction");
        StartButtonText.text = Locale.GetText("tStart");
        if (UnlockText != null)
            UnlockText.text = Locale.GetText("Unlock");
        DeadText.text = Locale.GetText("tDeadText");
        HighScoresText.text = Locale.GetText("tRecords");
        LocalScoresText.text = Locale.GetText("tPersonalRecords");
        GlobalScoresText.text = Locale.GetText("tGlobalRecords");

        CinemaClap.SetActive(false);

        Invoke("StartGame", 1);
    }

    public void StartGame()
    {
        Analytics.CustomEvent("Game:Start");
        // Input stays disabled for the whole game and is restored only in Die.
        Platform.DisableInput();
        moveScript.BeginMoving();

        _gameStartPosition = transform.position;

        if (GameManager.Mode == GameMode.Predator)
        {
            Score.Reset();
            HealthSlider.maxValue = MaxHealth;
            if (vrHud != null) vrHud.gameObject.SetActive(true);
        }
        else
        {
            if (vrHud != null) vrHud.gameObject.SetActive(false);
        }
        // Health and alive state are reset on every start, so each game begins at full health.
        health = MaxHealth;
        isAlive = true;

        GameOverPanel.gameObject.SetActive(false);
        LeftScore.text = Score.IntValue.ToString();

        var ctrl = FindObjectOfType<SpawnController>();
        if (ctrl != null) ctrl.ReviveDead();
    }

    void HideCanvas()
    {
        moveScript.Canvas.SetActive(false);
    }

    void PlaceCanvas()
    {
        // The canvas sits 0.533 units along the head's forward direction and faces the same way.
        Vector3 pos = transform.position + head.forward * 0.533f;
        moveScript.Canvas.transform.position = pos;
        moveScript.Canvas.transform.rotation = head.rotation;
        moveScript.Canvas.SetActive(true);
    }

    void Update()
    {
        // Fires once 40 seconds have passed since the scene started or the last popup was closed;
        // ingameTime is reset only by the popup callback.
        if (Platform.IsDaydream && moveScript.Moving && Time.time - ingameTime >= POPUP_DELAY)
        {
            moveScript.StopMoving();
            DaydreamIngamePopup.Show(() =>
            {
                ingameTime = Time.time;
                moveScript.BeginMoving();
            });
        }

        if (isAlive && GameManager.Mode == GameMode.Predator)
            Decay();

        // Sent every frame, stamped with seconds since ingameTime, so this clock restarts after
        // each popup.
        HeatmapEvent.Send("PlayerPosition", transform.position, Time.time - ingameTime);
    }


    public void OnKill()
    {
        if (GameManager.Mode != GameMode.Predator)
        {
            Analytics.CustomEvent("Game:EatFree");
            return;
        }

        Analytics.CustomEvent("Game:Eat");

        // The Eat event is logged even after death, but score and health change only while alive.
        if (!isAlive) return;

        ScoreInt += scorePerFish;
        Score.Correct();
        LeftScore.text = Score.IntValue.ToString();

        health += EatHealth;
        HealthSlider.value = health;
    }

    void Decay()
    {
        // Health drains only while moving, so it holds still during the Daydream popup and after
        // Die.
        if (isAlive && moveScript.Moving)
        {
            health -= DieSpeed * Time.deltaTime;
            HealthSlider.value = health;

            if (health <= 0)
                Die();
        }
    }

    void Die()
    {
        FastShark.SetActive(false);

        isAlive = false;
        gameObject.GetComponent<Move>().StopMoving();
        PlaceCanvas();
        GameOverPanel.gameObject.SetActive(true);
        Platform.RestoreInput(Platform.InputRegime.Default);


        Vector3 pos = transform.position;

        float sessionDistance = Vector3.Distance(pos, _initPosition);
        float gameDistance = Vector3.Distance(pos, _gameStartPosition);

        Analytics.CustomEvent("Distance", new Dictionary<string, object>
        {
            { "Game", gameDistance  },
            { "Session", sessionDistance}
        });
        Analytics.CustomEvent(
            "Game:Die"
        );

        // The Score event is sent before PushBest stores this game's result.
        Analytics.CustomEvent("Score", new Dictionary<string, object>
        {
            { "Score", Score.Value },
            { "High", Score.GetBest() }
        });

        Score.PushBest();
        PrintHighScores();
        // Any ads bonus granted through GiveAdsReward ends with the game.
        moveScript.RemoveAdsBonus();
    }

    void PrintHighScores()
    {
        Score.ReadBestScores();
        for (int i = 0; i < ScoreLines.Length; i++)
        {
            ScoreLines[i].text = string.Format("{0}. {1}", i + 1, Score.BestScores[i]);
            // Every entry equal to the current score is highlighted, ties included, and the others
            // get a second color. ScoreLines must not be longer than BestScores.
            if (Score.BestScores[i] != Score.IntValue)
            {
                ScoreLines[i].color = new Color(0.19607843f, 0.19607843f, 0.19607843f);
            }
            else
            {
                ScoreLines[i].color = new Color(0.8901961f, 0.08627451f, 0.73333335f);
            }
        }
    }

    public void GiveAdsReward()
    {
        moveScript.GiveAdsBonus();
        FastShark.SetActive(true);
    }
}
