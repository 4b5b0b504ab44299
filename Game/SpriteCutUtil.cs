/*
 * Switches colour channels on a UISprite: green goes to 0 or 1 for cut, blue to 0 or 1 for circle,
 * and null sprites are ignored. It also lazily builds a shared list of four atlas names.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteCutUtil : MonoBehaviour {
	/// <summary>
	/// Every caller shares this one list, so any changes to it persist.
	/// </summary>
	private static List<string> _nameList;
	public static List<string> nameList
	{
		get
		{ 			
			if(_nameList == null)
			{
				_nameList = new List<string>();
				_nameList.Add("ItemAtlas_1");
				_nameList.Add("ItemAtlas_2");
				_nameList.Add("ItemAtlas_3");
				_nameList.Add("WeaponItem");
			}
			return _nameList;
		}
	}

	public static void setCut(UISprite sp)
	{
		if(sp == null)
		{
			return;
		}
		Color c = sp.color;
        // Only green changes, so red, blue and alpha are kept.
        c.g = 0;
		sp.color = c;
	}

	public static void resetCut(UISprite sp)
	{
		if(sp == null)
		{
			return;
		}
		Color c = sp.color;
        c.g = 1f;
        sp.color = c;
	}

	public static void setCutCircle(UISprite sp)
	{
		if(sp == null)
		{
			return;
		}
		Color c = sp.color;
        // Blue is separate from green, so both states can be on together.
        c.b = 0;
		sp.color = c;
	}
	
	public static void resetCutCircle(UISprite sp)
	{
		if(sp == null)
		{
			return;
		}
		Color c = sp.color;
        c.b = 1f;
		sp.color = c;
	}
}
