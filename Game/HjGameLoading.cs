/*
 * Drives the loading screen from start-up to handing control to game code loaded at run time. On a
 * device the path runs: shader bundle, loading UI, font, SDK version check, SDK login, then a
 * chain of loader callbacks. That chain reads the packaged, cached and server version files,
 * fetches loading tips, the server list and the notice, and diffs the server asset list against
 * the local one by md5. It then downloads the changed bundles, saves the patched list and server
 * version file, and loads the code assembly. Each step is started only from the previous step's
 * callback, so the calls stay in that order. FixedUpdate and Update animate the progress bar and
 * the rotating tip text while this runs.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Reflection;
using com.loader;

public class HjGameLoading : MonoBehaviour {


    /// <summary>
    /// Fields filled from the server version file, which is semicolon separated: apk version, asset
    /// version, server list version, notice version, a loading state and loading tips version.
    /// </summary>
    string _serverApkVersion = null;
    string _serverAssetVersion = null;
    string _serverListVersion = null;
    string _serverNoticeVersion = null;
    string _serverLoadingTipsVersion = null;

    /// <summary>
    /// The same fields read from the packaged version file, then overridden by the cached copy
    /// under persistentDataPath when one exists.
    /// </summary>
    string _localApkVersion = null;
    string _localAssetVersion = null;
    string _localServerListVersion = null;
    string _localNoticeVersion = null;
    string _localLoadingTipsVersion = null;

    /// <summary>
    /// Raw bytes of the server version file, kept so checkUpdate can write them to
    /// persistentDataPath only after every changed bundle has been downloaded.
    /// </summary>
    byte[] _serverGameVersionByte = null;

    /// <summary>
    /// The old document holds the packaged asset list, the current one the locally cached list that
    /// gets patched as downloads finish, and the new one the server's list.
    /// </summary>
    XmlDocument _oldXmlDoc = new XmlDocument();
    XmlDocument _curXmlDoc = new XmlDocument();
    XmlDocument _newXmlDoc = new XmlDocument();
    /// <summary>
    /// Root element of _curXmlDoc; new or changed &lt;ver&gt; entries are written under it.
    /// </summary>
    XmlElement _rootVer = null;

    /// <summary>
    /// Per-path asset entries built by xmlToDictionary from the three documents above.
    /// </summary>
    Dictionary<string,HjVersionXmlNode> _oldDic = null;
    Dictionary<string, HjVersionXmlNode> _curDic = null;
    Dictionary<string, HjVersionXmlNode> _newDic = null;
    /// <summary>
    /// Bundles still to download, keyed by path; an entry is removed as its download completes, and
    /// an empty dictionary means the update is done.
    /// </summary>
    Dictionary<string, HjVersionXmlNode> _updateDic = new Dictionary<string, HjVersionXmlNode>();

    /// <summary>
    /// Total bytes to download and bytes of completed downloads, used by Update to compute the
    /// download progress.
    /// </summary>
    int _updateTotal = 0;
    int _updateNum = 0;

    /// <summary>
    /// Set in onFontFinish; until then FixedUpdate does nothing, because the labels and the bar are
    /// not ready.
    /// </summary>
    bool _isInitFinish = false;

    /// <summary>
    /// Target value and remaining frames of the progress animation that FixedUpdate plays.
    /// </summary>
    float _progressRunValue = 0.0f;
    int _progressRunFrame = 0;

    /// <summary>
    /// True while bundle downloads run; Update drives the bar from byte counts only in this state.
    /// </summary>
    bool _isUpdate = false;
    int _updateCount = 0;

    /// <summary>
    /// Dirty flag and earliest time for the next save, so the patched asset list is written at most
    /// about every 10 seconds during downloads.
    /// </summary>
    bool _needSave = false;
    float _nextSaveTime = 0.0f;

    /// <summary>
    /// Makes the login-finish handlers act once, even if the SDK reports success more than once.
    /// </summary>
    bool _isFirstLoginSDK = true;

    /// <summary>
    /// Makes the "NotNewVersion" answer start the SDK login only once.
    /// </summary>
    bool _isLoadOldGameVersion = false;

    GameObject _ui = null;
    GameObject _loading = null;
    UIProgressBar _pro = null;
    GameObject _jiqiren = null;
    UILabel _txt = null;
    UILabel _txtValue = null;
    GameObject _btnRelogin = null;
    UIFont _font = null;

    GameObject _tips = null;
    GameObject _tipsWin_1 = null;
    GameObject _tipsWin_2 = null;
    UILabel _tips_txt = null;
    UILabel _tips_btn_1 = null;
    UILabel _tips_btn_2 = null;
    UILabel _tips_btn_3 = null;

    /// <summary>
    /// Callbacks of the two tip buttons, replaced on each showLoadingTips call.
    /// </summary>
    BtnCallback _okFun = null;
    BtnCallback _cancleFun = null;

    /// <summary>
    /// Frame counter and period that decide when FixedUpdate switches to the next loading tip.
    /// </summary>
    float _frameNum = 0.0f;
    float _frameCount = 0.0f;

    /// <summary>
    /// Callbacks given to checkVersion, called once the server asset version has been compared.
    /// </summary>
    GlobalCallback _equalCallback = null;
    GlobalCallback _noEqualCallback = null;

    /// <summary>
    /// One-based byte positions that removeConfoundBytes drops from the code bundle; they must be
    /// in ascending order, because the scan only moves forward through this list.
    /// </summary>
    static int[] confoundBytesPos = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 }; 
    // Use this for initialization
    void Awake()
    {
		// Runs the loading screen at 30 frames per second and turns logging off before anything
		// else writes to the log.
		Application.targetFrameRate = 30;
        HjDebugUtil.EnableLog = false;
        HjDebugUtil.Log("进入GameLoading   ");
        HjAssetManager.createInstance();

        // Caches the loading and tips nodes from the scene's UI root; initLoginScene and
        // aviSetActive rely on these references.
        _ui = GameObject.Find("UI");

        _tips = _ui.transform.Find("loadingTips").gameObject;
        _loading = _ui.transform.Find("loading_1").gameObject;
        _jiqiren = _loading.transform.Find("JiQiRenQ_CH_All").gameObject;

        Handheld.PlayFullScreenMovie("test.mp4", Color.black, FullScreenMovieControlMode.Hidden);
        // aviEnd is called right after the movie call, so the rest of start-up always follows the
        // movie request.
        aviEnd();

    }
    /// <summary>
    /// In the editor, skips the SDK receiver and the shader bundle and builds the UI at once; on a
    /// device, initLoginScene waits for the shader bundle to load.
    /// </summary>
    void aviEnd()
    {
        if (HjGlobalSingletonFirst.isUnityEditor)
        {
            initLoginScene();
        }
        else
        {
            gameObject.AddComponent<HjAndroidPlatformSDKReceiveFirst>();
            // Adds the receiver before any SDK call, since later steps (version check, login, SD
            // card path, network type) come back through public methods of this class.
            loadShader();
        }
    }
    void loadShader()
    {
        HjDebugUtil.Log("加载shader " + Time.realtimeSinceStartup);
        HjAssetManager.Instance.loadAssetBundle("Shader/", "shader.unity3d", onloadShaderABFinish, false, false);
    }
    void onloadShaderABFinish(HjBaseLoader loader)
    {
        HjDebugUtil.Log("加载shader完成 " + Time.realtimeSinceStartup);
        // Hands the loaded bundle to the shader manager so later shader lookups can use it, then
        // continues to the loading UI.
        AssetBundle ab = (loader as HjWwwLoader).assetBundle;
        HjShaderManager.setAssetBundle(ab);
        HjDebugUtil.Log("储存shader完成 " + Time.realtimeSinceStartup);
        initLoginScene();
    }
    /// <summary>
    /// Shows or hides the loading widgets together; each is null-checked except FingerTouch, which
    /// must exist under the UI root.
    /// </summary>
    void aviSetActive(bool active)
    {
        if (_loading != null)
        {
            _loading.SetActive(active);
        }


        if (_tips != null)
        {
            _tips.SetActive(active);
        }

        if (_jiqiren != null)
        {
            _jiqiren.SetActive(active);
        }

        GameObject wd = _ui.transform.Find("FingerTouch").gameObject;
        wd.SetActive(active);
    }
    /// <summary>
    /// Finds the progress bar, labels, relogin button and both tip windows, wires their click
    /// handlers, and hides the tip panel and relogin button until needed.
    /// </summary>
    void initLoginScene()
    {
        aviSetActive(true);

        _pro = _loading.transform.Find("progress_bar").GetComponent<UIProgressBar>();
        _pro.value = 0.0f;
        _txt = _loading.transform.Find("progress_txt").GetComponent<UILabel>();
        _txtValue = _loading.transform.Find("progressValue_txt").GetComponent<UILabel>();
        _btnRelogin = _loading.transform.Find("btnRelogin").gameObject;
        _btnRelogin.transform.Find("tip").GetComponent<UILabel>().text = "重新登录";
        UIEventListener.Get(_btnRelogin).onClick = onBtnRelogin;
        _btnRelogin.SetActive(false);

        _tipsWin_1 = _tips.transform.Find("win_1").gameObject;
        _tipsWin_2 = _tips.transform.Find("win_2").gameObject;

        _tips_txt = _tips.transform.Find("tip").GetComponent<UILabel>();
        _tips_btn_1 = _tipsWin_1.transform.Find("btn_1/tip").GetComponent<UILabel>();
        _tips_btn_2 = _tipsWin_2.transform.Find("btn_1/tip").GetComponent<UILabel>();
        _tips_btn_3 = _tipsWin_2.transform.Find("btn_2/tip").GetComponent<UILabel>();

        UIEventListener.Get(_tipsWin_1.transform.Find("btn_1").gameObject).onClick = clickOkBtn;
        UIEventListener.Get(_tipsWin_2.transform.Find("btn_1").gameObject).onClick = clickOkBtn;
        UIEventListener.Get(_tipsWin_2.transform.Find("btn_2").gameObject).onClick = clickCancleBtn;

        _tips.SetActive(false);

        HjTouchBase.createInstance();

        // The editor adds HjMainGame by name and skips the font, version and update chain; a
        // device first loads the font bundle, and onFontFinish carries on from there.
        if (HjGlobalSingletonFirst.isUnityEditor)
        {
            gameObject.AddComponent("HjMainGame");
        }
        else
        {
            HjAssetManager.Instance.loadAssetBundle("Fonts/", "SimHei.unity3d", onFontFinish, false, false);
        }
    }

    /// <summary>
    /// Hides the button again so it shows only after the next failure that sdkLoginFail reports.
    /// </summary>
    void onBtnRelogin(GameObject btn)
    {
        _btnRelogin.SetActive(false);
        HjGlobalSingletonFirst.androidPlatformSDK.login();
    }

    /// <summary>
    /// Starts the iOS login and, at the same time, a coroutine that loads all shaders.
    /// </summary>
    void iosSdkLogin()
    {
        HjIOSPlatformSDK.getInstance().login();
        
        StartCoroutine(HjShaderManager.loadAll());
    }
    /// <summary>
    /// The iOS path queues three common UI bundles and goes straight to the first assets and code,
    /// with none of the version or update steps.
    /// </summary>
    public void iosSdkLoginFinish()
    {
        if (_isFirstLoginSDK)
        {
            _isFirstLoginSDK = false;
            HjShaderManager.isPause = true;
        }

        HjAssetManager.Instance.commonList.Add("UIResources/child/" + HjCommonChild.LOADING + ".unity3d");
        HjAssetManager.Instance.commonList.Add("UIResources/child/" + HjCommonChild.SCREEN_MASK + ".unity3d");
        HjAssetManager.Instance.commonList.Add("UIResources/child/" + HjCommonChild.ITEM_TIPS + ".unity3d");

        HjCommonAsset.Instance.loadFirstAsset(startCode);
    }

    /// <summary>
    /// Type 1 shows the one-button window and type 2 the two-button window; a button label changes
    /// only when its text is given, else the earlier text stays.
    /// </summary>
    void showLoadingTips(int type, string str, BtnCallback okFun = null, BtnCallback cancleFun = null,string btn_1 = null, string btn_2 = null)
    {
        _tips_txt.text = str;
        _tips.SetActive(true);
        _tipsWin_1.SetActive(type == 1);
        _tipsWin_2.SetActive(type == 2);

        if (type == 1 && btn_1 != null)
        {
            _tips_btn_1.text = btn_1;
        }
        if (type == 2 && btn_1 != null)
        {
            _tips_btn_2.text = btn_1;
        }
        if (type == 2 && btn_2 != null)
        {
            _tips_btn_3.text = btn_2;
        }

        // Both callbacks are replaced on every call, so a null argument leaves that button just
        // closing the panel.
        this._okFun = okFun;
        this._cancleFun = cancleFun;
    }
    /// <summary>
    /// Hides the panel before running the callback, so a callback that opens a new tip is not
    /// hidden afterwards.
    /// </summary>
    void clickOkBtn(GameObject btn)
    {
        _tips.SetActive(false);
        if (_okFun != null)
        {
            _okFun();
        }
    }
    void clickCancleBtn(GameObject btn)
    {
        _tips.SetActive(false);
        if (_cancleFun != null)
        {
            _cancleFun();
        }
    }

    /// <summary>
    /// Applies the loaded bitmap font to every label under UI, inactive ones included, and
    /// activates each label's object.
    /// </summary>
    void onFontFinish(HjBaseLoader loader)
    {
        HjWwwLoader wwwLoader = loader as HjWwwLoader;
        _font = (wwwLoader.assetBundle.mainAsset as GameObject).GetComponent<UIFont>();
        _tips.SetActive(true);
        foreach (UILabel lb in GameObject.Find("UI").GetComponentsInChildren<UILabel>(true))
        {
            lb.bitmapFont = _font;
            lb.gameObject.SetActive(true);
        }

        _tips.SetActive(false);
        // From here FixedUpdate starts animating the bar and tips; the bar eases to 0.8 over 30
        // frames while the SDK version check runs.
        _isInitFinish = true;
        setProgress(0.8f);
        HjGlobalSingletonFirst.androidPlatformSDK.versionUpdate();
    }

    /// <summary>
    /// Handles the SDK's version-check answer: no new version starts login once, a cancelled update
    /// quits, failures show a quit prompt, the loading states wait, and other strings are ignored.
    /// </summary>
    public void versionUpdateSDKBack(string str)
    {
        switch (str)
        {
            case "NotNewVersion":
                if (!_isLoadOldGameVersion)
                {
                    _isLoadOldGameVersion = true;
                    sdkLogin();
                }
                break;
            case "CancelForceUpdate":
            case "CancelNormalUpdate":
				quitGame();
				break;
            case "CheckVersionFail":
            case "Error":
                showLoadingTips(1, "更新失败，请稍后再试",quitGame,null,"退出游戏");
                break;
            case "ForceUpdateLoading":
            case "NormalUpdateLoading":
                break;
            case "NetWorkError":
                showLoadingTips(1, "网络连接错误，请检查网络",quitGame,null, "退出游戏");
                break;
        }
    }

    /// <summary>
    /// Starts the SDK login and the shader-loading coroutine at the same time; the pause flag is
    /// set later by the login result handlers.
    /// </summary>
    void sdkLogin()
    {
        HjGlobalSingletonFirst.androidPlatformSDK.login();
        StartCoroutine(HjShaderManager.loadAll());
    }

    /// <summary>
    /// Shows the relogin button; its click calls login again, and a later success comes back
    /// through sdkLoginFinish.
    /// </summary>
    public void sdkLoginFail()
    {
        HjShaderManager.isPause = true;
        _btnRelogin.SetActive(true);
    }

    /// <summary>
    /// On the first success only, sets the shader pause flag and starts reading the packaged
    /// version file.
    /// </summary>
    public void sdkLoginFinish()
    {
        if (_isFirstLoginSDK)
        {
            _isFirstLoginSDK = false;
            HjShaderManager.isPause = true;
            loadOldGameVersion();
        }
    }
    void loadOldGameVersion()
    {
        HjDebugUtil.Log("加载本地原始版本信息 " + HjFilePath.dataPath + HjFilePath.gameVersionPath);
        HjAssetManager.Instance.updateAssetBundle(HjFilePath.dataPath, HjFilePath.gameVersionPath, oldGameVersion,false, true,failLoad);
    }

    /// <summary>
    /// Reads the packaged version file; the three optional versions are kept only when the file has
    /// exactly six fields, else they default to "0" so later int.Parse comparisons still work.
    /// </summary>
    void oldGameVersion(HjBaseLoader loader)
    {
        HjWwwLoader wwwLoader = loader as HjWwwLoader;
        TextAsset ta = wwwLoader.assetBundle.mainAsset as TextAsset;
        string[] vers = ta.text.Split(';');
        HjDebugUtil.Log("本地原始版本信息:" + ta.text);

        _localApkVersion = vers[0];
        _localAssetVersion = vers[1];

        if (vers.Length == 6)
        {
            _localServerListVersion = vers[2];
            _localNoticeVersion = vers[3];
            _localLoadingTipsVersion = vers[5];
        }
        else
        {
            _localServerListVersion = "0";
            _localNoticeVersion = "0";
            _localLoadingTipsVersion = "0";
        }

        // The SD card path comes back through getSDCardPathSDKBack, which continues the chain.
        HjGlobalSingletonFirst.androidPlatformSDK.getSDCardPath();
    }

    /// <summary>
    /// Makes sure the Config folder exists under persistentDataPath, then loads the cached version
    /// file if present, else goes straight to the server version file.
    /// </summary>
    public void getSDCardPathSDKBack()
    {
        HjDebugUtil.Log("sd卡路径 " + HjFilePath.SDCardPath);
        setProgress(0.85f, 3);
        checkDirectory(HjFilePath.persistentDataPath + "Config");
        HjDebugUtil.Log("检查本地更新版本信息 " + HjFilePath.persistentDataPath + HjFilePath.gameVersionPath);
        FileInfo info = new FileInfo(checkPath(HjFilePath.persistentDataPath + HjFilePath.gameVersionPath));
        if (info.Exists)
        {
            HjDebugUtil.Log("加载本地更新版本信息");
            HjAssetManager.Instance.updateAssetBundle(HjFilePath.persistentDataPath, HjFilePath.gameVersionPath, localGameVersion,false, true,failLoad);
        }
        else
        {
            HjDebugUtil.Log("本地更新版本信息不存在，加载服务器版本信息 " + HjFilePath.serverPathRoot + HjFilePath.gameVersionPath);
            HjAssetManager.Instance.updateAssetBundle(HjFilePath.serverPathRoot, HjFilePath.gameVersionPath, serverGameVersion,false, true,failLoad);
        }
    }

    /// <summary>
    /// The cached sub-versions always replace the packaged ones; the cached asset version counts
    /// only when its apk version matches the packaged one.
    /// </summary>
    void localGameVersion(HjBaseLoader loader)
    {
        HjWwwLoader wwwLoader = loader as HjWwwLoader;
        TextAsset ta = wwwLoader.assetBundle.mainAsset as TextAsset;
        string[] vers = ta.text.Split(';');
        HjDebugUtil.Log("本地更新版本信息:" + ta.text);

        if (vers.Length == 6)
        {
            _localServerListVersion = vers[2];
            _localNoticeVersion = vers[3];
            _localLoadingTipsVersion = vers[5];
        }
        else
        {
            _localServerListVersion = "0";
            _localNoticeVersion = "0";
            _localLoadingTipsVersion = "0";
        }

        if (_localApkVersion == vers[0])
        {
            _localAssetVersion = vers[1];
        }
        else
        {
            // On an apk version mismatch, every folder and file in the cache directory is deleted
            // (the persistentDataPath text up to its last slash), so bundles cached by an older
            // build are not used with the new one.
            HjDebugUtil.Log("版本不匹配，清除缓存的更新信息");
            string rPath = HjFilePath.persistentDataPath.Substring(0,HjFilePath.persistentDataPath.LastIndexOf("/"));
            DirectoryInfo dInfo = new DirectoryInfo(checkPath(rPath));
            if (dInfo.Exists)
            {
                HjDebugUtil.Log("开始删除");
                foreach (DirectoryInfo dir in dInfo.GetDirectories())
                {
                    dir.Delete(true);
                    HjDebugUtil.Log("删除目录" + dir.FullName);
                }
                foreach (FileInfo file in dInfo.GetFiles())
                {
                    file.Delete();
                    HjDebugUtil.Log("删除文件" + file.FullName);
                }
            }
        }

        // Whichever branch ran, the server version file is loaded next.
        HjAssetManager.Instance.updateAssetBundle(HjFilePath.serverPathRoot, HjFilePath.gameVersionPath, serverGameVersion,false, true, failLoad);

    }

    /// <summary>
    /// Parses the server version file; the loading state is set only from a six-field file and is 0
    /// otherwise.
    /// </summary>
    void serverGameVersion(HjBaseLoader loader)
    {
        setProgress(0.9f, 3);
        HjWwwLoader wwwLoader = loader as HjWwwLoader;
        _serverGameVersionByte = wwwLoader.downloader.bytes;
        TextAsset ta = wwwLoader.assetBundle.mainAsset as TextAsset;
        string[] vers = ta.text.Split(';');
        HjDebugUtil.Log("服务器版本信息:" + ta.text);

        _serverApkVersion = vers[0];
        _serverAssetVersion = vers[1];

        if (vers.Length == 6)
        {
            _serverListVersion = vers[2];
            _serverNoticeVersion = vers[3];
            HjAssetManager.loadingState = int.Parse(vers[4]);
            _serverLoadingTipsVersion = vers[5];
        }
        else
        {
            _serverListVersion = "0";
            _serverNoticeVersion = "0";
            HjAssetManager.loadingState = 0;
            _serverLoadingTipsVersion = "0";
        }

        HjFilePath.version = _serverAssetVersion.Split('.')[3] + "/";

        // A server apk version unlike the packaged one blocks start-up with a quit prompt, since
        // assets are served for the new build only.
        if (!_serverApkVersion.Equals(_localApkVersion))
        {
            showLoadingTips(1, "新版本正在上架，请稍后再试", quitGame,null, "退出游戏");
            return;
        }

        HjAssetManager.assetsVersion = _serverAssetVersion;
        HjAssetManager.apkVersion = _serverApkVersion;
        HjAssetManager.noticeVersion = _serverNoticeVersion;

        // Loading tips come from the server when their versions differ, else from the cached copy
        // if it exists, else from the packaged copy.
        FileInfo loadingTips = new FileInfo(checkPath(HjFilePath.persistentDataPath + HjFilePath.loadingTipsPath));
        if (!_serverLoadingTipsVersion.Equals(_localLoadingTipsVersion))
		{
            HjDebugUtil.Log("loading的tips版本不匹配，加载服务器上loading的tips");
            HjAssetManager.Instance.updateAssetBundle(HjFilePath.serverPathRoot, HjFilePath.loadingTipsPath, serverLoadingTipsFinish, false, true, failLoad, true);
		}
        else if (loadingTips.Exists)
        {
            HjDebugUtil.Log("loading的tips版本匹配，加载最近更新loading的tips");
            HjAssetManager.Instance.updateAssetBundle(HjFilePath.persistentDataPath, HjFilePath.loadingTipsPath, serverLoadingTipsFinish,false, true, failLoad);
        }
        else
        {
            HjDebugUtil.Log("loading的tips版本匹配，加载原始loading的tips");
            HjAssetManager.Instance.updateAssetBundle(HjFilePath.dataPath, HjFilePath.loadingTipsPath, serverLoadingTipsFinish, false, true, failLoad);
        }

    }

    /// <summary>
    /// Splits the tips text into lines after removing carriage returns, so CRLF and LF files give
    /// the same lines.
    /// </summary>
    void serverLoadingTipsFinish(HjBaseLoader loader)
    {
        HjWwwLoader wwwLoader = loader as HjWwwLoader;
        TextAsset ta = wwwLoader.assetBundle.mainAsset as TextAsset;

        HjFilePath.GAME_LOADING_TIPS = ta.text.Replace("\r", string.Empty).Split('\n');

        // Only a higher server list version triggers a download; an equal or lower one goes on
        // with a null loader, which serverListLoadFinish does not use.
        if (int.Parse(_serverListVersion) > int.Parse(_localServerListVersion))
        {
            HjDebugUtil.Log("服务器列表版本不匹配，加载服务器上的服务器列表");
            HjAssetManager.Instance.updateAssetBundle(HjFilePath.serverPathRoot, HjFilePath.serverListVersionPath, serverListLoadFinish, false, true, failLoad,true);
        }
        else
        {
            HjDebugUtil.Log("服务器列表版本匹配");
            serverListLoadFinish(null);
        }
    }

    void serverListLoadFinish(HjBaseLoader loader)
    {
        setProgress(0.95f, 3);

        StartCoroutine(loadNoticeXML());
    }

    /// <summary>
    /// Downloads the notice only when the server version is higher and caches it under
    /// persistentDataPath; a download error is ignored and the chain goes on either way.
    /// </summary>
    IEnumerator loadNoticeXML()
    {
        if (int.Parse(_serverNoticeVersion) > int.Parse(_localNoticeVersion))
        {
            HjDebugUtil.Log("更新公告版本不匹配，加载服务器更新公告");
            WWW noticeWWW = new WWW(HjFilePath.serverPathRoot + HjFilePath.noticeVersionPath);
            yield return noticeWWW;
            if (noticeWWW.error == null)
            {
                CreateAssetBundleFile(noticeWWW.bytes, HjFilePath.noticeVersionPath);
                noticeVersionLoaded(null);
            }
            else
            {
                noticeVersionLoaded(null);
            }
        }
        else
        {
            HjDebugUtil.Log("更新公告版本匹配");
            noticeVersionLoaded(null);
        }
    }

    /// <summary>
    /// Prefers the patched asset list cached by an earlier update and loads it straight from disk;
    /// without it, the packaged list is loaded through the asset manager.
    /// </summary>
    void noticeVersionLoaded(HjBaseLoader loader)
    {
        setProgress(0.99f,2);
        FileInfo cacheAssets = new FileInfo(checkPath(HjFilePath.persistentDataPath + HjFilePath.assetsListXmlPath));
        if (cacheAssets.Exists)
        {
            HjDebugUtil.Log("加载本地更新素材列表");
            string cacheAssetsPath = checkPath(HjFilePath.persistentDataPath + HjFilePath.assetsListXmlPath);
            _curXmlDoc.Load(cacheAssetsPath);
            _rootVer = (XmlElement)_curXmlDoc.SelectNodes("/root")[0];
            loadServerAssetsList();
        }
        else
        {
            HjDebugUtil.Log("加载本地更新素材列表不存在，加载本地原始素材列表");
            HjAssetManager.Instance.updateAssetBundle(HjFilePath.dataPath, HjFilePath.assetsListPath, localAssetsList, false, true,failLoad);
        }
    }

    /// <summary>
    /// Writes the bytes under persistentDataPath, creating the folder and deleting any old file
    /// first; an IOException is logged and gives false, other exceptions are not caught.
    /// </summary>
    private bool CreateAssetBundleFile(byte[] bytes, string fileName)
    {
        Stream fileStream = null;
        string path = checkPath(HjFilePath.persistentDataPath + fileName);
        string filePath = path.Substring(0, path.LastIndexOf("/"));
        bool result = false;
        try
        {
            DirectoryInfo dInfo = new DirectoryInfo(filePath);
            if (!dInfo.Exists)
            {
                dInfo.Create();
            }

            if (File.Exists(path))
            {
                File.Delete(path);
            }

            var info = new FileInfo(path);
            fileStream = new FileStream(info.FullName, FileMode.OpenOrCreate, FileAccess.Write);
            fileStream.Write(bytes, 0, bytes.Length);
            result = true;
        }
        catch (IOException ex)
        {
            HjDebugUtil.Log(ex.Message);
        }
        finally
        {
            if (fileStream != null)
            {
                fileStream.Close();
                fileStream.Dispose();
            }
        }
        return result;
    }

    void localAssetsList(HjBaseLoader loader)
    {
        HjWwwLoader wwwLoader = loader as HjWwwLoader;
        TextAsset ta = wwwLoader.assetBundle.mainAsset as TextAsset;
        _curXmlDoc.LoadXml(ta.text);
        _rootVer = (XmlElement)_curXmlDoc.SelectNodes("/root")[0];

        loadServerAssetsList();
    }

    void loadServerAssetsList()
    {
        setProgress(1.0f, 0);
        _curDic = xmlToDictionary(_curXmlDoc);

        if (int.Parse(_serverAssetVersion.Split('.')[3]) > int.Parse(_localAssetVersion.Split('.')[3]))
        {
            HjDebugUtil.Log("加载服务器素材列表");
            HjAssetManager.Instance.updateAssetBundle(HjFilePath.serverPath, HjFilePath.assetsListPath, serverAssetsList,false, true,failLoad);
        }	
		else
		{
            HjDebugUtil.Log("版本相同，不更新");
            // With no newer assets, the current list also serves as the new list, so setVersionDic
            // gets the cached entries on both sides.
            _newDic = _curDic;
            setProgress(0.0f);
            hotUpdateEnd();
		}
    }

    /// <summary>
    /// The bar is reset to 0 for the download phase, then the SDK network type is asked for before
    /// diffing, since the size prompt depends on it.
    /// </summary>
    void serverAssetsList(HjBaseLoader loader)
    {
        setProgress(0.0f);
        HjWwwLoader wwwLoader = loader as HjWwwLoader;
        TextAsset ta = wwwLoader.assetBundle.mainAsset as TextAsset;
        _newXmlDoc.LoadXml(ta.text);

        HjGlobalSingletonFirst.androidPlatformSDK.getNetType(getNetTypeSDKCallBack);
    }
    /// <summary>
    /// Queues every server entry whose path is missing locally or whose md5 differs and adds up its
    /// size; entries found only in the local list are not touched.
    /// </summary>
    void getNetTypeSDKCallBack()
    {
        _newDic = xmlToDictionary(_newXmlDoc);
        
        foreach (HjVersionXmlNode n in _newDic.Values)
        {
            if (_curDic.ContainsKey(n.path))
            {
                if (_curDic[n.path].md5.Equals(n.md5))
                {
                    continue;
                }
            }
            _updateDic[n.path] = n;
            _updateTotal += n.size;
        }

        if (_updateDic.Count > 0)
        {
            // Asks first only for 2 MiB (2,097,152 bytes) or more off WIFI; 3,145,728 bytes shows
            // "3.00M".
            if (_updateTotal >= 2 * 1024 * 1024 && HjGlobalSingletonFirst.curNetType != "WIFI")
            {
                string size = (_updateTotal / 1024.0f / 1024.0f).ToString("0.00") + "M";
                showLoadingTips(2, "需要更新 " + size + " 的更新包，是否更新？", updateOk, quitGame, "立即更新", "退出游戏");
            }
            else
            {
                updateOk();
            }
        }
        else
        {
            // With nothing to download, checkUpdate still saves the list and writes the server
            // version file before going on.
            checkUpdate();
        }
    }
    /// <summary>
    /// Starts a download for every queued path at once; each completion comes back through
    /// updateServerAssetsList, and the first periodic save is due 10 seconds from now.
    /// </summary>
    void updateOk()
    {
        _isUpdate = true;
        _updateCount = _updateDic.Count;
        _nextSaveTime = Time.time + 10;

        foreach (KeyValuePair<string, HjVersionXmlNode> dic in _updateDic)
        {
            HjAssetManager.Instance.updateAssetBundle(HjFilePath.serverPath, dic.Value.path, updateServerAssetsList,false, true,failLoad,true);
        }
    }

    /// <summary>
    /// Separate from the start-up chain: downloads the server version file again and calls one of
    /// the two callbacks depending on whether its asset version is newer.
    /// </summary>
    public void checkVersion(GlobalCallback equalCallback, GlobalCallback noEqualCallback)
    {
        _equalCallback = equalCallback;
        _noEqualCallback = noEqualCallback;
        HjAssetManager.Instance.updateAssetBundle(HjFilePath.serverPathRoot, HjFilePath.gameVersionPath, loadServerVersionFinish, false, true, failLoad);
    }

    /// <summary>
    /// Compares the fourth dotted part of the server asset version with
    /// HjAssetManager.assetsVersion; a higher server number calls the not-equal callback, an equal
    /// or lower one the equal callback.
    /// </summary>
    void loadServerVersionFinish(HjBaseLoader loader)
    {
        HjWwwLoader wwwLoader = loader as HjWwwLoader;
        _serverGameVersionByte = wwwLoader.downloader.bytes;

        TextAsset ta = wwwLoader.assetBundle.mainAsset as TextAsset;
        string[] vers = ta.text.Split(';');
        int _serverAssetsSplitVersion = int.Parse(vers[1].Split('.')[3]);
        int _localAssetsSplitVersion = int.Parse(HjAssetManager.assetsVersion.Split('.')[3]);
        HjDebugUtil.Log("热更新检测 服务器版本号_" + _serverAssetsSplitVersion + " 本地版本号 " + _localAssetsSplitVersion);
        if (_serverAssetsSplitVersion > _localAssetsSplitVersion)
        {
            HjDebugUtil.Log("热更新检测有更新");
            if (_noEqualCallback != null)
            {
                _noEqualCallback();
            }
        }
        else
        {
            HjDebugUtil.Log("热更新检测没有更新");
            if (_equalCallback != null)
            {
                _equalCallback();
            }
        }
    }
    /// <summary>
    /// Asks the SDK to exit the app, then quits Unity.
    /// </summary>
    void quitGame()
    {
		HjGlobalSingletonFirst.androidPlatformSDK.exitApp();
        Application.Quit();
    }
    /// <summary>
    /// Adds the finished bundle's size to the done count, then updates the matching &lt;ver&gt;
    /// entry in the current list or appends a new one, so the saved list marks this bundle as
    /// current.
    /// </summary>
    void updateServerAssetsList(HjBaseLoader loader)
    {
        HjWwwLoader wwwLoader = loader as HjWwwLoader;
        if (wwwLoader.downloader != null)
            _updateNum += wwwLoader.size;

        if (_updateDic.ContainsKey(wwwLoader.fileName))
        {
            XmlNodeList nodes = _rootVer.ChildNodes;

            bool isUpdate = false;
            foreach (XmlElement e in nodes)
            {
                string path = e.GetAttribute("path");
                HjVersionXmlNode node = _updateDic[wwwLoader.fileName];
                if (path == node.path)
                {
                    e.SetAttribute("md5", _updateDic[wwwLoader.fileName].md5);
                    e.SetAttribute("size", _updateDic[wwwLoader.fileName].size.ToString());
                    
                    isUpdate = true;
                    break;
                }
            }

            if (!isUpdate)
            {
                XmlElement newEle = _curXmlDoc.CreateElement("ver");
                XmlAttribute newAtt;
                newAtt = _curXmlDoc.CreateAttribute("path");
                newAtt.Value = _updateDic[wwwLoader.fileName].path;
                newEle.Attributes.Append(newAtt);
                newAtt = _curXmlDoc.CreateAttribute("first");
                newAtt.Value = _updateDic[wwwLoader.fileName].isFirst ? "1" : "0";
                newEle.Attributes.Append(newAtt);
                newAtt = _curXmlDoc.CreateAttribute("md5");
                newAtt.Value = _updateDic[wwwLoader.fileName].md5;
                newEle.Attributes.Append(newAtt);
                newAtt = _curXmlDoc.CreateAttribute("size");
                newAtt.Value = _updateDic[wwwLoader.fileName].size.ToString();
                newEle.Attributes.Append(newAtt);
                _rootVer.AppendChild(newEle);
            }

            // A list saved mid-update holds the md5 of every finished bundle, so a later run diffs
            // against it and downloads only what is still missing.
            _needSave = true;
            _updateDic.Remove(wwwLoader.fileName);
            
        }

        checkUpdate();
    }

    /// <summary>
    /// Runs after each download; when none are left it saves the list and writes the server version
    /// file, otherwise it saves at most every 10 seconds while changes are unsaved.
    /// </summary>
    void checkUpdate()
    {
        if (_updateDic.Count == 0)
        {
            _isUpdate = false;
            setProgress(0.0f);
            saveLocalXmlDoc();
            // The version file is written only after every bundle finished, so an interrupted
            // update leaves the old asset version and the check runs again next launch.
            if (CreateFile(HjFilePath.persistentDataPath + HjFilePath.gameVersionPath, _serverGameVersionByte))
            {
                hotUpdateEnd();
            }
            else
            {
                showLoadingTips(1, "更新失败，请稍后再试", quitGame, null, "退出游戏");
            }
        }
        else if (_needSave && Time.time > _nextSaveTime)
        {
            saveLocalXmlDoc();
        }
    }

    /// <summary>
    /// Saves the patched list to disk and restarts the 10-second save timer.
    /// </summary>
    void saveLocalXmlDoc()
    {
        _curXmlDoc.Save(checkPath(HjFilePath.persistentDataPath + HjFilePath.assetsListXmlPath));
        _needSave = false;
        _nextSaveTime = Time.time + 10;
    }
    /// <summary>
    /// Loads the packaged asset list so the asset manager can tell packaged bundles from updated
    /// ones.
    /// </summary>
    void hotUpdateEnd()
    {
        HjAssetManager.Instance.updateAssetBundle(HjFilePath.dataPath, HjFilePath.assetsListPath, oldAssetsList,false, true,failLoad);
    }
    void oldAssetsList(HjBaseLoader loader)
    {
        setProgress(0.2f, 30);
        HjWwwLoader wwwLoader = loader as HjWwwLoader;
        TextAsset ta = wwwLoader.assetBundle.mainAsset as TextAsset;
        _oldXmlDoc.LoadXml(ta.text);
        _rootVer = (XmlElement)_curXmlDoc.SelectNodes("/root")[0];
        loadOldAssetsListEnd();
    }

    void loadOldAssetsListEnd()
    {
        _oldDic = xmlToDictionary(_oldXmlDoc);

        startCommonAsset();
    }

    /// <summary>
    /// Gives the asset manager the packaged and new entry maps, then loads the first assets;
    /// startCode follows.
    /// </summary>
    void startCommonAsset()
    {
        HjAssetManager.Instance.setVersionDic(_oldDic, _newDic);
        HjCommonAsset.Instance.loadFirstAsset(startCode);
    }

    void startCode()
    {
        setProgress(0.3f, 15);
        HjAssetManager.Instance.loadAssetBundle("Code/", "Assembly-CSharp.unity3d", loadCode, false, false,failLoad);
    }
    /// <summary>
    /// Strips the extra bytes from the code bundle, loads it as an assembly, keeps it in
    /// HjGlobalSingletonFirst and adds its HjMainGame type to this object; any exception shows the
    /// failure prompt.
    /// </summary>
    void loadCode(HjBaseLoader loader)
    {
        setProgress(0.3f, 0);
        HjWwwLoader wwwLoader = loader as HjWwwLoader;
        
        try
        {
            TextAsset ta = wwwLoader.assetBundle.mainAsset as TextAsset;
            byte[] bytes = removeConfoundBytes(ta.bytes);
            Assembly mainAssembly = Assembly.Load(bytes);
            HjGlobalSingletonFirst.assembly = mainAssembly;
            gameObject.AddComponent(mainAssembly.GetType("HjMainGame"));	
        }
        catch (Exception e)
        {
            HjDebugUtil.Log("================================================================  error  " + e.Message);
            showLoadingTips(1, "更新失败，请稍后再试", quitGame, null, "退出游戏");
        }
        
    }
	/// <summary>
	/// Builds a map from each /root/ver element's path to its md5, size, first flag and element;
	/// for a duplicate path the last element wins.
	/// </summary>
	Dictionary<string,HjVersionXmlNode> xmlToDictionary(XmlDocument doc)
	{
		var node = doc.SelectNodes("/root/ver");
		Dictionary<string,HjVersionXmlNode> dic = new Dictionary<string,HjVersionXmlNode>();
		foreach (XmlNode verNode in node)
		{
			XmlElement e = verNode as XmlElement;
			HjVersionXmlNode vn = new HjVersionXmlNode();
			vn.path = e.GetAttribute("path");
			vn.md5 = e.GetAttribute("md5");
			vn.size = int.Parse(e.GetAttribute("size"));
			vn.isFirst = e.GetAttribute("first").Equals("1");
			vn.element = e;
			dic[vn.path] = vn;
		}
		return dic;
	}

    /// <summary>
    /// Removes URL prefixes so that the path can be handed to System.IO file and directory calls.
    /// </summary>
    string checkPath(string path)
    {
        return path.Replace("file:///", string.Empty).Replace("jar:file:///", string.Empty);
    }
    void checkDirectory(string path)
    {
        path = checkPath(path);
        DirectoryInfo dInfo = new DirectoryInfo(path);
        if (!dInfo.Exists)
        {
            dInfo.Create();
        }	
    }
    /// <summary>
    /// Creates the folder if needed and writes the file, truncating any old one; an IOException is
    /// logged and gives false.
    /// </summary>
    bool CreateFile(string path, byte[] bytes)
    {
        path = checkPath(path);
        Stream fileStream = null;
        string filePath = path.Substring(0, path.LastIndexOf("/"));
        bool result = false;
        try
        {
            checkDirectory(filePath);

            FileInfo info = new FileInfo(path);
            fileStream = new FileStream(info.FullName, FileMode.Create, FileAccess.Write);
            fileStream.Write(bytes, 0, bytes.Length);
            fileStream.Flush();
            result = true;
        }
        catch (IOException ex)
        {
            HjDebugUtil.LogError("写文件失败:" + ex.Message);
            //事实上只要写失败就说明IO出问题了，也就意味着这个文件已经不能用了

        }
        finally
        {
            if (fileStream != null)
            {
                fileStream.Close();
                fileStream.Dispose();
            }
        }
        return result;

    }
    /// <summary>
    /// Jumps straight to the value when the bar is already at or past it, or frame is 0 or less,
    /// which also lets it move backwards; otherwise FixedUpdate eases it there over frame steps.
    /// </summary>
    void setProgress(float value,int frame = 30)
    {
        if(_pro.value >= value || frame <= 0)
        {
            _pro.value = value;
            _progressRunValue = value;
            _progressRunFrame = 0;
        }
        else
        {
            _progressRunValue = value;
            _progressRunFrame = frame;
        }

        HjDebugUtil.Log("进度:" + value + " " + Time.time);
    }

    /// <summary>
    /// Each step moves the bar by the remaining gap divided by the frames left, so it lands on the
    /// target exactly: from 0.85 to 0.9 over 3 frames it reads about 0.867, 0.883, then 0.9.
    /// </summary>
    void FixedUpdate()
    {
        if (!_isInitFinish)
            return;
        if (_progressRunFrame > 0 && _progressRunValue > _pro.value)
        {
            _pro.value += (_progressRunValue - _pro.value) / _progressRunFrame;
            HjDebugUtil.Log("_progressRunFrame:" + _progressRunFrame + " _progressRunValue:" + _progressRunValue);
            HjDebugUtil.Log("进度追到:" + _pro.value + " " + Time.time);
            _progressRunFrame--;
        }

        _txtValue.text = (int)(_pro.value * 100) + "%";

        // Moves the figure along with the bar: x is -285 at 0% and 278 at 100%.
        float pox =_pro.value*563 - 285;
        _jiqiren.transform.localPosition = new Vector3(pox, -221, -100);

        // Tips change every 150 frames normally; on the very first run a fixed message is shown,
        // the period is 400 and the counter starts at 21, and the stored key makes later frames
        // use 150.
        if (PlayerPrefs.HasKey("firstLoginGame"))
        {
            _frameCount = 150;

        }
        else
        {
            _frameCount = 400;
            _frameNum = 21;
            _txt.text = "不用担心，加载不消耗流量，精彩内容马上开始！";
            PlayerPrefs.SetInt("firstLoginGame", 1);
            PlayerPrefs.Save();
        }

        _frameNum++;
        // At each switch the tip index moves on by 1 or 2 at random (Next(1, 3)) and wraps around
        // the list.
        if (_frameNum % _frameCount == 20)
        {
            System.Random r = new System.Random();
            HjFilePath.GAME_LOADING_TIPS_INDEX += r.Next(1, 3);
            _txt.text = HjFilePath.GAME_LOADING_TIPS[HjFilePath.GAME_LOADING_TIPS_INDEX % HjFilePath.GAME_LOADING_TIPS.Length];
        }
    }
    /// <summary>
    /// During downloads the bar shows finished bytes plus the active loader's bytes over the total:
    /// 1 MB done and 0.5 MB in flight of 4 MB gives 0.375.
    /// </summary>
    void Update()
    {
        if (_isUpdate)
        {
            if (_updateTotal > 0)
            {
                HjWwwLoader wwwLoader = HjAssetManager.Instance.currentLoader as HjWwwLoader;
                if (wwwLoader != null && wwwLoader.downloader != null)
                {
                    setProgress((float)(_updateNum + wwwLoader.downloader.bytesDownloaded) / _updateTotal, 0);
                }
                else
                {
                    setProgress((float)_updateNum / _updateTotal, 0);
                }
            }
        }
    }

    /// <summary>
    /// Any failed load logs its URL and offers only the quit button, which stops the current
    /// start-up.
    /// </summary>
    void failLoad(HjBaseLoader loader)
    {
        HjWwwLoader wwwLoader = loader as HjWwwLoader;
        HjDebugUtil.LogError("更新文件失败:" + wwwLoader.getUrl());
        showLoadingTips(1, "网络连接错误，请检查网络", quitGame, null, "退出游戏");
    }
    public delegate void BtnCallback();

    /// <summary>
    /// Copies every byte except those at the listed one-based positions; a list of {2, 5} would
    /// drop indices 1 and 4. Input shorter than a listed position just loses fewer bytes.
    /// </summary>
    byte[] removeConfoundBytes(byte[] bytes)
    {
        List<byte> cc = new List<byte>();
        int ind = 0;
        for (var i = 0; i < bytes.Length; i++)
        {
            if (ind < confoundBytesPos.Length && confoundBytesPos[ind] - 1 == i)
            {
                ind++;
            }
            else
            {
                cc.Add(bytes[i]);
            }
        }
        return cc.ToArray();
    }
}
