/*
 * Shows phase-start and pause textures on this object's guiTexture. Other code reaches it through
 * the cached instance that GetInstance finds lazily and OnDisable clears.
 */
using UnityEngine;

public class StartFX : MonoBehaviour {

	public Texture2D[]	m_PhaseTextures;
	public Texture2D	m_PausedTexture;
	
	public bool	m_bVisible;
	private static StartFX instance;
	
	public static StartFX GetInstance()
	{
		if (!instance)
		{
			instance = FindObjectOfType(typeof(StartFX)) as StartFX;
			if (!instance)
				Debug.LogWarning("There needs to be one active StartFX script on a GameObject in your scene.");
		}
		
		return instance;
	}
	
	void OnDisable()
	{
		instance = null;
	}
	
	void		Awake()
	{
		m_bVisible		=	false;
	}
	
	public void		ShowPause()
	{
		Vector3	pos			=		transform.localPosition;
	
		// m_bVisible is true only after ShowStart; the pause image is shown with it false and
		// moved to x 0.5.
		m_bVisible			=		false;
		pos.x				=		0.5f;
		
		transform.localPosition	=	pos;
		
		guiTexture.texture		=		m_PausedTexture;
		guiTexture.enabled			=		true;
	}
	
	public void		ShowStart(int num)
	{
		m_bVisible			=	true;
		
		// num must be a valid index into m_PhaseTextures.
		guiTexture.texture 		=	m_PhaseTextures[num];
		guiTexture.enabled			=	true;
	}
	
	public	void		Hide()
	{
		m_bVisible			=	false;
		guiTexture.enabled			=	false;
	}
	

}
