// Stand-in for the game's Android activity with its channel SDK (a sign-in service, not rebuilt).
// It answers each call with UnitySendMessage to the "GameLoading" object, delivered on the next
// frame; its answers are settings, which a test may change.
using com.unity3d.player;
using UnityEngine;

public class GameActivity
{
    /// <summary>The version check's code: NotNewVersion, CancelForceUpdate, CheckVersionFail, ...</summary>
    public string versionUpdateCode = "NotNewVersion";
    public bool loginSucceeds = true;
    public string sdCardPath = "/sdcard";
    public string netType = "WIFI";

    /// <summary>How many times login was asked for.</summary>
    public int logins;

    /// <summary>Set once exitApp has closed the app.</summary>
    public bool closed;

    public void versionUpdate()
    {
        UnityPlayer.UnitySendMessage("GameLoading", "versionUpdateBack", versionUpdateCode);
    }

    public void login()
    {
        logins++;
        UnityPlayer.UnitySendMessage("GameLoading", "loginBack", loginSucceeds ? "success" : "fail");
    }

    public void getSDCardPath()
    {
        UnityPlayer.UnitySendMessage("GameLoading", "getSDCardPathBack", sdCardPath);
    }

    public void getNetType()
    {
        UnityPlayer.UnitySendMessage("GameLoading", "getNetTypeBack", netType);
    }

    public void exitApp()
    {
        closed = true;
        Debug.Log("activity: exitApp");
    }
}
