using UnityEngine;

/// <summary>
/// The loader scene's objects, as its scene file holds them: what HjGameLoading and HjTouchBase look up.
/// </summary>
public static class LoaderScene
{
    /// <summary>
    /// Builds the scene and returns the "GameLoading" object, to which the host adds HjGameLoading.
    /// </summary>
    public static GameObject build()
    {
        GameObject ui = new GameObject("UI");
        ui.AddComponent<UIRoot>();
        GameObject uiCamera = child(ui, "Camera");
        uiCamera.AddComponent<Camera>().orthographic = true;
        uiCamera.AddComponent<UICamera>();
        new GameObject("sceneCamera").AddComponent<Camera>();

        GameObject tips = child(ui, "loadingTips");
        label(tips, "tip");
        label(child(child(tips, "win_1"), "btn_1"), "tip");
        GameObject win2 = child(tips, "win_2");
        label(child(win2, "btn_1"), "tip");
        label(child(win2, "btn_2"), "tip");

        GameObject loading = child(ui, "loading_1");
        child(loading, "JiQiRenQ_CH_All");
        child(loading, "progress_bar").AddComponent<UIProgressBar>();
        label(loading, "progress_txt");
        label(loading, "progressValue_txt");
        label(child(loading, "btnRelogin"), "tip");

        GameObject effect = child(child(ui, "FingerTouch"), "effect");
        effect.AddComponent<Animator>();
        effect.AddComponent<Renderer>().material = new Material("FingerTouch");
        effect.AddComponent<UvAnimation>();

        return new GameObject("GameLoading");
    }

    /// <summary>
    /// The label's text while the player can see it, else null.
    /// </summary>
    public static string shown(string path)
    {
        GameObject go = GameObject.Find(path);
        return go == null ? null : go.GetComponent<UILabel>().text;
    }

    static GameObject child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    static void label(GameObject parent, string name)
    {
        child(parent, name).AddComponent<UILabel>();
    }
}
