/*
 * Places a box trigger along the arc between two points on a sphere and reports hits from layer-15
 * objects to the hit object and to the wall's parent. Resize positions and sizes the box; Clear
 * moves it to the origin and stops hit reports.
 */
using UnityEngine;

public class Wall : MonoBehaviour
{
    private bool				m_bDisableCollision			= false;
    private Vector3				m_vSize						= Vector3.zero;
    private BoxCollider			m_Collider;

	void Start()
	{
        collider.active = false;
	}

	public void Resize( Vector3 vPos1, Vector3 vPos2, float fRadius )
	{
        // Slerp also interpolates length: (50,0,0) and (0,50,0) give about (35.36, 35.36, 0), with
        // a wall 70.71 long.
        Vector3 vPosition       = Vector3.Slerp( vPos1, vPos2, 0.5f );
        Vector3 vUp             = Vector3.Normalize( vPosition );
        
        transform.position      = vPosition;
        // Forward runs along the chord, and up points away from the sphere center.
        transform.rotation      = Quaternion.LookRotation( Vector3.Normalize( vPos2 - vPos1 ), vUp );
        
        m_vSize.x               = 3;
        m_vSize.y               = 10;
        m_vSize.z               = Vector3.Distance( vPos1, vPos2 );
        
        m_Collider              = (BoxCollider)collider;
        m_Collider.size         = m_vSize;
        m_bDisableCollision     = false;
	}
	
	public void Clear()
	{
        transform.position      = Vector3.zero;
        transform.rotation      = Quaternion.identity;
        
        m_Collider              = (BoxCollider)collider;
        m_Collider.size         = m_vSize;
        
        m_bDisableCollision     = true;
	}

    void OnTriggerEnter( Collider col )
    {
        // Only layer 15 reacts, and not after Clear. The hit object receives the wall's right
        // axis, which is perpendicular to the wall. No receiver is required.
        if( col.gameObject.layer == 15 && !m_bDisableCollision )
        {
            // The wall needs a parent object here.
            transform.parent.gameObject.SendMessage( "PlayHitSFX", SendMessageOptions.DontRequireReceiver );
            col.gameObject.SendMessage( "HitWall", transform.right, SendMessageOptions.DontRequireReceiver );
        }
    }
}
