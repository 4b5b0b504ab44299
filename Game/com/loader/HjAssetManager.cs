using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;
using System;

namespace com.loader
{
    /// <summary>
    /// Single component on the "UI" object. It keeps one loader per path+fileName key, queues
    /// bundle loads up to _maxLoaderCount at a time, and loads Resources and effects at once.
    /// </summary>
    public class HjAssetManager:MonoBehaviour
    {

        /// <summary>
        /// 应用版本
        /// </summary>
        public static string apkVersion = "1.0.0.0";

        /// <summary>
        /// 素材版本
        /// </summary>
        public static string assetsVersion = "1.0.0.0";

        /// <summary>
        /// 公告版本
        /// </summary>
        public static string noticeVersion = "1.0.0.0";

        /// <summary>
        /// 旧版本列表
        /// </summary>
        public Dictionary<string, HjVersionXmlNode> oldVersionDic{get;private set;}

        /// <summary>
        /// 新版本列表
        /// </summary>
        public Dictionary<string, HjVersionXmlNode> newVersionDic { get; private set; }

        /// <summary>
        /// 加载进度
        /// </summary>
        public static int loadingState = 1;

        /// <summary>
        /// 首次启动需要加载的公共素材
        /// </summary>
        public List<string> commonList { get; private set; }

        /// <summary>
        /// 设置版本列表
        /// </summary>
        /// <param name="oldVersionDic"></param>
        /// <param name="newVersionDic"></param>
        public void setVersionDic(Dictionary<string, HjVersionXmlNode> oldVersionDic, Dictionary<string, HjVersionXmlNode> newVersionDic)
        {
            // Both lists must be given; otherwise nothing is stored and commonList is left
            // unchanged.
            if (oldVersionDic != null && newVersionDic != null)
            {
                this.oldVersionDic = oldVersionDic;
                this.newVersionDic = newVersionDic;
                // commonList is created only in createInstance, so that must run first. Each call
                // appends, so a second call lists the same paths again.
                foreach (var v in newVersionDic.Values)
                {
                    if (v.isFirst&&!v.path.Equals("Fonts/SimHei.unity3d"))
                    {
                        commonList.Add(v.path);
                    }
                }
                // These three UI bundles are always added, whether or not they are marked isFirst.
                commonList.Add("UIResources/child/"+HjCommonChild.LOADING+".unity3d");
                commonList.Add("UIResources/child/" + HjCommonChild.SCREEN_MASK + ".unity3d");
                commonList.Add("UIResources/child/" + HjCommonChild.ITEM_TIPS + ".unity3d");
            }
        }

        /// <summary>
        /// 实例
        /// </summary>
        private static volatile HjAssetManager _instance;

        /// <summary>
        /// 素材资源
        /// </summary>
        private Dictionary<string, HjBaseLoader> _assetsDic = new Dictionary<string, HjBaseLoader>();

        /// <summary>
        /// 最大加载数量
        /// </summary>
        private int _maxLoaderCount = 1;

        /// <summary>
        /// 正在加载数量
        /// </summary>
        private int _currentLoaderCount = 0;

        /// <summary>
        /// 等待加载的素材
        /// </summary>
        private List<HjBaseLoader> _waitList = new List<HjBaseLoader>();

        /// <summary>
        /// 当前Loader
        /// </summary>
        public HjBaseLoader currentLoader { get; private set; }
       
        /// <summary>
        /// 创建资源管理类
        /// </summary>
        /// <returns></returns>
        public static void createInstance()
        {
			// Needs a GameObject named "UI" in the scene. Instance stays null until this runs.
			if (_instance == null){
                GameObject go = GameObject.Find("UI");
                _instance = go.AddComponent<HjAssetManager>();
                _instance.commonList = new List<string>();
            }
            
        }

        /// <summary>
        /// 实例
        /// </summary>
        public static HjAssetManager Instance
        {
            get
            {
                return _instance;
            }
        }


        /// <summary>
        /// 加载素材
        /// </summary>
        /// <param name="path"></param>
        /// <param name="callBack"></param>
        /// <param name="immediately">是否立即加载</param>
        public HjBaseLoader loadAsset(string path, string fileName, LoadAssetFinish callBack = null, AssetType type = AssetType.ASSET_BUNDLE
            , bool immediately = false, bool unload = false,LoadAssetFinish failCallBack=null,bool storeLocal=false)
        {
            // This string is the cache key, so the same file reached through different roots gets
            // separate loaders.
            string url = path + fileName;
            //是否存在
            if (_assetsDic.ContainsKey(url))
            {
                HjBaseLoader loader = _assetsDic[url];
                //如果存在素材，没加载完等待，加载完返回
                if (callBack != null || failCallBack != null)
                {
                    if (loader.state == HjDownLoadState.Loaded || loader.state == HjDownLoadState.Stored)
                    {
                        if (callBack != null)
                        {
                            callBack(loader);
                        }
                    }
                    else if (loader.state == HjDownLoadState.LoadFailure || loader.state == HjDownLoadState.StoreFailure)
                    {
                        // The failed entry is dropped so the next request builds a new loader.
                        // This call still returns the failed one.
                        _assetsDic.Remove(url);
                        if (failCallBack != null)
                        {
                            failCallBack(loader);
                        }
                    }
                    else
                    {
                        // Still loading: both callbacks are attached.
                        loader.assetFinishCallback += callBack;
                        loader.assetFailCallback += failedForGood(failCallBack);
                    }
                }
                return loader;
            }
            //初始化素材
            switch (type)
            {
                case AssetType.ASSET_BUNDLE:
                    _assetsDic[url] = new HjWwwLoader(path, fileName,storeLocal,unload);
                    break;
                case AssetType.RESOURCES:
                    _assetsDic[url] = new HjResourcesLoader(path, fileName);
                    break;
                case AssetType.EFFECT:
                    _assetsDic[url] = new HjEffectLoader(path, fileName);
                    break;
            }
            // An AssetType outside these three cases adds no entry, and this lookup throws.
            currentLoader = _assetsDic[url];

            if (callBack != null)
            {
                currentLoader.assetFinishCallback += callBack;
            }
            if (failCallBack != null)
            {
                currentLoader.assetFailCallback += failedForGood(failCallBack);
            }
            //是否立即加载
            if (type == AssetType.RESOURCES)
            {

                // These loaders' loadAsset has no yield, so calling it runs the whole load now and
                // fires the callbacks before returning.
                currentLoader.loadAsset();
            }
            else if (type == AssetType.EFFECT)
            {
                currentLoader.loadAsset();
            }
            else if (immediately)
            {
                // Immediate bundle loads skip the queue and are not counted against
                // _maxLoaderCount.
                StartCoroutine(currentLoader.loadAsset());
            }
            else
            {
                // Added after the caller's callbacks, so in the multicast call the caller's
                // handlers run before the queue moves on. loadFailAsset goes first instead, so a
                // retry has started before the caller's fail callbacks are asked.
                currentLoader.assetFinishCallback += loadNextAsset;
                currentLoader.assetFailCallback = new LoadAssetFinish(loadFailAsset) + currentLoader.assetFailCallback;
                _waitList.Add(currentLoader);
                // Starts this loader now only if a slot is free; otherwise it waits in _waitList
                // in request order.
                loadNextAsset(null);
            }
            return currentLoader;

        }

        /// <summary>
        /// Calls failCallBack only when the load has failed for good, not while a retry loads it
        /// again.
        /// </summary>
        private static LoadAssetFinish failedForGood(LoadAssetFinish failCallBack)
        {
            return delegate(HjBaseLoader loader)
            {
                if (failCallBack != null && loader.state == HjDownLoadState.LoadFailure)
                {
                    failCallBack(loader);
                }
            };
        }

        /// <summary>
        /// 加载Bundle
        /// </summary>
        /// <param name="path"></param>
        /// <param name="fileName"></param>
        /// <param name="callBack"></param>
        /// <param name="immediately"></param>
        /// <param name="unload"></param>
        /// <returns></returns>
        public HjWwwLoader loadAssetBundle(string path, string fileName, LoadAssetFinish callBack = null, bool immediately = false, bool unload = false,LoadAssetFinish failCallBack=null)
        {
            string url = path + fileName;
           
            if (oldVersionDic != null && newVersionDic != null)
            {
                // Use the downloaded copy when the bundle is new or its md5 changed; the url must
                // then exist in newVersionDic. Example: "a.unity3d" with old md5 X and new md5 Y
                // loads persistentDataPath + "a.unity3d".
                if (!oldVersionDic.ContainsKey(url) || !oldVersionDic[url].md5.Equals(newVersionDic[url].md5))
                {
                    return loadAsset(HjFilePath.persistentDataPath, url, callBack, AssetType.ASSET_BUNDLE, immediately,unload,failCallBack,false) as HjWwwLoader;
                }
            }
            // Without both version lists, bundles always come from dataPath.
            return loadAsset(HjFilePath.dataPath, url, callBack, AssetType.ASSET_BUNDLE, immediately,unload,failCallBack,false) as HjWwwLoader;
        }

        /// <summary>
        /// 更新Bundle
        /// </summary>
        /// <param name="path"></param>
        /// <param name="fileName"></param>
        /// <param name="callBack"></param>
        /// <param name="immediately"></param>
        /// <param name="unload"></param>
        /// <returns></returns>
        public HjWwwLoader updateAssetBundle(string path, string fileName, LoadAssetFinish callBack = null, bool immediately = false, bool unload = false, LoadAssetFinish failCallBack = null,bool storeLocal=false)
        {
            return loadAsset(path, fileName, callBack, AssetType.ASSET_BUNDLE, immediately, unload, failCallBack,storeLocal) as HjWwwLoader;
        }

        /// <summary>
        /// 加载资源
        /// </summary>
        /// <param name="path"></param>
        /// <param name="fileName"></param>
        /// <param name="callBack"></param>
        /// <returns></returns>
        public HjResourcesLoader loadResources(string path, string fileName, LoadAssetFinish callBack = null)
        {
            return loadAsset(path, fileName, callBack, AssetType.RESOURCES) as HjResourcesLoader;
        }

        /// <summary>
        /// 加载失败，重试或加载下一个素材
        /// </summary>
        /// <param name="loader"></param>
        private void loadFailAsset(HjBaseLoader loader)
        {
            // A retry keeps its slot because _currentLoaderCount is not lowered. With tryLoadNum
            // 3, a bundle gets up to four attempts.
            if(loader.tryLoadNum>0){
                loader.tryLoadNum--;
                StartCoroutine(loader.loadAsset());
                loadNextAsset(null);
            }else{
                // Out of retries: clearing the fail delegate removes this handler and the
                // caller's, then the slot is freed; the caller's still run for this failure.
                loader.assetFailCallback = null;
                loadNextAsset(loader);
            }
           
        }

        /// <summary>
        /// 加载下一个素材
        /// </summary>
        /// <param name="loader"></param>
        private void loadNextAsset(HjBaseLoader loader)
        {
            if (loader != null)
            {
                // A non-null loader means a running load ended, so its slot is returned.
                _currentLoaderCount--;
            }
            if (_waitList.Count > 0 && _currentLoaderCount < _maxLoaderCount)
            {
                HjBaseLoader l = _waitList[0];
                StartCoroutine(l.loadAsset());
                _waitList.RemoveAt(0);
                _currentLoaderCount++;
                // Recurses until the queue is empty or every slot is taken; with _maxLoaderCount
                // 1, only one queued bundle loads at a time.
                this.loadNextAsset(null);
            }
        }

        /// <summary>
        /// 释放素材
        /// </summary>
        /// <param name="path"></param>
        /// <param name="fileName"></param>
        /// <param name="type"></param>
        /// <param name="unload"></param>
        public void unloadAsset(string path, string fileName, AssetType type = AssetType.ASSET_BUNDLE, bool unload = false)
        {
            string url = path + fileName;
            // The url as given, for a bundle cached under another root such as serverPathRoot.
            unloadAssetByUrl(url, type, unload);
            // Strip either root and then try both, because loadAssetBundle may have cached the
            // bundle under either one. Example: dataPath + "a.unity3d" releases dataPath +
            // "a.unity3d" and persistentDataPath + "a.unity3d".
            url = url.Replace(HjFilePath.dataPath, string.Empty).Replace(HjFilePath.persistentDataPath, string.Empty);
            unloadAssetByUrl(HjFilePath.dataPath + url, type, unload);
            unloadAssetByUrl(HjFilePath.persistentDataPath + url, type, unload);
        }


        /// <summary>
        /// 释放素材
        /// </summary>
        /// <param name="url"></param>
        /// <param name="type"></param>
        /// <param name="unload"></param>
        public void unloadAssetByUrl(string url, AssetType type = AssetType.ASSET_BUNDLE, bool unload = false)
        {
            HjDebugUtil.Log("释放：" + url);
            //释放素材
            if (_assetsDic.ContainsKey(url))
            {
                // Only bundle loaders holding a loaded bundle are released. Resources and effect
                // entries are left in place.
                HjWwwLoader loader = _assetsDic[url] as HjWwwLoader;
                if (loader != null&&loader.assetBundle!=null)
                {
                    // Unload(true) also destroys objects loaded from the bundle, and only then is
                    // the entry removed. After Unload(false) the entry stays, so later requests
                    // for this url return this loader.
                    loader.assetBundle.Unload(unload);
                    //彻底释放
                    if (unload)
                    {
                        _assetsDic.Remove(url);
                        HjDebugUtil.Log("素材彻底释放：" + url);
                    }
                    else//释放
                    {
                        HjDebugUtil.Log("素材一般释放：" + url);
                    }
                }
            }
        }
    }
}
