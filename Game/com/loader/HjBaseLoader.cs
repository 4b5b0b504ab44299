/*
 * Base loader holding a path, a file name, a load state, and the finish and fail delegates;
 * subclasses override loadAsset to do the load and raise the delegates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace com.loader
{
    #region HjBaseLoader

    public class HjBaseLoader
    {

        /// <summary>
        /// Retries left: the manager's fail handler decrements it and reloads while it is above
        /// zero, so 3 allows three retries.
        /// </summary>
        public int tryLoadNum = 3;

        public HjBaseLoader(string path, string fileName)
        {
            this.path = path;
            this.fileName = fileName;
            this.state = HjDownLoadState.Init;
        }

        /// <summary>
        /// 完成回调
        /// </summary>
        public LoadAssetFinish assetFinishCallback { get; set; }
        /// <summary>
        /// 失败回调
        /// </summary>
        public LoadAssetFinish assetFailCallback { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        public string path { get; protected set; }

        /// <summary>
        /// 文件名
        /// </summary>
        public string fileName { get; protected set; }

        /// <summary>
        /// 加载状态
        /// </summary>
        public HjDownLoadState state { get; protected set; }

        public virtual float getProgress()
        {
            // Subclasses without their own progress tracking report a finished load.
            return 1;
        }

        /// <summary>
        /// 加载
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerator loadAsset() { return null; }

        /// <summary>
        /// 获取文件地址
        /// </summary>
        /// <returns></returns>
        public string getUrl()
        {
            // Joined with no separator, so path must end with its own slash, e.g. "UI/" +
            // "a.unity3d".
            return path + fileName;
        }
    }
    #endregion
}
