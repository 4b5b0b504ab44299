using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Keeps the shaders of the shader bundle, taken in one a frame.
/// </summary>
public class HjShaderManager
{
    /// <summary>
    /// loadAll waits while it is set.
    /// </summary>
    public static bool isPause = false;

    private static AssetBundle _assetBundle;
    private static List<UnityEngine.Object> _shaders = new List<UnityEngine.Object>();

    public static void setAssetBundle(AssetBundle ab)
    {
        _assetBundle = ab;
    }

    /// <summary>
    /// 逐帧加载所有shader
    /// </summary>
    public static IEnumerator loadAll()
    {
        foreach (UnityEngine.Object shader in _assetBundle.LoadAll())
        {
            while (isPause)
            {
                yield return null;
            }
            _shaders.Add(shader);
            yield return null;
        }
    }
}
