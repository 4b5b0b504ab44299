/*
 * Loads an object from Resources synchronously at getUrl, marks the loader Loaded, then runs and
 * clears the finish delegate so those handlers fire once.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace com.loader
{
    #region HjEffectLoader

    /// <summary>
    /// 资源加载
    /// </summary>
    public class HjEffectLoader : HjBaseLoader
    {
        public HjEffectLoader(string path, string fileName)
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
            HjDebugUtil.Log("加载素材：" + getUrl() + ":::::::::::::" + content);
            state = HjDownLoadState.Loaded;
            if (assetFinishCallback != null)
            {
                assetFinishCallback(this);
            }
            this.assetFinishCallback = null;
            // Returns no enumerator, so the manager calls this directly instead of starting a
            // coroutine; the work is already done.
            return null;
        }


    }

    #endregion
}
