using UnityEngine;

/// <summary>
/// Calls the game's Android activity, which answers through HjAndroidPlatformSDKReceiveFirst.
/// </summary>
public class HjAndroidPlatformSDK
{
    private GlobalCallback _netTypeCallback;

    private AndroidJavaObject activity
    {
        get { return new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"); }
    }

    public void login()
    {
        activity.Call("login");
    }

    public void versionUpdate()
    {
        activity.Call("versionUpdate");
    }

    public void getSDCardPath()
    {
        activity.Call("getSDCardPath");
    }

    /// <summary>
    /// callback runs when the answer comes, through getNetTypeBack.
    /// </summary>
    public void getNetType(GlobalCallback callback)
    {
        _netTypeCallback = callback;
        activity.Call("getNetType");
    }

    public void getNetTypeBack()
    {
        if (_netTypeCallback != null)
        {
            _netTypeCallback();
        }
    }

    public void exitApp()
    {
        activity.Call("exitApp");
    }
}
