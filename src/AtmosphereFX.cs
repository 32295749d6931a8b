/*
 * Publishes two values to all shaders: an orthographic projection turned to face the camera, as
 * _LightProj0, and the camera's direction from the origin, as _CameraProj. Start caches transforms
 * and builds the projection. LateUpdate builds a camera-facing basis in the object's local space,
 * makes it orthogonal and multiplies it in. FixedUpdate spins the object by a small fixed rotation
 * each physics step, which changes that basis.
 */
using UnityEngine;

public class AtmosphereFX : MonoBehaviour
{
	private Quaternion	m_qRotation;
	private Matrix4x4	m_mtxProjection;

	private Transform	m_camera;
	private Transform	m_transform;

	void Start()
	{
		m_qRotation = Quaternion.Euler( 0.01f, 0.08f, 0.05f );

		Projector projector = (Projector) GetComponent( typeof(Projector) );
		if ( projector )
		{
			m_mtxProjection = projector.material.GetMatrix( "_Projector" );
			Shader.SetGlobalMatrix( "_LightProj0", m_mtxProjection );
			projector.enabled = false;
		}


		const float fHeight = 35.4525f;
		const float fWidth	= 35.4525f;
		const float fFar	= 40;
		// The box is off-centre: x and y span about -53.18 to 17.73, and depth spans -40 to 40.
		m_mtxProjection = Matrix4x4.Ortho( -1.5f*fWidth, 0.5f*fWidth, -1.5f*fHeight, 0.5f*fHeight, -fFar,  fFar );

		m_camera		= Camera.main.transform;
		m_transform		= transform;
	}

	void LateUpdate()
	{
		Matrix4x4 mtxBillboard		= Matrix4x4.identity;
		
		Quaternion qInv				= Quaternion.Inverse( transform.rotation );
		
		Vector3 vForward			= ( qInv * Vector3.Normalize( m_transform.position - m_camera.transform.position ) );
		Vector3 vUp					= qInv * m_camera.transform.up;
		Vector3 vRight				= Vector3.Cross( vUp, vForward );

	    // Up is derived again from forward and right, so the three rows are mutually
	    // perpendicular.
	    vUp = Vector3.Cross( vForward, vRight );

	    mtxBillboard.SetRow( 0, vRight );
	    mtxBillboard.SetRow( 1, vUp );
	    mtxBillboard.SetRow( 2, vForward );

		Shader.SetGlobalMatrix( "_LightProj0", m_mtxProjection * mtxBillboard );
		Shader.SetGlobalVector( "_CameraProj", m_camera.transform.position.normalized );
	}

	void FixedUpdate()
	{
		transform.rotation *= m_qRotation;
    }
}
