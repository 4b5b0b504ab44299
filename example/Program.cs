using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using com.unity3d.player;
using UnityEngine;

/// <summary>
/// Starts the loader as a device does: the paths, the activity, the loader scene, then frames at the
/// game's frame rate until the main game has started, the game quits or a minute has passed.
/// Prints what a player would see as it changes.
/// </summary>
public static class Program
{
    static readonly Dictionary<string, string> _shown = new Dictionary<string, string>();

    public static int Main()
    {
        Application.dataPath = AppContext.BaseDirectory.TrimEnd('/');
        Application.streamingAssetsPath = Path.Combine(Application.dataPath, "StreamingAssets");
        Application.persistentDataPath = Path.Combine(Application.dataPath, "PersistentData");
        UnityPlayer.currentActivity = new GameActivity();

        GameObject loader = LoaderScene.build();
        loader.AddComponent<HjGameLoading>();
        for (int frame = 0; frame < 60 * 30; frame++)
        {
            PlayerLoopStandIn.Step();
            showScreen();
            if (loader.GetComponent("HjMainGame") != null)
            {
                Console.WriteLine("== the main game started after " + frame + " frames");
                return 0;
            }
            if (PlayerLoopStandIn.hasQuit)
            {
                Console.WriteLine("== the game quit");
                return 1;
            }
            Thread.Sleep((int)(Time.deltaTime * 1000));
        }
        Console.WriteLine("== stopped: the frame limit came first");
        return 2;
    }

    static void showScreen()
    {
        show("progress", LoaderScene.shown("UI/loading_1/progressValue_txt"));
        show("tip", LoaderScene.shown("UI/loading_1/progress_txt"));
        show("dialog", LoaderScene.shown("UI/loadingTips/tip") + " " + LoaderScene.shown("UI/loadingTips/win_1/btn_1/tip")
            + LoaderScene.shown("UI/loadingTips/win_2/btn_1/tip") + " " + LoaderScene.shown("UI/loadingTips/win_2/btn_2/tip"));
        show("button", LoaderScene.shown("UI/loading_1/btnRelogin/tip"));
    }

    /// <summary>Prints a label's text, or hidden labels' texts, when it changes.</summary>
    static void show(string what, string value)
    {
        value = value ?? "";
        string last;
        if (value.Trim().Length > 0 && (!_shown.TryGetValue(what, out last) || last != value))
        {
            Console.WriteLine("[" + what + "] " + value.Trim());
        }
        _shown[what] = value;
    }
}
