/*
 * Builds a single textured quad mesh for an icon, creating a mesh and assigning it to the
 * MeshFilter if none is set. RefreshIcon stores new atlas coordinates and a new size, then
 * rebuilds the quad.
 */
using UnityEngine;

public class HUDIcon : MonoBehaviour
{
    public Vector2 m_Scale = Vector2.one;
    public float m_fScale = 1.0f;
    public Mesh m_mesh;
    public Vector2 m_UVStart;
    public Vector2 m_UVScale;

    [ContextMenu("Build Icon")]
    void BuildIcon()
    {
        if (!m_mesh)
        {
            var mf = (MeshFilter)gameObject.GetComponent(typeof(MeshFilter));
            if (mf)
            {
                mf.sharedMesh = null;
                m_mesh = new Mesh();
                mf.sharedMesh = m_mesh;
            }
        }

        if (m_mesh)
        {
            m_mesh.Clear();

            // The quad is centered in the XY plane with half-size m_Scale * 0.5 * m_fScale.
            Vector2 sc = m_Scale * 0.5f*m_fScale;

            Vector3[] vertices = new Vector3[4];
            vertices[3] = new Vector3(sc.x, -sc.y, 0);
            vertices[2] = new Vector3(sc.x, sc.y, 0);
            vertices[1] = new Vector3(-sc.x, sc.y, 0);
            vertices[0] = new Vector3(-sc.x, -sc.y, 0);

            int[] triangles = new int[]
            {
                0, 1, 3, 1, 2, 3
            };

            Vector2[] uv = new Vector2[4];
            Vector3 uv_start = m_UVStart;
            // The UV start is measured from the top. For example, start (0.5, 0.25) and scale
            // (0.25, 0.25) give uv0 (0.75, 0.5), uv1 (0.75, 0.75), uv2 (0.5, 0.75) and uv3 (0.5,
            // 0.5).
            uv_start.y = (1.0f - uv_start.y);
            uv[0] = uv_start;
            uv[1] = uv_start;
            uv[2] = uv_start;
            uv[3] = uv_start;

            uv[0].x += m_UVScale.x;
            uv[1].x += m_UVScale.x;
            uv[0].y -= m_UVScale.y;
            uv[3].y -= m_UVScale.y;

            m_mesh.vertices = vertices;
            m_mesh.uv = uv;
            m_mesh.SetTriangles(triangles, 0);
            m_mesh.Optimize();
        }
    }

    public void RefreshIcon(Vector2 uv_start, Vector2 uv_scale, Vector2 scale)
    {
        m_UVStart = uv_start;
        m_UVScale = uv_scale;
        m_Scale = scale;

        BuildIcon();
    }
}
