/*
 * Keeps the widget's starting aspect ratio, stretching it to screen width at start and on each
 * resize when the screen is narrower than that ratio.
 */
using UnityEngine;

public class UIBg : MonoBehaviour
{
	UIWidget _widget;
	Vector2 _wh;
	UIRoot _root;

	// Use this for initialization
	void Start ()
	{
		_widget = this.gameObject.GetComponent<UIWidget>();
		// Taken once before any resize, so later resizes reuse the original ratio.
		_wh = new Vector2(_widget.width, _widget.height);
		_root = NGUITools.FindInParents<UIRoot>(this.gameObject);
		UICamera.onScreenResize += ScreenSizeChanged;

		UpdateScreenSize();
	}

	void OnDestroy ()
	{
		UICamera.onScreenResize -= ScreenSizeChanged;
	}

	void ScreenSizeChanged()
	{
		UpdateScreenSize();
	}

	void UpdateScreenSize()
	{
		float scale = 1;

		if(_root != null)
		{
			scale = _root.pixelSizeAdjustment;
		}

		float newWidth = (_wh.x / _wh.y) * Screen.height;
		float newHeight = (_wh.y / _wh.x) * Screen.width;

		// For 1280x720 on 800x600, newWidth is 1066.7, over 800, so the size becomes 800x450 times
		// scale. Wider screens leave it unchanged.
		if(newWidth > Screen.width)
		{
			_widget.width = (int)((_wh.x / _wh.y) * newHeight * scale);
			_widget.height = (int)(newHeight * scale);
		}
	}
}
