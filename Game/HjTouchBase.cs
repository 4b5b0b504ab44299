/*
 * Tracks the current touches each frame and plays a finger-touch effect where a finger is first
 * seen. createInstance must run first: it attaches this component to the object named UI, caches
 * the cameras, and caches and hides the FingerTouch effect. Update rebuilds TOUCH_LIST from Input,
 * reusing HjTouch objects by finger id. showFingerTouch then uses TOUCH_LIST_ID to start the
 * effect once per finger and schedules animOver to hide it.
 */
using UnityEngine;
using System.Collections.Generic;

public class HjTouchBase : MonoBehaviour
{
	static public GameObject UI;
	static public Camera camera;
	static public Camera sceneCamera;

	static public GameObject FingerTouch;
	static public Animator Anim;
	static public UvAnimation uvAnim;

	public static List<HjTouch> TOUCH_LIST = new List<HjTouch>();
	public static List<int > TOUCH_LIST_ID = new List<int >();

	public static int sid;

	public static void createInstance()
	{
		if (UI == null && GameObject.Find("UI") != null)
		{
            UI = GameObject.Find("UI");
			UI.AddComponent<HjTouchBase>();
			camera = UI.GetComponentInChildren<Camera>();
			sceneCamera = GameObject.Find("sceneCamera").GetComponent<Camera>();
		}

		if (FingerTouch == null && GameObject.Find("FingerTouch") != null)
		{
			FingerTouch = GameObject.Find("FingerTouch");
			uvAnim =  FingerTouch.GetComponentInChildren<UvAnimation>();
			Anim =  FingerTouch.GetComponentInChildren<Animator>();
            FingerTouch.SetActive(false);
		}
	}

	

	void Update()
	{
		// Holds last frame's touches; each matched one is moved out, and unmatched leftovers are
		// dropped with this list.
		List<HjTouch> list = new List<HjTouch>();
		list.AddRange(TOUCH_LIST);
		TOUCH_LIST.Clear();

		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch t = Input.GetTouch(i);
			bool isNew = false;
			foreach (HjTouch item in list)
			{
				if (t.fingerId == item.fingerId)
				{
					item.initTouch(t);
					TOUCH_LIST.Add(item);
					list.Remove(item);
					// True means an existing entry was reused; false makes a new HjTouch below.
					isNew = true;
					break;
				}
			}

			if (!isNew)
			{
				HjTouch n = new HjTouch(false);
				n.startPos = t.position;
				n.initTouch(t);
				TOUCH_LIST.Add(n);
			}
		}

		showFingerTouch();
	}

	void showFingerTouch()
	{
		if (TOUCH_LIST.Count > 0)
		{
			for (int i = 0; i < TOUCH_LIST.Count; i++) 
			{
				if (TOUCH_LIST_ID.IndexOf(TOUCH_LIST[i].fingerId) == -1)
				{
					FingerTouch.transform.position = new Vector3(TOUCH_LIST[i].worldPoint.x,TOUCH_LIST[i].worldPoint.y,FingerTouch.transform.position.z);
					FingerTouch.SetActive(true);
					Anim.Play(0);
					uvAnim.reset();

					// Only the latest waitForFrames id is kept in sid; the earlier one is passed
					// to clearFrameInterval first.
					HjGlobalFrameManager.GetInstance().clearFrameInterval(sid);
					sid = HjGlobalFrameManager.GetInstance().waitForFrames(animOver,20);

					TOUCH_LIST_ID.Add(TOUCH_LIST[i].fingerId);
				}else if(TOUCH_LIST[i].phase == TouchPhase.Ended || TOUCH_LIST[i].phase == TouchPhase.Canceled)
				{
					// Removing ended or canceled fingers lets a later touch with the same id play
					// the effect again.
					TOUCH_LIST_ID.Remove(TOUCH_LIST[i].fingerId);
				}
			}
		}
	}

	void animOver(FrameObject fo)
	{
		Anim.StopPlayback();
		FingerTouch.SetActive(false);
	}
}
