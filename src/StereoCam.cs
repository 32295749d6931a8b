/*
 * Start caps culling at 45 units on a few layers and caches the scene server; each pre-render then
 * sets the global LOD for this eye.
 */
using UnityEngine;

public class StereoCam : MonoBehaviour {
	
	private		CameraScrolling			m_CameraMain;
	private		SceneServer				m_sceneServer;
	
	public	RenderTexture	m_renderTexture;
	public	Transform		m_transform;
	
	public	bool			bLeftEye = true;			// true = left eye, false = right eye
	public	static	int		m_nColorMode = 0;
	
	void	Awake()
	{
		m_transform			= transform;
	}
	
	void Start()
	{
		// layerCullDistances returns a copy, so the edited array must be assigned back.
		float [] distances 						= camera.layerCullDistances;
		float fDistance = 45.0f;
		distances[0] = fDistance;	// default layer
		distances[8] = fDistance;
		distances[11] = fDistance;
		distances[12] = fDistance;
		distances[20] = fDistance;
		camera.layerCullDistances 				= distances;
		
		m_sceneServer	=	SceneServer.GetInstance();
		
		m_CameraMain = (CameraScrolling)Camera.main.gameObject.GetComponent(typeof(CameraScrolling));
	}
	
	void OnPreRender()
	{
		// The left eye uses 25 and the right 50, both lowered by the shared m_nColorMode; mode 1
		// gives 24 and 49.
		if (bLeftEye)
			m_sceneServer.SetGlobalLOD( 25 - m_nColorMode );
		else
			m_sceneServer.SetGlobalLOD( 50 - m_nColorMode );
	}
	
	bool	isPad2()
	{
		return false;
	}
}
