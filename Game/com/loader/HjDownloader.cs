/*
 * Loads shared UI asset bundles and builds UI objects from downloaded prefabs. HjCommonAsset
 * starts a counted set of bundle loads through HjAssetManager and lowers the count as each one
 * finishes or fails. When the count runs out it calls its callback, then requests a group of atlas
 * bundles and keeps the UIAtlas found on each bundle's main object. HjCommonChild and
 * HjWeaponCardLoader each start a bundle load in their constructor; when it arrives they
 * instantiate the main GameObject under a parent, attach a component type and pass the instance to
 * a callback. HjWwwLoader is the WWW-based loader those handlers cast to: its coroutine fetches a
 * bundle, can write the bytes under the persistent data path, reports progress from its state, and
 * calls the finish or failure callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using System.Collections;

using UnityEngine;

using com.loader;
using com.game;

/// <summary>
/// Signature for a callback with no arguments and no result.
/// </summary>
public delegate void GlobalCallback();

namespace com.loader
{
    /// <summary>
    /// 素材加载
    /// </summary>
    public class HjCommonAsset : HjSingleton<HjCommonAsset>
    {
        /// <summary>
        /// 公共图集
        /// </summary>
        public UIAtlas commonAtlas { get; private set; }

        /// <summary>
        /// 技能图集
        /// </summary>
        public UIAtlas skillAtlas { get; private set; }
        /// <summary>
        /// 武器图集
        /// </summary>
        public UIAtlas weaponAtlas { get; private set; }
        /// <summary>
        /// 武器大图标图集
        /// </summary>
        public UIAtlas weaponBigIconAtlas { get; private set; }
        /// <summary>
        /// 武器小图标图集
        /// </summary>
        public UIAtlas weaponItemAtlas { get; private set; }

        /// <summary>
        /// 兵种图标图集
        /// </summary>
        public UIAtlas armyIconAtlas { get; private set; }
        /// <summary>
        /// VIP图标图集
        /// </summary>
        public UIAtlas vipIconAtlas { get; private set; }
        /// <summary>
        /// 神器图集
        /// </summary>
        public UIAtlas legendGunAtlas { get; private set; }
        /// <summary>
        /// 兵将图集
        /// </summary>
        public UIAtlas armySoulAtlas { get; private set; }

        /// <summary>
        /// Called once every bundle in the counted set has finished or failed; each call to
        /// loadFirstAsset or loadSecondAsset replaces it.
        /// </summary>
        LoadFinish callback;
        /// <summary>
        /// Number of bundles in the current set that are still outstanding. checkFinish acts once
        /// it reaches zero or below.
        /// </summary>
        int assetsCount;

        /// <summary>
        /// 加载第一部分资源
        /// </summary>
        /// <param name="callback"></param>
        public void loadFirstAsset(LoadFinish callback = null)
        {
            this.callback = callback;
            // The counter starts at the list size; each finished or failed bundle lowers it by
            // one.
            assetsCount = HjAssetManager.Instance.commonList.Count;

            // Each commonList entry is passed as the path argument with an empty file name. With
            // an empty list the count is 0 and no load starts, so nothing reaches checkFinish and
            // the callback is not called from here.
            for (int i = 0; i < HjAssetManager.Instance.commonList.Count; i++)
            {
                HjAssetManager.Instance.loadAssetBundle(HjAssetManager.Instance.commonList[i], string.Empty,
                    new LoadAssetFinish(onCommonFinish), false, false, new LoadAssetFinish(this.onCommonFail));
            }
        }

        /// <summary>
        /// 加载第二部分资源
        /// </summary>
        /// <param name="callback"></param>
        public void loadSecondAsset(LoadFinish callback = null)
        {
            this.callback = callback;

            // The fixed bundle list below loads only when commonList is empty. Otherwise the
            // callback runs at once and nothing is loaded.
            if (HjAssetManager.Instance.commonList.Count == 0)
            {
                // 21 is the number of loadAssetBundle calls that follow. If a call is added or
                // removed without changing this number, the count is off, and the callback fires
                // early or never.
                assetsCount = 21;
                HjAssetManager.Instance.loadAssetBundle("Fonts/", "Arial.unity3d", new LoadAssetFinish(onCommonFinish), false, false, new LoadAssetFinish(this.onCommonFail));
                HjAssetManager.Instance.loadAssetBundle("Fonts/", "Number.unity3d", new LoadAssetFinish(onCommonFinish), false, false, new LoadAssetFinish(this.onCommonFail));
                HjAssetManager.Instance.loadAssetBundle("Fonts/", "SimHei.unity3d", new LoadAssetFinish(onCommonFinish), false, false, new LoadAssetFinish(this.onCommonFail));
                HjAssetManager.Instance.loadAssetBundle("Atlas/", "ArmyIconAtlas.unity3d", new LoadAssetFinish(this.onCommonFinish), false, false, this.onCommonFail);
                HjAssetManager.Instance.loadAssetBundle("Atlas/", "armySoulIconAtlas.unity3d", new LoadAssetFinish(this.onCommonFinish), false, false, this.onCommonFail);
                HjAssetManager.Instance.loadAssetBundle("Atlas/", "BattleAtlas.unity3d", new LoadAssetFinish(this.onCommonFinish), false, false, this.onCommonFail);
                HjAssetManager.Instance.loadAssetBundle("Atlas/", "CommonAtlas.unity3d", new LoadAssetFinish(this.onCommonFinish), false, false, this.onCommonFail);
                HjAssetManager.Instance.loadAssetBundle("Atlas/", "Common2Atlas.unity3d", new LoadAssetFinish(this.onCommonFinish), false, false, this.onCommonFail);
                HjAssetManager.Instance.loadAssetBundle("Atlas/", "CopyTipsAtlas.unity3d", new LoadAssetFinish(this.onCommonFinish), false, false, this.onCommonFail);
                HjAssetManager.Instance.loadAssetBundle("Atlas/", "gunKingAtlas.unity3d", new LoadAssetFinish(this.onCommonFinish), false, false, this.onCommonFail);
                HjAssetManager.Instance.loadAssetBundle("Atlas/", "JunxianIconAtlas.unity3d", new LoadAssetFinish(this.onCommonFinish), false, false, this.onCommonFail);
                HjAssetManager.Instance.loadAssetBundle("Atlas/", "MechaIconAtlas.unity3d", new LoadAssetFinish(this.onCommonFinish), false, false, this.onCommonFail);
                HjAssetManager.Instance.loadAssetBundle("Atlas/", "MechaSkillIconAtlas.unity3d", new LoadAssetFinish(this.onCommonFinish), false, false, this.onCommonFail);
                HjAssetManager.Instance.loadAssetBundle("Atlas/", "MonsterIcoAtlas.unity3d", new LoadAssetFinish(this.onCommonFinish), false, false, this.onCommonFail);
                HjAssetManager.Instance.loadAssetBundle("Atlas/", "RoleIcoAtlas.unity3d", new LoadAssetFinish(this.onCommonFinish), false, false, this.onCommonFail);
                HjAssetManager.Instance.loadAssetBundle("Atlas/", "RoomBgAtlas.unity3d", new LoadAssetFinish(this.onCommonFinish), false, false, this.onCommonFail);
                HjAssetManager.Instance.loadAssetBundle("Atlas/", "TitleAtlas.unity3d", new LoadAssetFinish(this.onCommonFinish), false, false, this.onCommonFail);
                HjAssetManager.Instance.loadAssetBundle("Atlas/", "VipIconAtlas.unity3d", new LoadAssetFinish(this.onCommonFinish), false, false, this.onCommonFail);
                HjAssetManager.Instance.loadAssetBundle("Atlas/", "WeaponBigIconAtlas.unity3d", new LoadAssetFinish(this.onCommonFinish), false, false, this.onCommonFail);
                HjAssetManager.Instance.loadAssetBundle("ItemAtlas/", "WeaponItemAtlas.unity3d", new LoadAssetFinish(this.onCommonFinish), false, false, this.onCommonFail);
                HjAssetManager.Instance.loadAssetBundle("Atlas/", "WeaponSysAtlas.unity3d", new LoadAssetFinish(this.onCommonFinish), false, false, this.onCommonFail);

            }
            else
            {
                if (callback != null)
                {
                    callback();
                }
            }
        }

        /// <summary>
        /// Failure handler for the counted set and also for the atlas loads started in checkFinish.
        /// It first logs the URL of the failed loader.
        /// </summary>
        void onCommonFail(HjBaseLoader loader)
        {
            HjDebugUtil.Log("！！！素材加载失败:   " + loader.getUrl());
            // A bundle of the set still loading counts as done once it has failed for good, so the
            // set still finishes; a failed atlas load after that is only logged.
            if (assetsCount > 0)
            {
                onCommonFinish(loader);
            }
        }

        void onCommonFinish(HjBaseLoader loader)
        {
            // Finished loads, and through onCommonFail failed ones, decrement the count.
            assetsCount--;
            checkFinish();
        }

        /// <summary>
        /// Runs after every decrement. Example: with 21 bundles, the 21st finish or failure takes
        /// the count from 1 to 0 and enters the block. The callback runs before any atlas load is
        /// even requested, so code it triggers cannot rely on the atlas properties being set yet.
        /// </summary>
        void checkFinish()
        {
            if (assetsCount <= 0)
            {
                //加载完成，回调进入界面
                if (callback != null)
                {
                    callback();
                }

                //加载兵种头像大图标
                HjAssetManager.Instance.loadAssetBundle("Atlas/", "ArmyIconAtlas.unity3d", new LoadAssetFinish(onArmyIconFinish), false, false, new LoadAssetFinish(this.onCommonFail));
                //加载兵将头像
                HjAssetManager.Instance.loadAssetBundle("Atlas/", "armySoulIconAtlas.unity3d", new LoadAssetFinish(onArmySoulAtlasFinish), false, false, new LoadAssetFinish(this.onCommonFail));
                //加载公共图片图集
                HjAssetManager.Instance.loadAssetBundle("Atlas/", "CommonAtlas.unity3d", new LoadAssetFinish(onCommonAtlasFinish), false, false, new LoadAssetFinish(this.onCommonFail));
                //加载神器图集
                HjAssetManager.Instance.loadAssetBundle("Atlas/", "gunKingAtlas.unity3d", new LoadAssetFinish(onLegendAtlasFinish), false, false, new LoadAssetFinish(this.onCommonFail));
                // skillAtlas is taken from the MechaSkillIconAtlas bundle.
                HjAssetManager.Instance.loadAssetBundle("Atlas/", "MechaSkillIconAtlas.unity3d", new LoadAssetFinish(onSkillAtlasFinish), false, false, new LoadAssetFinish(this.onCommonFail));

                HjAssetManager.Instance.loadAssetBundle("Atlas/", "VipIconAtlas.unity3d", new LoadAssetFinish(onVipIconAtlasFinish), false, false, new LoadAssetFinish(this.onCommonFail));
                //加载武器素材
                HjAssetManager.Instance.loadAssetBundle("Atlas/", "WeaponBigIconAtlas.unity3d", new LoadAssetFinish(onWeaponBigIconAtlasFinish), false, false, new LoadAssetFinish(this.onCommonFail));
                HjAssetManager.Instance.loadAssetBundle("ItemAtlas/", "WeaponItemAtlas.unity3d", new LoadAssetFinish(onWeaponItemAtlasFinish), false, false, new LoadAssetFinish(this.onCommonFail));
                // weaponAtlas is taken from the WeaponSysAtlas bundle. Each of these loads reports
                // to its own handler instead of the counter, so finishing them never re-enters
                // checkFinish.
                HjAssetManager.Instance.loadAssetBundle("Atlas/", "WeaponSysAtlas.unity3d", new LoadAssetFinish(onWeaponAtlasFinish), false, false, new LoadAssetFinish(this.onCommonFail));
            }
        }

        /// <summary>
        /// Takes the UIAtlas of the loaded bundle's main asset; a download that gave no bundle
        /// leaves the atlas null. The other atlas handlers below do the same.
        /// </summary>
        void onArmyIconFinish(HjBaseLoader loader)
        {
            HjWwwLoader downloader = loader as HjWwwLoader;
            armyIconAtlas = downloader.GetComponent<UIAtlas>();
        }

        void onCommonAtlasFinish(HjBaseLoader loader)
        {
            HjWwwLoader downloader = loader as HjWwwLoader;
            commonAtlas = downloader.GetComponent<UIAtlas>();
        }

        void onWeaponAtlasFinish(HjBaseLoader loader)
        {
            HjWwwLoader downloader = loader as HjWwwLoader;
            weaponAtlas = downloader.GetComponent<UIAtlas>();
        }

        void onWeaponBigIconAtlasFinish(HjBaseLoader loader)
        {
            HjWwwLoader downloader = loader as HjWwwLoader;
            weaponBigIconAtlas = downloader.GetComponent<UIAtlas>();
        }

        void onWeaponItemAtlasFinish(HjBaseLoader loader)
        {
            HjWwwLoader downloader = loader as HjWwwLoader;
            weaponItemAtlas = downloader.GetComponent<UIAtlas>();
        }

        void onVipIconAtlasFinish(HjBaseLoader loader)
        {
            HjWwwLoader downloader = loader as HjWwwLoader;
            vipIconAtlas = downloader.GetComponent<UIAtlas>();
        }

        void onSkillAtlasFinish(HjBaseLoader loader)
        {
            HjWwwLoader downloader = loader as HjWwwLoader;
            skillAtlas = downloader.GetComponent<UIAtlas>();
        }

        void onLegendAtlasFinish(HjBaseLoader loader)
        {
            HjWwwLoader downloader = loader as HjWwwLoader;
            legendGunAtlas = downloader.GetComponent<UIAtlas>();
        }

        void onArmySoulAtlasFinish(HjBaseLoader loader)
        {
            HjWwwLoader downloader = loader as HjWwwLoader;
            armySoulAtlas = downloader.GetComponent<UIAtlas>();
        }
    }

    /// <summary>
    /// 公共组件悬挂器
    /// </summary>
    public class HjCommonChild
    {
        /// <summary>
        /// Prefab names meant for the constructor's prefabName argument. Each one is loaded as
        /// UIResources/child/&lt;name&gt;.unity3d.
        /// </summary>
        public static string MAINUI_TOP = "MoneyUI";
        public static string ITEM_ICO = "ItemIco";
        public static string ITEM_TIPS = "ItemTips";
        public static string LOADING = "Loading";
        public static string SCREEN_MASK = "ScreenMask";
        public static string BTN_BACK = "BtnBack";
        public static string WEAPON_TIPS = "WeaponTips";
        public static string MAIN_TAB = "MainTab";
        public static string WEAPON_PARTS_WIN = "PartWins"; //武器配件部件界面
        public static string MAP_TO_UI = "MapToUI"; //在大地图输入大区号跳转
        public static string ARMYSOUL_ICON = "SoulIcon"; //兵将图标


        /// <summary>
        /// 预设名，精确到文件名
        /// </summary>
        /// <value>The name of the model.</value>
        public string prefabName { get; private set; }
        /// <summary>
        /// LoaderChild的父类
        /// </summary>
        /// <value>The parent.</value>
        public GameObject parent { get; private set; }
        /// <summary>
        /// 挂载的脚本类型
        /// </summary>
        /// <value>The type.</value>
        public Type type { get; private set; }
        /// <summary>
        /// 实例化的GameObject
        /// </summary>
        /// <value>The child.</value>
        public GameObject child { get; private set; }

        /// <summary>
        /// callback and dataCallback are alternatives. addChild uses dataCallback when data is
        /// non-null and callback otherwise.
        /// </summary>
        LoadChildFinish callback;
        LoadChildDataFinish dataCallback;
        object data;

        /// <summary>
        /// Stores the arguments before starting the load, because the finish handler reads them. It
        /// passes null as the failure callback, so only a load that reaches onAssetBundleFinish has
        /// any effect here.
        /// </summary>
        public HjCommonChild(string prefabName, GameObject parent, Type type, LoadChildFinish callback = null, LoadChildDataFinish dataCallback = null, object data = null)
        {
            this.prefabName = prefabName;
            this.parent = parent;
            this.type = type;
            this.callback = callback;
            this.dataCallback = dataCallback;
            this.data = data;
            HjAssetManager.Instance.loadAssetBundle("UIResources/child/", prefabName + ".unity3d", new LoadAssetFinish(onAssetBundleFinish), false, false, null);
        }

        /// <summary>
        /// A finish that carries no bundle only logs, and neither callback runs. HjWwwLoader
        /// reports exactly that when a download returns data that is not a bundle.
        /// </summary>
        void onAssetBundleFinish(HjBaseLoader loader)
        {
            HjWwwLoader downloader = loader as HjWwwLoader;
            if (downloader != null && downloader.assetBundle != null)
            {
                HjDebugUtil.Log("HjCommonChild加载成功！" + prefabName);
                // If the main asset is not a GameObject, the cast yields null and addChild logs it
                // as a bad prefab.
                GameObject go = downloader.assetBundle.mainAsset as GameObject;
                addChild(go);
            }
            else
            {
                HjDebugUtil.Log("HjCommonChild加载出错！" + prefabName);
            }
        }

        /// <summary>
        /// Same flow for a loader that delivers an object in content rather than a bundle.
        /// </summary>
        void onResourcesFinish(HjBaseLoader loader)
        {
            HjResourcesLoader downloader = loader as HjResourcesLoader;
            if (downloader != null && downloader.content != null)
            {
                GameObject go = downloader.content as GameObject;
                addChild(go);
            }
            else
            {
                HjDebugUtil.Log("HjCommonChild加载出错！" + prefabName);
            }
        }

        /// <summary>
        /// Instantiates under parent, adds the component, then calls at most one callback. Example:
        /// data set but dataCallback null creates the child and calls nothing. Data null with
        /// callback set calls callback(child). A null prefab or parent only logs, and child stays
        /// unset.
        /// </summary>
        void addChild(GameObject prefab)
        {
            if (prefab != null)
            {
                if (parent != null)
                {
                    // NGUITools.AddChild instantiates the prefab as a child of parent. The new
                    // instance is kept in child for the callbacks and for later reads.
                    this.child = NGUITools.AddChild(parent, prefab);
                    if (type != null)
                    {
                        // The component goes on the instance, not on the prefab, so each instance
                        // gets its own copy.
                        child.AddComponent(type);
                    }
                    if (data != null)
                    {
                        if (dataCallback != null)
                        {
                            dataCallback(child, data);
                        }
                    }
                    else
                    {
                        if (callback != null)
                        {
                            callback(child);
                        }
                    }
                }
                else
                {
                    HjDebugUtil.Log("HjCommonChild父类为空！" + prefabName);
                }
            }
            else
            {
                HjDebugUtil.Log("HjCommonChild预设有误！" + prefabName);
            }
        }
    }
}


//代码资源相关
namespace com.loader
{
    /// <summary>
    /// 武器卡
    /// </summary>
    public class HjWeaponCardLoader
    {
        public static string MAINUI_TOP = "MoneyUI";
        public static string ITEM_ICO = "ItemIco";
        public static string ITEM_TIPS = "ItemTips";
        public static string LOADING = "Loading";
        public static string SCREEN_MASK = "ScreenMask";
        public static string BTN_BACK = "BtnBack";
        public static string WEAPON_TIPS = "WeaponTips";
        public static string MAIN_TAB = "MainTab";
        public static string WEAPON_PARTS_WIN = "PartWins"; //武器配件部件界面

        /// <summary>
        /// Receives the instantiated card. There is no data variant as in HjCommonChild.
        /// </summary>
        LoadChildFinish callback;

        /// <summary>
        /// 预设名，精确到文件名
        /// </summary>
        /// <value>The name of the model.</value>
        public string prefabName { get; private set; }
        /// <summary>
        /// LoaderChild的父类
        /// </summary>
        /// <value>The parent.</value>
        public GameObject parent { get; private set; }
        /// <summary>
        /// 挂载的脚本类型
        /// </summary>
        /// <value>The type.</value>
        public Type type { get; private set; }
        /// <summary>
        /// 实例化的GameObject
        /// </summary>
        /// <value>The child.</value>
        public GameObject child { get; private set; }

        /// <summary>
        /// Same load-then-instantiate flow as HjCommonChild, but reads from
        /// UIResources/weaponcard/. Loading starts inside the constructor, with no failure
        /// callback.
        /// </summary>
        public HjWeaponCardLoader(string prefabName, GameObject parent, Type type, LoadChildFinish callback = null)
        {
            HjDebugUtil.Log("开始加载武器卡！");
            this.prefabName = prefabName;
            this.parent = parent;
            this.type = type;
            this.callback = callback;
            HjAssetManager.Instance.loadAssetBundle("UIResources/weaponcard/", prefabName + ".unity3d", new LoadAssetFinish(onAssetBundleFinish), false, false, null);
        }

        void onAssetBundleFinish(HjBaseLoader loader)
        {
            HjWwwLoader downloader = loader as HjWwwLoader;
            if (downloader != null && downloader.assetBundle != null)
            {
                HjDebugUtil.Log("武器卡加载成功！" + prefabName);
                GameObject go = downloader.assetBundle.mainAsset as GameObject;
                addChild(go);
            }
            else
            {
                HjDebugUtil.Log("武器卡加载出错！" + prefabName);
            }
        }

        void onResourcesFinish(HjBaseLoader loader)
        {
            HjResourcesLoader downloader = loader as HjResourcesLoader;
            if (downloader != null && downloader.content != null)
            {
                GameObject go = downloader.content as GameObject;
                addChild(go);
                HjDebugUtil.Log("武器卡加载成功！" + prefabName);
            }
            else
            {
                HjDebugUtil.Log("武器卡加载出错！" + prefabName);
            }
        }

        void addChild(GameObject prefab)
        {
            if (prefab != null)
            {
                if (parent != null)
                {
                    this.child = NGUITools.AddChild(parent, prefab);
                    // Names the instance after prefabName instead of the name it receives on
                    // instantiation.
                    child.name = prefabName;
                    if (type != null)
                    {
                        child.AddComponent(type);
                    }
                    if (callback != null)
                    {
                        callback(child);
                    }
                }
                else
                {
                    HjDebugUtil.Log("HjWeaponCardLoader父类为空！" + prefabName);
                }
            }
            else
            {
                HjDebugUtil.Log("HjWeaponCardLoader预设有误！" + prefabName);
            }
        }
    }

    /// <summary>
    /// 资源加载类，extends by www
    /// </summary>
    public class HjWwwLoader : HjBaseLoader
    {
        /// <summary>
        /// The downloader.
        /// </summary>
        public WWW downloader { get; protected set; }

        /// <summary>
        /// The asset bundle.
        /// </summary>
        public AssetBundle assetBundle { get; protected set; }

        /// <summary>
        /// 下载后的size
        /// </summary>
        /// <value>The size.</value>
        public int size { get; protected set; }
        /// <summary>
        /// 是否在Load状态下释放AssetBundle
        /// </summary>
        /// <value><c>true</c> if unload; otherwise, <c>false</c>.</value>
        public bool unload { get; protected set; }

        /// <summary>
        /// Cache filled on the first LoadAllAssets call and cleared by UnloadAssetBundle.
        /// </summary>
        protected UnityEngine.Object[] allAsset;

        /// <summary>
        /// When true, a successfully loaded bundle's bytes are also written to disk, and the state
        /// becomes Stored or StoreFailure.
        /// </summary>
        public bool storeLocal { get; private set; }

        public HjWwwLoader(string path, string fileName, bool storeLocal, bool unload = false)
            : base(path, fileName)
        {
            this.storeLocal = storeLocal;
            this.unload = unload;
        }

        /// <summary>
        /// Maps the state to a progress value: 1 when loaded or stored, -1 on either failure, and
        /// the WWW progress while loading. Example: Init matches no branch and returns 0.
        /// StoreFailure returns -1 even though the bundle itself did load.
        /// </summary>
        public override float getProgress()
        {
            float result = 0;

            if (state == HjDownLoadState.Loaded || state == HjDownLoadState.Stored)
            {
                result = 1;
            }
            else if (state == HjDownLoadState.None)
            {
                result = 0;
            }
            else if (state == HjDownLoadState.LoadFailure || state == HjDownLoadState.StoreFailure)
            {
                result = -1;
            }
            else if (state == HjDownLoadState.Loading)
            {
                // During Loading with no WWW object, the result is 1.
                if (downloader == null)
                {
                    result = 1;
                }
                else
                {
                    result = downloader.progress;
                }
            }

            return result;
        }

        #region store

        /// <summary>
        /// Coroutine, so it must be run through StartCoroutine. The yield on the WWW object
        /// suspends it until the request completes. States move from Init to Loading, then to
        /// Loaded, Stored, StoreFailure or LoadFailure.
        /// </summary>
        public override IEnumerator loadAsset()
        {
            state = HjDownLoadState.Init;

            // The WWW request starts as soon as it is constructed.
            downloader = new WWW(getUrl());
            HjDebugUtil.Log("加载素材：" + downloader.url);

            state = HjDownLoadState.Loading;
            yield return downloader;

            // On a request error, only the failure callback runs; the finish callback is skipped.
            // Errors whose text contains "bust" are not logged but still count as a failure.
            if (downloader.error != null)
            {
                if (!downloader.error.Contains("bust"))
                {
                    HjDebugUtil.Log(downloader.error + "  ::::::::::  " + downloader.url);
                }
                state = HjDownLoadState.LoadFailure;
                downloader.Dispose();
                downloader = null;
                if (assetFailCallback != null)
                {
                    assetFailCallback(this);
                }
                yield break;
            }

            size = downloader.bytesDownloaded;
            // This can be null when the response is not a valid bundle. That case is handled as
            // LoadFailure below, without calling the failure callback.
            assetBundle = downloader.assetBundle;
            if (assetBundle != null)
            {
                // 成功从服务器下载assetbundle，保存到本地  
                state = HjDownLoadState.Loaded;

                if (this.storeLocal == true)
                {
                    // The raw downloaded bytes are what get written, not anything read back from
                    // the bundle.
                    if (CreateAssetBundleFile(downloader.bytes))
                    {
                        state = HjDownLoadState.Stored;
                    }
                    else
                    {
                        state = HjDownLoadState.StoreFailure;
                    }
                }
            }
            else
            {
                HjDebugUtil.Log("加载" + this.getUrl() + "异常，可能是脚本版本或者资源路径存在问题");
                state = HjDownLoadState.LoadFailure;
            }
            // The finish callback runs even when the bundle is null, so handlers must check
            // assetBundle. It is cleared afterwards, so a later loadAsset on this loader calls
            // nothing unless the callback is set again.
            if (assetFinishCallback != null)
            {
                assetFinishCallback(this);
            }
            assetFinishCallback = null;

            // Unloading comes after the callbacks, so handlers still see the bundle. Afterwards
            // assetBundle is null and GetComponent returns null.
            if (assetBundle != null && unload == true)
            {
                HjAssetManager.Instance.unloadAsset(path, fileName, AssetType.ASSET_BUNDLE, true);
                assetBundle = null;
            }

            // The WWW object is released on success too; from here on, getProgress relies only on
            // the state.
            downloader.Dispose();
            downloader = null;

        }

        /// <summary>
        /// 创建本地AssetBundle文件
        /// </summary>
        private bool CreateAssetBundleFile(byte[] bytes)
        {
            // Writes bytes to persistentDataPath plus fileName. It returns true only after the
            // whole array has been written. An IOException is logged and gives false. Other
            // exception types propagate after finally has closed the stream.
            System.IO.FileStream fs = null;

            string _assetpath = checkPath(HjFilePath.persistentDataPath + this.fileName);
            // The folder is everything before the last '/', and it is created if missing.
            string folderPath = _assetpath.Substring(0, _assetpath.LastIndexOf("/"));
            bool result = false;
            try
            {
                System.IO.DirectoryInfo folder = new DirectoryInfo(folderPath);
                if (!folder.Exists)
                {
                    folder.Create();
                }
                // The old file is deleted first. OpenOrCreate on a fresh file then leaves exactly
                // the new bytes, with no leftover tail from a longer previous file.
                if (System.IO.File.Exists(_assetpath)) //文件存在就删除
                {
                    System.IO.File.Delete(_assetpath);
                }

                HjDebugUtil.Log("写入文件:" + _assetpath, HjDebugUtil.FILTER_MODULE);
                System.IO.FileInfo file = new System.IO.FileInfo(_assetpath);
                fs = new System.IO.FileStream(file.FullName, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);

                fs.Write(bytes, 0, bytes.Length);
                result = true;
            }
            catch (System.IO.IOException ex)
            {
                HjDebugUtil.Log(ex.Message, HjDebugUtil.FILTER_MODULE);
                return result;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                }
            }

            return result;
        }

        /// <summary>
        /// Removes every occurrence of the two listed URL prefixes, applying the Replace calls in
        /// the order written.
        /// </summary>
        private string checkPath(string path)
        {
            return path.Replace("file:///", string.Empty).Replace("jar:file:///", string.Empty);
        }

        #endregion


        /// <summary>
        /// Gets the component.
        /// Load之前取不到，暂时未找到理由
        /// </summary>
        /// <returns>The component.</returns>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public T GetComponent<T>() where T : UnityEngine.MonoBehaviour
        {
            // Returns null when there is no bundle or no main asset, when the main asset is not a
            // GameObject, or when that GameObject lacks a T component.
            if (this.assetBundle != null)
            {
                if (this.assetBundle.mainAsset != null)
                {
                    GameObject go = this.assetBundle.mainAsset as GameObject;
                    if (go != null)
                    {
                        return go.GetComponent<T>();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 获取所有素材
        /// </summary>
        /// <returns></returns>
        public UnityEngine.Object[] LoadAllAssets()
        {
            // LoadAll runs only on the first call while a bundle is present. Later calls return
            // the cached array, and the result is null if there is neither a bundle nor a cache.
            if (assetBundle != null && allAsset == null)
            {
                allAsset = assetBundle.LoadAll();
            }
            return allAsset;
        }

        /// <summary>
        /// In Unity, Unload(false) frees the bundle but keeps objects already loaded from it, while
        /// Unload(true) destroys those objects too. The cache is cleared in both cases.
        /// </summary>
        public void UnloadAssetBundle(bool isAll = false)
        {
            if (assetBundle != null)
            {
                assetBundle.Unload(isAll);
            }
            allAsset = null;
        }
    }
}

namespace AnimationOrTween
{
    /// <summary>
    /// Reverse and Forward carry opposite signs, with Toggle at zero between them.
    /// </summary>
    public enum Direction
    {
        Reverse = -1,
        Toggle = 0,
        Forward = 1,
    }
}
