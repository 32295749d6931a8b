/*
 * Slides the object in along its own forward axis from m_fDistance away onto the point where it
 * started, over the landing time. It then runs a second timed stage and destroys itself.
 */
using UnityEngine;

public class SpawnMarkerDown : MonoBehaviour {
	
	public float m_fDistance = 10.0f ;
	public float m_fTimeLanding = 0.3f;
	public float m_fTimeScale = 0.2f;
	public Vector3 m_vScaleTarget;
	
	private Vector3 m_vPositionOnOrbit ;
	private Vector3 m_vLocalPosition;
	private float m_fTimeLeft;
	private float m_fTimeTotal;
	private SpawnMarkerDown_Sequence m_sequence;
	
	// Use this for initialization
	void Start () 
	{
		
		m_fTimeLeft = m_fTimeTotal = m_fTimeLanding ;
		m_vPositionOnOrbit = transform.position;
		RefreshPosition();
	}
	void RefreshPosition()
	{
		float fRatio = m_fTimeLeft / m_fTimeTotal;
		// The offset shrinks linearly. For example, distance 10 with 0.15 of 0.3 s left puts the
		// object 5 units out, and a slightly negative time left puts it just past the start point.
		m_vLocalPosition = Vector3.forward * fRatio * m_fDistance;
		
		transform.position = m_vPositionOnOrbit;
		transform.position += transform.rotation * m_vLocalPosition;
	}	
	void Update()
	{
		if(m_fTimeLeft <= 0.0f)
		{
			m_sequence++;
			
			if(m_sequence == SpawnMarkerDown_Sequence.Scale)
			{
				m_fTimeLeft = m_fTimeTotal = m_fTimeScale ;
				RefreshPosition();
			}
			else
			{
				Destroy(gameObject);
			}
		}
		else
		{
			m_fTimeLeft -= Time.deltaTime;
			RefreshPosition();
		}
	}
	
	

}
