using UnityEngine;
using System.Reflection;

/// <summary>
/// What the loader stage shares with the main game.
/// </summary>
public class HjGlobalSingletonFirst
{
    public static bool isUnityEditor
    {
        get { return Application.isEditor; }
    }

    /// <summary>
    /// 安卓渠道SDK
    /// </summary>
    public static HjAndroidPlatformSDK androidPlatformSDK = new HjAndroidPlatformSDK();

    /// <summary>
    /// 当前网络类型，如 "WIFI"
    /// </summary>
    public static string curNetType;

    /// <summary>
    /// 主游戏代码
    /// </summary>
    public static Assembly assembly;
}
