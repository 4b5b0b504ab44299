using System.Runtime.InteropServices;

/// <summary>
/// The iOS channel SDK, reached through the iOS plugin's native call.
/// </summary>
public class HjIOSPlatformSDK
{
    private static HjIOSPlatformSDK _instance;

    [DllImport("__Internal")]
    private static extern void sdkLogin();

    public static HjIOSPlatformSDK getInstance()
    {
        if (_instance == null)
        {
            _instance = new HjIOSPlatformSDK();
        }
        return _instance;
    }

    public void login()
    {
        sdkLogin();
    }
}
