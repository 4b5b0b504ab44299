/*
 * Effect component that forwards speed changes and activation to a linked object, attached through
 * Create.
 */
using UnityEngine;

public class NcDetachObject : NcEffectBehaviour
{
	public GameObject	m_LinkGameObject;

	public static NcDetachObject Create(GameObject parentObj, GameObject linkObject)
	{
		NcDetachObject component = parentObj.AddComponent<NcDetachObject>();
		component.m_LinkGameObject = linkObject;
		return	component;
	}

	public override void OnUpdateEffectSpeed (float fSpeedRate, bool bRuntime)
	{
		// Only runtime speed changes reach the linked object; other calls do nothing.
		if (bRuntime == true)
		{
			NsEffectManager.AdjustSpeedRuntime(m_LinkGameObject, fSpeedRate);
		}
	}

	public override void OnSetActiveRecursively (bool bActive)
	{
		if (m_LinkGameObject != null)
			NsEffectManager.SetActiveRecursively(m_LinkGameObject, bActive);
	}
}
