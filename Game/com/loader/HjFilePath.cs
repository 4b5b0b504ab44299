using UnityEngine;

namespace com.loader
{
    /// <summary>
    /// Where the loader finds its files: the shipped data, the saved updates and the game's server.
    /// </summary>
    public class HjFilePath
    {
        /// <summary>
        /// 包内素材地址
        /// </summary>
        public static string dataPath
        {
            get { return "file:///" + Application.streamingAssetsPath + "/"; }
        }

        /// <summary>
        /// 本地更新素材地址
        /// </summary>
        public static string persistentDataPath
        {
            get { return "file:///" + Application.persistentDataPath + "/"; }
        }

        /// <summary>
        /// The game's server; a setting, on this machine unless set.
        /// </summary>
        public static string serverPathRoot = "http://localhost:8765/";

        /// <summary>
        /// 服务器素材版本目录，如 "2/"
        /// </summary>
        public static string version = string.Empty;

        /// <summary>
        /// 服务器当前版本素材地址
        /// </summary>
        public static string serverPath
        {
            get { return serverPathRoot + version; }
        }

        public static string gameVersionPath = "Config/GameVersion.unity3d";
        public static string loadingTipsPath = "Config/LoadingTips.unity3d";
        public static string serverListVersionPath = "Config/ServerList.unity3d";
        public static string noticeVersionPath = "Config/Notice.unity3d";
        public static string assetsListPath = "Config/AssetsList.unity3d";
        public static string assetsListXmlPath = "Config/AssetsList.xml";

        /// <summary>
        /// SD卡路径
        /// </summary>
        public static string SDCardPath;

        /// <summary>
        /// loading提示，提示文件加载前使用
        /// </summary>
        public static string[] GAME_LOADING_TIPS = new string[] { "正在加载，请稍候" };

        public static int GAME_LOADING_TIPS_INDEX = 0;
    }
}
