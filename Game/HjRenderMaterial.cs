/*
 * Shows a chosen subset of the renderer's materials, picked by a decimal mask in matState where
 * each digit stands for one material. init copies the full material list once, and refresh runs it
 * on first use. refresh runs every frame and from updateStateNow, and rebuilds the array only when
 * the mask changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class HjRenderMaterial : MonoBehaviour {
	public float matState = 0;
	private float _curMatState = 0;


	//数値表現上の材質数
	private float _maxMatNum = 0;
	private List<Material> _matAllList = null;

	void Update () {
		refresh();

	}

	/// <summary>
	/// Cleared by init, so the full list is captured once.
	/// </summary>
	private bool isFirst = true;

	public void init () {
		isFirst = false;
		_matAllList = new List<Material>(renderer.materials);
		foreach (Material mat in _matAllList) {
			HjDebugUtil.Log("材质:"+mat.name, HjDebugUtil.FILTER_MODULE);
		}

		_maxMatNum = _matAllList.Count;
		HjDebugUtil.Log("材质数:"+_maxMatNum, HjDebugUtil.FILTER_MODULE);

		//最大材質状態
		float n = 0;
		// One '1' digit per material, so three materials give 111 and all start shown; a state
		// requested before this first run is kept, and refresh then shows it.
		for (int i = (int)_maxMatNum -1 ; i >= 0; i--) {
			n += Mathf.Pow(10,i);
		}
		if (matState == _curMatState) {
			matState = n;
		}
		_curMatState = n;
	}

	private void refresh(){
		if (isFirst) {
			init();
		}
		//状態が変わったときだけ処理してあげる
		if (matState != _curMatState) {
			_curMatState = matState;
			HjDebugUtil.Log("RenderMaterial当前状态:"+_curMatState, HjDebugUtil.FILTER_MODULE);
			List<Material> _matRefreshList = new List<Material>();
			// The fraction is truncated, and any digit other than '1' hides its material.
			string matStateStr = ((int)(matState)).ToString();
			for (int i = matStateStr.Length - 1; i >= 0; i--) {
				char n = matStateStr[i];
				if (n == '1') {
					// The rightmost digit maps to material 0, so with three materials, 101 keeps
					// materials 0 and 2.
					_matRefreshList.Add(_matAllList[matStateStr.Length - 1 - i]);
				}
			}
			if (renderer)	renderer.materials = _matRefreshList.ToArray();
		}
	}

	/// <summary>
	/// Applies the mask at once instead of waiting for the next Update.
	/// </summary>
	public void updateStateNow(float _matState){
		matState = _matState;
		refresh();
	}

}
