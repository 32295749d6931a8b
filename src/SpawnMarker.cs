/*
 * Plays a timed marker animation through the Marker_Sequence stages. Each stage sets its own size
 * and spin from the arrays, then blends the size toward the next stage's entry while its time runs
 * out. OnEnable restarts from Start, and reaching End deactivates the object, so enabling it again
 * replays the animation.
 */
using UnityEngine;

public class SpawnMarker : MonoBehaviour
{

	public Transform m_Marker; // droplet
	public float[] m_fTime = new float[6] ;
	public float[] m_fOpaque = new float[6] ;
	public Vector3[] m_vScale = new Vector3[6] ;
	public float[] m_fRotation = new float[6] ;
	public float m_fDownMarkerDelay = 0.5f;
	public Vector3 m_vBaseScale;
	private float m_fDownMarkerDelayCurrent = 0.0f;

	// private
	private float m_fTimeLeft = 0.0f;
	private float m_fRatio = 0.0f;
	private Color m_colorBase;	
	private Vector3 m_vScaleCurrent;
	private Vector3 m_vScaleNext;
	private float m_fTimeLeftTotalInv;
	private Transform m_transform;
	private Quaternion m_qRotation ;
	private Marker_Sequence m_nCurrentSequence = Marker_Sequence.Start;
	public static Transform m_parent;

	void Awake() 
	{
		m_transform = transform; 
		// Captured once, before any stage scale is written, because every stage scale is a
		// multiplier of this original size.
		m_vBaseScale = m_transform.localScale;
	}
	void OnEnable()
	{
		m_nCurrentSequence = Marker_Sequence.Start;
		m_qRotation = Quaternion.identity;
		m_fTimeLeft = m_fTime[(int)m_nCurrentSequence];
		m_fRatio = 0.0f;
		SetValues();
	}
	void SetValues()
	{
		m_fTimeLeft = m_fTime[(int)m_nCurrentSequence];
		m_fRatio = 0.0f;
		m_fDownMarkerDelayCurrent = 0.0f;
		m_transform.localScale = Vector3.Scale(m_vScale[(int)m_nCurrentSequence], m_vBaseScale);
		m_qRotation = Quaternion.Euler(0.0f, 0.0f, m_fRotation[(int)m_nCurrentSequence]);
		// With a zero stage time this is infinite, but the next FixedUpdate sees no time left and
		// moves on before the value is used.
		m_fTimeLeftTotalInv = 1.0f / m_fTime[(int)m_nCurrentSequence];
		m_vScaleCurrent = m_vScale[(int)m_nCurrentSequence];
		// Reads one entry past the current stage, so each array needs an entry for the stage after
		// every stage that comes before End.
		m_vScaleNext = m_vScale[(int)m_nCurrentSequence + 1];
	}
	void FixedUpdate()
	{
		//Sequence
			if((m_fTimeLeft <= 0.0f))
			{
				m_nCurrentSequence++;
				
				if(m_nCurrentSequence >= Marker_Sequence.End)
				{
					gameObject.active = false;
				}
				else
				{
					SetValues();
				}
			}
			else
			{
				
				if(m_nCurrentSequence == Marker_Sequence.FadeIn)
				{
					if(m_fDownMarkerDelayCurrent <= 0.0f)
					{
						m_fDownMarkerDelayCurrent = m_fDownMarkerDelay;
					}
					else
					{
						m_fDownMarkerDelayCurrent -= Time.deltaTime;	
					}
					
				}
				
				
				
				m_fTimeLeft -= Time.deltaTime;
				// The ratio falls from 1 to 0. For example, 0.1 s left of 0.4 s gives 0.25, so the
				// size is a quarter current and three quarters next.
				m_fRatio = m_fTimeLeft * m_fTimeLeftTotalInv;
				m_transform.localScale = Vector3.Scale(m_vScaleCurrent * m_fRatio + m_vScaleNext * (1.0f - m_fRatio),m_vBaseScale);
				// Applied once per fixed step, so m_fRotation is degrees about Z per step, not per
				// second.
				m_transform.rotation *= m_qRotation ;
			}

	}
}
