/*
 * Drives HjGameLoading through whole loader runs. Each test copies the Server folder into a fresh
 * temp root, points persistent data and serverPathRoot there, builds the loader scene, then steps
 * PlayerLoopStandIn until a condition holds. It checks the saved files, the shown texts and the
 * GameActivity counters. Tests edit or delete the copied server files before start to steer the
 * flow. restart resets the loop but keeps _activity and the persistent folder, so a second start
 * sees what the first one saved.
 */
using System;
using System.IO;
using com.loader;
using com.unity3d.player;
using UnityEngine;
using Xunit;

/// <summary>
/// HjGameLoading on the loader scene, with the shipped data and a copy of the server stand-in as a
/// file:// folder.
/// </summary>
public class LoaderFlowTests : SceneTest, IDisposable
{
    /// <summary>
    /// Each test instance gets its own root, and Dispose deletes that root recursively, so no run
    /// sees another's files.
    /// </summary>
    readonly string _root = Path.Combine(Path.GetTempPath(), "loader-" + Guid.NewGuid().ToString("N"));
    readonly string _server;
    GameActivity _activity;
    GameObject _loader;

    public LoaderFlowTests()
    {
        _server = Path.Combine(_root, "server");
        // Copies every file under its relative path, so a test can edit or delete server files
        // without touching the Server folder shipped with the tests.
        foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Server"), "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(_server, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "Server"), file));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(file, to);
        }
        Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        Application.persistentDataPath = Path.Combine(_root, "persistent");
        // The trailing slash lets relative server paths be appended directly.
        HjFilePath.serverPathRoot = "file:///" + _server + "/";
    }

    public void Dispose()
    {
        Directory.Delete(_root, true);
    }

    HjGameLoading start()
    {
        // Keeps a GameActivity that a test set up before start, and restart reuses it, so counters
        // such as logins carry over across starts.
        _activity = _activity ?? new GameActivity();
        UnityPlayer.currentActivity = _activity;
        _loader = LoaderScene.build();
        return _loader.AddComponent<HjGameLoading>();
    }

    /// <summary>A new start of the app: an empty scene, the same device.</summary>
    HjGameLoading restart()
    {
        PlayerLoopStandIn.Reset();
        return start();
    }

    /// <summary>
    /// HjMainGame is looked up by name on the loader object, so this is true once the loader has
    /// added it.
    /// </summary>
    bool mainGameStarted() { return _loader.GetComponent("HjMainGame") != null; }

    static bool runUntil(Func<bool> condition)
    {
        // Stops early once the condition holds, or after 600 frames. Returning the condition's
        // final value makes the assertion fail when it never held.
        PlayerLoopStandIn.Run(condition, 600);
        return condition();
    }

    static void click(string path)
    {
        // Sending OnClick stands in for a button press on the object at that scene path.
        GameObject.Find(path).SendMessage("OnClick");
    }

    string persistent(string file) { return Path.Combine(Application.persistentDataPath, file); }

    void setServerFile(string file, string text) { File.WriteAllText(Path.Combine(_server, file), text); }

    [Fact]
    public void firstStartUpdatesThenSecondStartDownloadsNothing()
    {
        start();
        Assert.True(runUntil(mainGameStarted));
        Assert.Equal("1.0.0;1.0.0.2;2;2;1;2", File.ReadAllText(persistent("Config/GameVersion.unity3d")));
        Assert.Contains("update 2", File.ReadAllText(persistent("Atlas/CommonAtlas.unity3d")));
        Assert.True(File.Exists(persistent("Atlas/BattleAtlas.unity3d")));
        Assert.True(File.Exists(persistent("Config/Notice.unity3d")));
        Assert.True(File.Exists(persistent("Config/ServerList.unity3d")));
        Assert.Equal(4, HjFilePath.GAME_LOADING_TIPS.Length);
        string xml = File.ReadAllText(persistent("Config/AssetsList.xml"));
        Assert.Contains("path=\"Atlas/BattleAtlas.unity3d\" first=\"1\"", xml);
        Assert.Contains("md5=\"4d6d39a28c96c90a2d640e8ebc5acfe9\"", xml);
        Assert.Equal("1.0.0.2", HjAssetManager.assetsVersion);
        Assert.Equal(1, _activity.logins);

        // With the server's "2" folder gone, the second start can reach the main game only if it
        // needs nothing from it.
        Directory.Delete(Path.Combine(_server, "2"), true);
        restart();
        Assert.True(runUntil(mainGameStarted));
    }

    [Fact]
    public void editorShowsLoadingScreenThenAddsMainGameByName()
    {
        Assert.NotNull(typeof(HjMainGame));
        // In the editor, the loading screen appears and HjMainGame is added during start itself,
        // with no frames run and no tips panel.
        Application.isEditor = true;
        start();
        Assert.NotNull(GameObject.Find("UI/loading_1/progress_bar"));
        Assert.Null(GameObject.Find("UI/loadingTips"));
        Assert.True(mainGameStarted());
    }

    [Fact]
    public void otherApkVersionOnServerShowsTipWhoseButtonQuits()
    {
        // Only the first field differs from the shipped value (1.0.1 instead of 1.0.0), and that
        // alone brings up the quit tip.
        setServerFile("Config/GameVersion.unity3d", "1.0.1;1.0.0.2;2;2;1;2");
        start();
        Assert.True(runUntil(() => !string.IsNullOrEmpty(LoaderScene.shown("UI/loadingTips/tip"))));
        Assert.Equal("新版本正在上架，请稍后再试", LoaderScene.shown("UI/loadingTips/tip"));
        Assert.Equal("退出游戏", LoaderScene.shown("UI/loadingTips/win_1/btn_1/tip"));
        click("UI/loadingTips/win_1/btn_1");
        Assert.True(_activity.closed);
        Assert.True(PlayerLoopStandIn.hasQuit);
        Assert.False(mainGameStarted());
    }

    [Fact]
    public void failedDownloadShowsNetworkTipWhoseButtonQuits()
    {
        // Without the version file the first download fails, and that failure shows the network
        // tip.
        File.Delete(Path.Combine(_server, "Config/GameVersion.unity3d"));
        start();
        Assert.True(runUntil(() => LoaderScene.shown("UI/loadingTips/tip") == "网络连接错误，请检查网络"));
        click("UI/loadingTips/win_1/btn_1");
        Assert.True(_activity.closed && PlayerLoopStandIn.hasQuit);
    }

    [Fact]
    public void bigUpdateOffWifiAsksFirst()
    {
        string list = Path.Combine(_server, "2/Config/AssetsList.unity3d");
        // Raises the size of the first="1" entry to 3145728 bytes. On 4G rather than wifi this
        // asks first, and 3145728 / 1048576 gives the "3.00M" in the tip.
        File.WriteAllText(list, File.ReadAllText(list).Replace("size=\"20\" first=\"1\"", "size=\"3145728\" first=\"1\""));
        _activity = new GameActivity { netType = "4G" };
        start();
        Assert.True(runUntil(() => !string.IsNullOrEmpty(LoaderScene.shown("UI/loadingTips/tip"))));
        Assert.Equal("需要更新 3.00M 的更新包，是否更新？", LoaderScene.shown("UI/loadingTips/tip"));
        Assert.Equal("退出游戏", LoaderScene.shown("UI/loadingTips/win_2/btn_2/tip"));
        click("UI/loadingTips/win_2/btn_2");
        Assert.True(_activity.closed && PlayerLoopStandIn.hasQuit);

        // The second start reuses the same 4G activity, so the same question appears, and this
        // time the update button is taken. Clicking it hides the tip.
        restart();
        Assert.True(runUntil(() => LoaderScene.shown("UI/loadingTips/win_2/btn_1/tip") == "立即更新"));
        click("UI/loadingTips/win_2/btn_1");
        Assert.Null(LoaderScene.shown("UI/loadingTips/tip"));
        Assert.True(runUntil(mainGameStarted));
    }

    [Fact]
    public void failedLoginShowsReloginButtonThatLogsInAgain()
    {
        _activity = new GameActivity { loginSucceeds = false };
        start();
        Assert.True(runUntil(() => LoaderScene.shown("UI/loading_1/btnRelogin/tip") == "重新登录"));
        _activity.loginSucceeds = true;
        click("UI/loading_1/btnRelogin");
        Assert.Null(GameObject.Find("UI/loading_1/btnRelogin"));
        Assert.True(runUntil(mainGameStarted));
        // Two logins: the failed first one and the one from the relogin button.
        Assert.Equal(2, _activity.logins);
    }

    [Fact]
    public void versionCheckCodesQuitShowATipOrWait()
    {
        // Each case pairs a version-update code with the tip it should show, where null means no
        // tip at all.
        string[][] cases =
        {
            new[] { "CancelForceUpdate", null },
            new[] { "CheckVersionFail", "更新失败，请稍后再试" },
            new[] { "NetWorkError", "网络连接错误，请检查网络" },
            new[] { "NormalUpdateLoading", null },
        };
        foreach (string[] c in cases)
        {
            _activity = new GameActivity { versionUpdateCode = c[0] };
            restart();
            // Runs a fixed 60 frames with no stop condition. Each case restarts, so hasQuit is
            // checked afresh. Only CancelForceUpdate quits by itself, and none of the codes leads
            // to a login.
            PlayerLoopStandIn.Run(null, 60);
            Assert.Equal(c[0] == "CancelForceUpdate", PlayerLoopStandIn.hasQuit);
            Assert.Equal(c[1], LoaderScene.shown("UI/loadingTips/tip"));
            Assert.Equal(0, _activity.logins);
            if (c[1] != null)
            {
                click("UI/loadingTips/win_1/btn_1");
                Assert.True(_activity.closed && PlayerLoopStandIn.hasQuit);
            }
        }
    }

    [Fact]
    public void savedVersionOfAnotherApkClearsSavedFiles()
    {
        Directory.CreateDirectory(persistent("Config"));
        // A saved version whose first field differs clears the persistent folder, as the deleted
        // stale file shows, before the fresh version is saved.
        File.WriteAllText(persistent("Config/GameVersion.unity3d"), "0.9.0;1.0.0.7;1;1;1;1");
        File.WriteAllText(persistent("stale.unity3d"), "old");
        start();
        Assert.True(runUntil(mainGameStarted));
        Assert.False(File.Exists(persistent("stale.unity3d")));
        Assert.Equal("1.0.0;1.0.0.2;2;2;1;2", File.ReadAllText(persistent("Config/GameVersion.unity3d")));
    }

    [Fact]
    public void checkVersionAfterAStartCallsBackEqualOrNot()
    {
        HjGameLoading loading = start();
        Assert.True(runUntil(mainGameStarted));
        string answer = null;
        loading.checkVersion(() => answer = "equal", () => answer = "not equal");
        Assert.True(runUntil(() => answer != null));
        Assert.Equal("equal", answer);

        setServerFile("Config/GameVersion.unity3d", "1.0.0;1.0.0.3;2;2;1;2");
        answer = null;
        loading.checkVersion(() => answer = "equal", () => answer = "not equal");
        Assert.True(runUntil(() => answer != null));
        Assert.Equal("not equal", answer);
    }

    [Fact]
    public void progressBarChasesItsValueAndTipsTurn()
    {
        _activity = new GameActivity { versionUpdateCode = "NormalUpdateLoading" };
        start();
        // Under NormalUpdateLoading, the first shown text appears while the bar is still between
        // 0.01 and 0.79, and the firstLoginGame pref is already set.
        Assert.True(runUntil(() => LoaderScene.shown("UI/loading_1/progress_txt") != ""));
        UIProgressBar bar = GameObject.Find("UI/loading_1/progress_bar").GetComponent<UIProgressBar>();
        Assert.InRange(bar.value, 0.01f, 0.79f);
        Assert.Equal("不用担心，加载不消耗流量，精彩内容马上开始！", LoaderScene.shown("UI/loading_1/progress_txt"));
        Assert.True(PlayerPrefs.HasKey("firstLoginGame"));

        // Thirty more frames bring the bar to exactly 0.8, shown as 80%. The robot's x follows
        // value * 563 - 285, so 0.8 * 563 - 285 = 165.4.
        PlayerLoopStandIn.Run(null, 30);
        Assert.Equal(0.8f, bar.value);
        Assert.Equal("80%", LoaderScene.shown("UI/loading_1/progressValue_txt"));
        Assert.Equal(0.8f * 563 - 285, GameObject.Find("UI/loading_1/JiQiRenQ_CH_All").transform.localPosition.x);

        // After 120 more frames the text has turned to one of the four GAME_LOADING_TIPS.
        PlayerLoopStandIn.Run(null, 120);
        Assert.Contains(LoaderScene.shown("UI/loading_1/progress_txt"), HjFilePath.GAME_LOADING_TIPS);
    }
}
