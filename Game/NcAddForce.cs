/*
 * Pushes its rigidbody once on Start with m_AddForce plus a per-axis random offset within plus or
 * minus m_RandomRange, using the chosen force mode.
 */
using UnityEngine;


[ExecuteInEditMode]
public class NcAddForce : NcEffectBehaviour
{
	public ForceMode	m_ForceMode;
	public Vector3 		m_AddForce = new Vector3( 0, 300, 0 );
	public Vector3		m_RandomRange = new Vector3( 100.0f, 100.0f, 100.0f );

	void Start()
	{		
		if( enabled == false ) return;
		
		AddForce();
	}
	
	void AddForce()
	{
		if( this.rigidbody != null )
		{
			// With the defaults, y lies between 200 and 400, and x and z between -100 and 100.
			Vector3 add = new Vector3( Random.Range( -m_RandomRange.x, m_RandomRange.x )+m_AddForce.x,
								Random.Range( -m_RandomRange.y, m_RandomRange.y )+m_AddForce.y, 
								Random.Range( -m_RandomRange.z, m_RandomRange.z )+m_AddForce.z );
			this.rigidbody.AddForce( add, m_ForceMode );
		}
	}	
}
