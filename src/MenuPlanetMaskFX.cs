/*
 * Plays a mask animation by swapping the main texture of the shared material, so every renderer
 * using that material shows the change. Frames advance at m_AnimSpeed per second. On reaching
 * frame 11, it shows texture 0 again and deactivates its GameObject, so the array needs at least
 * 11 textures. Enabling the object or calling LaunchFX restarts the animation.
 */
using UnityEngine;

public class MenuPlanetMaskFX : MonoBehaviour
{
    public Texture2D[] m_MaskTextures;
    public float m_AnimSpeed = 11.0f;
    private float m_fAnimFrame = 0;
    private bool m_bChangePlanet = true;

    void OnEnable()
    {
        renderer.sharedMaterial.mainTexture = m_MaskTextures[0];
        m_bChangePlanet = true;
        m_fAnimFrame = 0;
    }

    void Start()
    {
        renderer.sharedMaterial.mainTexture = m_MaskTextures[0];
        m_bChangePlanet = true;
        m_fAnimFrame = 0;
    }

    void LaunchFX()
    {
        renderer.sharedMaterial.mainTexture = m_MaskTextures[0];//for Start FX
        m_fAnimFrame = 0;
        m_bChangePlanet = true;
    }

    void Update()
    {
        if (m_bChangePlanet)
        {
            int nTextureId = (int)m_fAnimFrame;

            if (nTextureId >= 11)
            {
                nTextureId = 0;
                m_bChangePlanet = false;
                renderer.sharedMaterial.mainTexture = m_MaskTextures[nTextureId];

                gameObject.active = false;
            }
            else
            {
                m_fAnimFrame += m_AnimSpeed * Time.deltaTime;
            }
            renderer.sharedMaterial.mainTexture = m_MaskTextures[nTextureId];
        }
    }
}
