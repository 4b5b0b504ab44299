/*
 * Keeps one lazily created object that broadcasts UI events, named by the string constants below,
 * to every registered callback. Handlers are added and removed, and notifyUIOperationOccured
 * invokes each with the GameObject and event name.
 */
using UnityEngine;
public class NGUIGlobalEvent
{
	#region Define
	public const string ONCLICK = "OnClick";
	public const string ONPRESS = "OnPress";
	public const string ONDRAGOUT = "OnDragOut";
	public const string ONDRAGEND = "OnDragEnd";
	public const string ONDRAGSTART = "OnDragStart";
	public const string ONDRAGOVER = "OnDragOver";
	public const string ONSELECT = "OnSelect";
	public const string ONHOVER = "OnHover";
	public const string ONDROP = "OnDrop";
	public const string ONDOUBLECLICK = "OnDoubleClick";
	public const string ONTOOLTIP = "OnTooltip";
	#endregion
	public delegate void Callback(GameObject go, string eventType);
	
	private static NGUIGlobalEvent _instance;
	
	private Callback notifyCallback;
	
	/// <summary>
	/// Private, so the only instance is the one Instance creates.
	/// </summary>
	private NGUIGlobalEvent ()
	{
		
	}
	
	public static NGUIGlobalEvent Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new NGUIGlobalEvent ();
			}
			return _instance;
		}
	}
	
	public void addAnyUIOperationCallback(Callback callback)
	{
		if (notifyCallback == null)
		{
			notifyCallback = callback;
		}
		else
		{
			// Both branches give the same result, since combining null with a delegate yields that
			// delegate.
			notifyCallback += callback;
		}
	}
	
	public void removeAnyUIOperationCallback(Callback callback)
	{
		if (notifyCallback != null)
		{
			// Removing an unregistered handler changes nothing; removing the last one leaves the
			// field null.
			notifyCallback -= callback;
		}
	}
	
	/// <summary>
	/// 当有界面操作发生时通知所有已注册的回调。
	/// </summary>
	public void notifyUIOperationOccured(GameObject go, string eventType)
	{
		// With no handlers the field is null, and invoking it would throw.
		if (notifyCallback != null)
		{
			notifyCallback(go, eventType);
		}
	}
}
