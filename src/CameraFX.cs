/*
 * Drives the shared material color of an overlay renderer to play timed flashes and fades. The
 * Flash, FadeOut and FadeIn overloads set the color, a peak alpha and a countdown. Update then
 * rescales alpha from the remaining time each frame and, at the end, can disable the renderer.
 * Fades also drive the scene flare strength. Flash and fade share m_ColorBase and m_fMaxVal; when
 * both run, the fade writes the color last in Update.
 */
using UnityEngine;

public class CameraFX : MonoBehaviour
{
	private float		m_fFlashTimeTotal	= 0;
	private float		m_fFlashTTL			= 0;
	private Color		m_ColorBase;
	private float		m_fMaxVal;
	
	private Color		m_colorDefault;
	private float		m_fFadeTimeTotal	= 0;
	private float		m_fFadeTTL			= 0;
	private bool		m_bFadeIn			= false;
	
	void Start ()
	{
		// Captured once; plain Flash and FadeOut restore this color. Because sharedMaterial is
		// edited, every renderer that uses that material changes too.
		m_colorDefault			= renderer.sharedMaterial.color;
		transform.localScale	= Vector3.one*2.5f;
	}

	void Update ()
	{
		if ( m_fFlashTTL > 0 )
		{
		    // Alpha falls linearly from the peak to zero. With fTime 2 and peak 0.8, after 0.5 s
		    // the TTL is 1.5, so alpha is 1.5/2*0.8 = 0.6. Multiplying the color scales every
		    // channel, alpha included.
		    m_ColorBase.a					= m_fFlashTTL/m_fFlashTimeTotal * m_fMaxVal;
		    renderer.sharedMaterial.color	= m_ColorBase * m_ColorBase.a;
			m_fFlashTTL						-= Time.deltaTime;
			if ( m_fFlashTTL <= float.Epsilon )
			{
				m_fFlashTTL						= 0;
				m_ColorBase.a					= 0;
                renderer.sharedMaterial.color   = m_ColorBase * m_ColorBase.a;
				renderer.enabled				= false;
			}
		}
		
		if ( m_fFadeTTL > float.Epsilon )
		{
			if ( m_bFadeIn )
				m_ColorBase.a	= 1-m_fFadeTTL/m_fFadeTimeTotal * m_fMaxVal;
			else
				m_ColorBase.a	= m_fFadeTTL/m_fFadeTimeTotal * m_fMaxVal;
			
			RenderSettings.flareStrength		= m_ColorBase.a;
			renderer.sharedMaterial.color	= m_ColorBase * m_ColorBase.a;

			m_fFadeTTL						-= Time.deltaTime;
			if ( m_fFadeTTL <= float.Epsilon )
			{
				m_fFadeTTL = 0;
				// Only a fade-in restores full flare strength and hides the overlay at the end; a
				// fade-out leaves the overlay enabled.
				if ( m_bFadeIn )
				{
					RenderSettings.flareStrength	= 1;
					m_ColorBase.a					= 0;
	                renderer.sharedMaterial.color	= m_ColorBase * m_ColorBase.a;
					renderer.enabled				= false;
				}
			}
		}

	}
	
	public void Flash( float fTime, float fMaxVal, Color col )
	{
		Flash( fTime, fMaxVal );

		m_ColorBase				= col;
	}
	
	public void Flash( float fTime, float fMaxVal )
	{
		// A weaker flash does not cut short a stronger one that is still running.
		if ( fMaxVal >= m_fMaxVal || m_fFlashTTL <= 0 )
		{
			Flash(fTime);
			
			m_fMaxVal = fMaxVal;
		}
	}
	
	public void Flash( float fTime, Color col )
	{
		Flash( fTime );
		
		m_ColorBase 			= col;
	}
	
	public void Flash( float fTime )
	{
		// Durations of 0.1 s or less are ignored.
		if ( fTime > 0.1f )
		{
			m_fFlashTimeTotal		= m_fFlashTTL = fTime;
			
			m_ColorBase				= m_colorDefault;
			m_ColorBase.a			= 0;
			m_fMaxVal = 1.0f;
			renderer.sharedMaterial.color	= m_ColorBase * m_ColorBase.a;
			m_ColorBase.a			= 1;
			renderer.enabled		= true;
		}
	}
	
	public void FadeOut( float fTime )
	{
		if ( fTime > 0.1f )
		{
			m_bFadeIn				= false;
			m_fFadeTimeTotal		= m_fFadeTTL = fTime;
			
			m_ColorBase				= m_colorDefault;
            m_ColorBase.a			= 1;
			m_fMaxVal = 1.0f;
            renderer.sharedMaterial.color	= m_ColorBase;
			RenderSettings.flareStrength	= m_ColorBase.a;
			renderer.enabled		= true;
		}
	}
	
	public void FadeOut( float fTime, Color col )
	{
		if ( fTime > 0.1f )
		{
			m_bFadeIn				= false;
			m_fFadeTimeTotal		= m_fFadeTTL = fTime;

			m_ColorBase				= col;
            m_ColorBase.a			= 1;
			m_fMaxVal = 1.0f;
            renderer.sharedMaterial.color	= m_ColorBase;
			RenderSettings.flareStrength	= m_ColorBase.a;
			renderer.enabled		= true;
		}
	}
	
	public void FadeIn( float fTime )
	{
		if ( fTime > 0.1f )
		{
			m_bFadeIn				= true;
			m_fFadeTimeTotal		= m_fFadeTTL = fTime;
            renderer.enabled        = true;

            m_ColorBase             = new Color( 1, 1, 1, 0 );
            m_ColorBase.a			= 0;
			m_fMaxVal = 1.0f;
            renderer.sharedMaterial.color	= m_ColorBase;
			RenderSettings.flareStrength	= m_ColorBase.a;
			renderer.enabled		= true;
		}
	}	
}
