/*
 * Snapshots a sibling ParticleSystem's duration and start settings in Awake, keeping the values as
 * configured when the object awakes; without a ParticleSystem every field keeps its default.
 */
using UnityEngine;

public class HjParticleSystemParams : MonoBehaviour {

	public float	Original_Duration;

	public float	Original_StartDelay;
	public float	Original_StartLifetime;
	public float	Original_StartSpeed;
	public float	Original_StartSize;
	public float	Original_StartRotation;
	
	public Color	Original_StartColor;

	//========================================
	void Awake()
	{
		ParticleSystem ps = gameObject.GetComponent<ParticleSystem>();
		if( ps == null ) return;
		Original_Duration = ps.duration;
		Original_StartColor = ps.startColor;
		Original_StartDelay = ps.startDelay;
		Original_StartLifetime = ps.startLifetime;
		Original_StartSpeed = ps.startSpeed;
		Original_StartSize = ps.startSize;
		Original_StartRotation = ps.startRotation;
	}
}
