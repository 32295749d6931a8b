/*
 * Routes draw requests to six DynamicMesh batches. The batch is picked either by comparing the
 * passed material with each batch's material or by the kind of element. A static instance set in
 * Start gives other scripts access; calls made before that Start runs find it null.
 */
using UnityEngine;

public class DynamicMeshRenderer : MonoBehaviour 
{
    public static DynamicMeshRenderer instance;
    public DynamicMesh m_meshParticlesAdd;
    public DynamicMesh m_meshParticlesAlpha;
    public DynamicMesh m_meshGlows;
    public DynamicMesh m_meshTrails;
    public DynamicMesh m_meshNumbers;
    public DynamicMesh m_meshNumbersSmall;

    void Start()
    {
        instance = this;
    }

    void Update()
    {
    }

    void DrawPlane(Vector3 pos, Vector3 scale, Quaternion rot, Material mat)
    {
    }

    public void DrawTrail(Vector3 pos, Quaternion rotation, Vector3 scale, Vector2 uv_start, Vector2 uv_scale)
    {
        m_meshTrails.DrawTrail(pos, rotation, scale, uv_start, uv_scale, Color.white);
    }

    /// <summary>
    /// Only the additive batch is matched; any other material goes to the alpha batch.
    /// </summary>
    public void DrawParticleBillboard(Vector3 pos, Vector3 scale, Material material, Vector2 uv_start, Vector2 uv_scale, Color color)
    {
        // Materials are compared by reference against the sharedMaterial each DynamicMesh read in
        // its own Start.
        if (m_meshParticlesAdd.m_material == material)
        {
            m_meshParticlesAdd.DrawBillboard(pos, scale, uv_start, uv_scale, color);
        }
        else
        {
            m_meshParticlesAlpha.DrawBillboard(pos, scale, uv_start, uv_scale, color);
        }
    }

    /// <summary>
    /// This overload draws a flat quad rotated by the caller, and it drops the quad when the
    /// material matches neither particle batch.
    /// </summary>
    public void DrawParticleBillboardY(Vector3 pos, Quaternion rotation, Vector3 scale, Material material, Vector2 uv_start, Vector2 uv_scale, Color color)
    {
        if (m_meshParticlesAdd.m_material == material)
        {
            m_meshParticlesAdd.DrawTrail(pos, rotation, scale, uv_start, uv_scale, color);
        }
        else if (m_meshParticlesAlpha.m_material == material)
        {
            m_meshParticlesAlpha.DrawTrail(pos, rotation, scale, uv_start, uv_scale, color);
        }
    }

    public void DrawParticleBillboardY(Vector3 pos, Vector3 scale, Vector3 dir, Material material, Vector2 uv_start, Vector2 uv_scale, Color color)
    {
        if (m_meshParticlesAdd.m_material == material)
        {
            m_meshParticlesAdd.DrawYBillboard(pos, scale, dir, uv_start, uv_scale, color);
        }
        else
        {
            m_meshParticlesAlpha.DrawYBillboard(pos, scale, dir, uv_start, uv_scale, color);
        }
    }

    /// <summary>
    /// Glow calls ignore the material and pass half the scale. For example, DrawGlowY with a
    /// rotation and scale 2 yields a quad 2 units wide instead of 4.
    /// </summary>
    public void DrawGlow(Vector3 pos, Vector3 scale, Material material, Vector2 uv_start, Vector2 uv_scale, Color color)
    {
        m_meshGlows.DrawBillboard(pos, scale*0.5f, uv_start, uv_scale, color);
    }

    public void DrawGlowY(Vector3 pos, Quaternion rotation, Vector3 scale, Material material, Vector2 uv_start, Vector2 uv_scale, Color color)
    {
        m_meshGlows.DrawTrail(pos, rotation, scale * 0.5f, uv_start, uv_scale, color);
    }

    public void DrawGlowY(Vector3 pos, Vector3 scale, Vector3 dir, Material material, Vector2 uv_start, Vector2 uv_scale, Color color)
    {
        m_meshGlows.DrawYBillboard(pos, scale*0.5f, dir, uv_start, uv_scale, color);
    }

    /// <summary>
    /// Any material other than the large-number batch's goes to the small-number batch; digits are
    /// always drawn white.
    /// </summary>
    public void DrawNumber(Vector3 pos, Quaternion rotation, Vector3 scale, Material material, Vector2 uv_start, Vector2 uv_scale)
    {
        if(m_meshNumbers.m_material == material)
        {
            m_meshNumbers.DrawTrail(pos, rotation, scale, uv_start, uv_scale, Color.white);
        }else
        {
            m_meshNumbersSmall.DrawTrail(pos, rotation, scale, uv_start, uv_scale, Color.white);
        }
    }
}
