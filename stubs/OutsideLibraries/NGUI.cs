// Replaces the NGUI library (own code written from its callers): widgets, labels, progress bar,
// root, camera resize event, click listener and the helpers the scripts call.
using UnityEngine;

/// <summary>A rectangle of the UI with a size and a colour.</summary>
public class UIWidget : MonoBehaviour
{
    public int width = 100;
    public int height = 100;
    public Color color = Color.white;
}

public class UISprite : UIWidget
{
}

public class UILabel : UIWidget
{
    public string text = "";
    public UIFont bitmapFont;
}

public class UIFont : MonoBehaviour
{
}

public class UIAtlas : MonoBehaviour
{
}

public class UIProgressBar : MonoBehaviour
{
    float _value;

    /// <summary>Kept within 0..1.</summary>
    public float value
    {
        get { return _value; }
        set { _value = value < 0 ? 0 : value > 1 ? 1 : value; }
    }
}

/// <summary>Scales the UI to a fixed height on every screen.</summary>
public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;

    /// <summary>UI pixels per screen pixel.</summary>
    public float pixelSizeAdjustment
    {
        get { return (float)manualHeight / Screen.height; }
    }
}

/// <summary>The UI's camera: tells when the screen's size changes.</summary>
public class UICamera : MonoBehaviour
{
    public delegate void OnScreenResize();

    public static OnScreenResize onScreenResize;

    int _width;
    int _height;

    void Awake()
    {
        _width = Screen.width;
        _height = Screen.height;
    }

    void Update()
    {
        if (_width != Screen.width || _height != Screen.height)
        {
            _width = Screen.width;
            _height = Screen.height;
            if (onScreenResize != null)
            {
                onScreenResize();
            }
        }
    }
}

/// <summary>Turns the click that NGUI's camera sends (an OnClick message) into a callback.</summary>
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        return listener != null ? listener : go.AddComponent<UIEventListener>();
    }

    void OnClick()
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }
}

public static class NGUITools
{
    /// <summary>An instance of prefab under parent, at local position zero.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)Object.Instantiate(prefab);
        go.transform.parent = parent.transform;
        go.transform.localPosition = Vector3.zero;
        return go;
    }

    /// <summary>The first T on go or on one of its parents.</summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
        {
            T found = t.GetComponent<T>();
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}
