/*
 * Takes the Android activity's answers by method name and passes each to the HjGameLoading on this
 * object; the network type is stored instead, and the callback waiting in the shared
 * HjAndroidPlatformSDK then runs.
 */
using UnityEngine;
using com.loader;

/// <summary>
/// Takes the Android activity's answers (UnitySendMessage to this object) and hands each on.
/// </summary>
public class HjAndroidPlatformSDKReceiveFirst : MonoBehaviour
{
    void versionUpdateBack(string code)
    {
        GetComponent<HjGameLoading>().versionUpdateSDKBack(code);
    }

    void loginBack(string result)
    {
        // Any other answer, null included, counts as a failed login.
        if (result == "success")
        {
            GetComponent<HjGameLoading>().sdkLoginFinish();
        }
        else
        {
            GetComponent<HjGameLoading>().sdkLoginFail();
        }
    }

    void getSDCardPathBack(string path)
    {
        HjFilePath.SDCardPath = path;
        GetComponent<HjGameLoading>().getSDCardPathSDKBack();
    }

    void getNetTypeBack(string netType)
    {
        // Stored first so the waiting callback can read curNetType.
        HjGlobalSingletonFirst.curNetType = netType;
        HjGlobalSingletonFirst.androidPlatformSDK.getNetTypeBack();
    }
}
