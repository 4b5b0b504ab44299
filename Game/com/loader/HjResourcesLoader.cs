/*
 * Synchronously loads a Resources object named by path plus file name, sets the state to Loaded
 * and hands the loader to its finish delegate.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace com.loader
{
    #region HjResourcesLoader

    /// <summary>
    /// 资源加载
    /// </summary>
    public class HjResourcesLoader : HjBaseLoader
    {
        public HjResourcesLoader(string path, string fileName)
            : base(path, fileName)
        {
        }

        /// <summary>
        /// 资源
        /// </summary>
        public UnityEngine.Object content { get; private set; }

        /// <summary>
        /// 加载资源
        /// </summary>
        /// <returns></returns>
        public override IEnumerator loadAsset()
        {
            content = Resources.Load<UnityEngine.Object>(getUrl());
            HjDebugUtil.Log("加载素材：" + getUrl()+":::::::::::::"+content);
            state = HjDownLoadState.Loaded;
            if (assetFinishCallback != null)
            {
                assetFinishCallback(this);
            }
            // Cleared after the call, so running loadAsset again does not rerun handlers already
            // called.
            this.assetFinishCallback = null;
            // Null instead of an enumerator; the manager invokes it without StartCoroutine.
            return null;
        }


    }

    #endregion
}
