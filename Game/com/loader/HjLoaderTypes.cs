using System.Xml;
using UnityEngine;

namespace com.loader
{
    /// <summary>
    /// 素材加载完成回调
    /// </summary>
    public delegate void LoadAssetFinish(HjBaseLoader loader);

    /// <summary>
    /// 一组素材加载完成回调
    /// </summary>
    public delegate void LoadFinish();

    /// <summary>
    /// 子对象加载完成回调
    /// </summary>
    public delegate void LoadChildFinish(GameObject child);

    /// <summary>
    /// 带数据的子对象加载完成回调
    /// </summary>
    public delegate void LoadChildDataFinish(GameObject child, object data);

    /// <summary>
    /// 加载状态
    /// </summary>
    public enum HjDownLoadState
    {
        None,
        Init,
        Loading,
        Loaded,
        LoadFailure,
        Stored,
        StoreFailure
    }

    /// <summary>
    /// 素材类型
    /// </summary>
    public enum AssetType
    {
        ASSET_BUNDLE,
        RESOURCES,
        EFFECT
    }

    /// <summary>
    /// One ver element of an assets list: &lt;ver path="" md5="" size="" first=""/&gt;.
    /// </summary>
    public class HjVersionXmlNode
    {
        public string path;
        public string md5;
        public int size;
        public bool isFirst;
        public XmlElement element;
    }
}
