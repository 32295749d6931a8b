using UnityEngine;

public class TitleFX : MonoBehaviour {
	
	
	private	double	m_fTimeEnable;
	public	GameObject[]	m_Layers;
	public	GameObject		m_CameraFX;
	private	Color		m_colorTitle;
	private	Color		m_colorBloom;
	private	Color		m_colorTouch;
	
	public	bool		m_ShowTitle;
	
	void 	OnEnable() {

	}
	
	void Start () {
		m_fTimeEnable		=	Time.time;
		
		// Get original color
		m_colorTitle		=	renderer.material.color;
		m_colorBloom		=	m_Layers[0].renderer.material.color;
		m_colorTouch		=	m_Layers[1].renderer.material.color;

		// Lights ON
		renderer.enabled 	=	true;	
		
		m_Layers[0].renderer.enabled	=	false;
		
	}
	
	void	Update()
	{
		// While the parent is at y -0.21 or higher, title and touch hint are hidden. Below that,
		// they show and pulse.
		if(transform.parent.position.y >= -0.21f)
		{
			if (m_ShowTitle && renderer.enabled)
			{
				// Make the title invisible
				renderer.enabled =	false;
				m_Layers[0].renderer.enabled	=	false;
			}
			
			// Make the touch warning invisible
			if (m_Layers [1].renderer.enabled) {
				m_Layers [1].renderer.enabled = false;
			}
		}
		else
		{
			if (m_ShowTitle && !renderer.enabled)
			{
				// Make the title visible
				renderer.enabled =	true;
				m_Layers[0].renderer.enabled	=	true;
			}
			
			// Make the touch warning visible
			if (!m_Layers [1].renderer.enabled) {
				m_Layers [1].renderer.enabled = true;
			}
			
			// Copy current version
			m_colorTitle 	= 	renderer.material.color;

			m_colorBloom	=	m_Layers[0].renderer.material.color;
			
			m_colorTouch	=	m_Layers[1].renderer.material.color;
			
			// Get the time after enabling the GameScreen
			float fTime	=	(float)(Time.time	-	m_fTimeEnable);
			
			// Set alpha color
			m_colorTouch.a	=	Mathf.Sin(fTime * Mathf.PI * 0.4f);
			m_colorTouch.a	=	Mathf.Clamp(m_colorTouch.a + 0.5f, 0.0f, 1.0f);
			
			// Set alpha color bloom			
			m_colorBloom.a	=	Mathf.Sin(fTime * Mathf.PI * 0.25f);
			m_colorBloom.a	=	Mathf.Clamp(m_colorBloom.a + 0.5f, 0.02f, 1.0f);
			
			// Set alpha color title
			m_colorTitle.a	=	1.0f;
			
			// Calculate Lightning effects
			if (m_CameraFX.renderer.enabled)
			{
				Color	colorFX			=	m_CameraFX.renderer.material.color;
				
				m_colorTitle			*= 	colorFX;
				
				m_colorTouch.a			*=	colorFX.a;
				
				m_colorBloom			*=	colorFX;
			}
			
			// Do to the upscroll fade out the effects
			if (transform.parent.position.y > -2.2f)
			{
				// Fades with scroll height: y = -1.2 gives 0.5, and at -2.2 or lower no fade is
				// applied.
				float delta	=	(transform.parent.position.y	+	0.2f) / -2.0f;			
				delta	=	Mathf.Clamp(delta, 0.0f, 1.0f);
				
				
				m_colorBloom.a	*=	delta;
				m_colorTitle.a	*=	delta;
				m_colorTouch.a	*=  delta;
			}
			
			// Darken ...
			m_colorTitle.a	=	Mathf.Clamp(m_colorTitle.a - 0.1f, 0.0f, 0.5f);
			
			
			// Set new Color
			renderer.material.color		=	m_colorTitle;
			m_Layers[1].renderer.material.color	=	m_colorTouch;
			m_Layers[0].renderer.material.color	=	m_colorBloom;
		}
	}
}
