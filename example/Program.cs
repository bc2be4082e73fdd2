// The start: plays the host's part, building the game's scenes in code and running frames from typed commands.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    const string Usage = "usage: wait S | look YAW PITCH | key NAME [S] | button app|click [S] | press NAME | show | quit";

    public static void Main(string[] args)
    {
        UnityHost.Reset();
        UnityHost.PersistentDataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PersistentData");
        UnityHost.DataPath = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../src"));
        int seed = Array.IndexOf(args, "--seed");
        if (seed >= 0) UnityEngine.Random.InitState(int.Parse(args[seed + 1]));
        var scene = args.Where((a, i) => !a.StartsWith("--") && (seed < 0 || i != seed + 1)).FirstOrDefault() ?? "GameScene";
        GvrSettings.ViewerPlatform = args.Contains("--daydream") ? GvrSettings.ViewerPlatformType.Daydream : GvrSettings.ViewerPlatformType.Cardboard;
        UnityHost.IsDebugBuild = args.Contains("--debug");
        UnityHost.IsEditor = args.Contains("--editor");
        GameManager.Mode = scene == "Caverns" || scene == "Cemetery" ? GameMode.Free : GameMode.Predator;
        Scenes.Register();
        UnityHost.LoadScene(scene);
        string line;
        while (!UnityHost.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
            if (!Run(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))) Console.WriteLine(Usage);
        Application.Quit();
        UnityHost.Frame();
    }

    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static bool Run(string[] w)
    {
        KeyCode key;
        try
        {
            switch (w.Length > 0 ? w[0] : "")
            {
                case "wait": Wait(Number(w[1])); return true;
                case "look": GvrHead.HeadRotation = Quaternion.Euler(-Number(w[2]), Number(w[1]), 0f); return true;
                case "key":
                    if (!Enum.TryParse(w[1], out key)) return false;
                    if (w.Length > 2) return Held(Number(w[2]), held => UnityHost.Hold(key, held));
                    UnityHost.Press(key);
                    break;
                case "button":
                    if (w[1] == "click" && w.Length > 2) return Held(Number(w[2]), held => GvrController.ClickButton = held);
                    if (w[1] == "app") GvrController.PressAppButton();
                    else if (w[1] == "click") GvrController.ClickButton = true;
                    else return false;
                    break;
                case "press": UnityHost.Press(string.Join(" ", w.Skip(1))); break;
                case "show": Show(); return true;
                default: return false;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException) { return false; }
        UnityHost.Frame();
        GvrController.ClickButton = false;
        return true;
    }

    static bool Held(float seconds, Action<bool> hold)
    {
        hold(true);
        Wait(seconds);
        hold(false);
        return true;
    }

    static void Wait(float seconds)
    {
        var clock = Stopwatch.StartNew();
        for (int i = 1; i <= Mathf.RoundToInt(seconds / UnityHost.FrameTime) && !UnityHost.QuitRequested; i++)
        {
            UnityHost.Frame();
            Thread.Sleep(Math.Max(0, (int)(i * UnityHost.FrameTime * 1000f - clock.ElapsedMilliseconds)));
        }
    }

    static void Show()
    {
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.text != ""))
            Console.WriteLine("  " + text.name + ": " + text.text);
        foreach (var slider in UnityEngine.Object.FindObjectsOfType<Slider>())
            Console.WriteLine("  " + slider.name + ": " + slider.value.ToString("0.#", CultureInfo.InvariantCulture) + " / " + slider.maxValue);
        var cam = Camera.main;
        if (cam != null) Console.WriteLine("  head: " + cam.transform.position);
    }
}
