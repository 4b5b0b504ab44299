/*
 * Effect component that destroys its whole game object as soon as it wakes.
 */
using UnityEngine;

public class NcDontActive : NcEffectBehaviour
{
	
	void Awake ()
	{
		Destroy(this.gameObject);
	}

	void OnEnable()
	{
	}

}
