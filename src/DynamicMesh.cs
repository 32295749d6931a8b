/*
 * Batches many textured, colored quads into one mesh that is rebuilt every frame. During a frame,
 * callers add quads through the three Draw methods. Each call writes four vertices into
 * preallocated buffers and increments a counter. LateUpdate then copies the used part of the
 * buffers into arrays of exactly the right size, uploads them to the mesh, resets the counter and
 * samples the main camera for the next frame's billboards. Start must run before any Draw call,
 * because it allocates the buffers and fills the fixed triangle pattern.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class DynamicMesh : MonoBehaviour
{
    [HideInInspector]
    public Material m_material;
    public int m_spritesBuffSize = 16384;
    private Mesh m_mesh;
    private Vector3[] m_vertices;
    private Vector2[] m_uv;
    private Color[] m_colors;
    private int[] m_triangles;
    private int m_spritesNum = 0;
    /// <summary>
    /// Quad count uploaded by the most recent LateUpdate that had quads to upload; m_spritesNum
    /// itself is reset to zero after each upload.
    /// </summary>
    public int m_spritesNumLast = 0;
    private Transform m_camera;
    /// <summary>
    /// Camera position and up vector as sampled at the end of the previous LateUpdate, or in Start;
    /// billboards face this sample, not the camera's current pose.
    /// </summary>
    private Vector3 m_cameraPos;
    private Vector3 m_cameraUp;
    private Vector3[] m_verticesBase;
    private Bounds m_bounds;
    private Vector3[] vertices;
    private Vector2[] uv;
    private Color[] colors;
    private int[] triangles;

    void Start()
    {
        m_material = renderer.sharedMaterial;
        var mf = (MeshFilter)GetComponent(typeof(MeshFilter));
        if (!mf.mesh)
        {
            mf.mesh = new Mesh();
        }
        m_mesh = mf.mesh;
        // Fixed bounds, a cube 200 units wide around the local origin, are applied again after
        // every upload, so culling uses this box rather than where the quads actually are.
        m_bounds.center = Vector3.zero;
        m_bounds.extents = Vector3.one*100f;
        m_mesh.bounds = m_bounds;

        // Unit quad in the XZ plane with corners (±1, 0, ±1), which DrawTrail scales and rotates.
        m_verticesBase = new Vector3[4];
        m_verticesBase[3] = new Vector3(1.0f, 0, 1.0f);
        m_verticesBase[0] = new Vector3(1.0f, 0, -1.0f);
        m_verticesBase[1] = new Vector3(-1.0f, 0, -1.0f);
        m_verticesBase[2] = new Vector3(-1.0f, 0, 1.0f);

        m_vertices = new Vector3[m_spritesBuffSize * 4];
        m_uv = new Vector2[m_spritesBuffSize * 4];
        m_colors = new Color[m_spritesBuffSize * 4];
        m_triangles = new int[m_spritesBuffSize * 6];

        int t = 0;

        // Triangle indices never change: quad i uses vertices 4i..4i+3 as triangles (0,1,3) and
        // (1,2,3). For i = 2 that gives 8,9,11 and 9,10,11.
        for (int i = 0; i < m_spritesBuffSize; i++)
        {
            int i4 = i*4;
            m_triangles[t++] = i4;
            m_triangles[t++] = i4+1;
            m_triangles[t++] = i4+3;

            m_triangles[t++] = i4+1;
            m_triangles[t++] = i4+2;
            m_triangles[t++] = i4+3;
        }

        m_camera = Camera.main.transform;
        m_cameraPos = m_camera.position;
        m_cameraUp = m_camera.rotation * Vector3.up;
    }

    void LateUpdate()
    {
        if (m_spritesNum > m_spritesBuffSize)
        {
            print("Too many sprites !!");
            print(gameObject.name);
            print(m_spritesNum);
        }

        // When nothing was drawn this frame, the renderer is hidden and the mesh keeps its last
        // contents.
        if(m_spritesNum == 0)
        {
            if (renderer.enabled)
            {
                renderer.enabled = false;
            }
            return;
        }

        if (!renderer.enabled)
        {
            renderer.enabled = true;
        }

        // Array.Resize keeps existing elements and reallocates only when the length changes, so a
        // steady quad count reuses the same arrays.
        System.Array.Resize(ref vertices, m_spritesNum * 4);
        System.Array.Resize(ref uv, m_spritesNum * 4);
        System.Array.Resize(ref colors, m_spritesNum * 4);
        System.Array.Resize(ref triangles, m_spritesNum * 6);

        if (vertices == null || uv == null || colors == null || triangles == null)
        {
            return;
        }

        int v = 0;
        int t = 0;
        // Copies the first m_spritesNum quads; the matching prefix of the triangle list is copied
        // too, because the mesh needs an index array of exactly that length.
        for (int i = 0; i < m_spritesNum; i++)
        {
            vertices[v] = m_vertices[v];
            uv[v] = m_uv[v];
            colors[v] = m_colors[v];
            v++;
            vertices[v] = m_vertices[v];
            uv[v] = m_uv[v];
            colors[v] = m_colors[v];
            v++;
            vertices[v] = m_vertices[v];
            uv[v] = m_uv[v];
            colors[v] = m_colors[v];
            v++;
            vertices[v] = m_vertices[v];
            uv[v] = m_uv[v];
            colors[v] = m_colors[v];
            v++;
            // The left index is evaluated before the right side increments t, so each line copies
            // element t into element t.
            triangles[t] = m_triangles[t++];
            triangles[t] = m_triangles[t++];
            triangles[t] = m_triangles[t++];
            triangles[t] = m_triangles[t++];
            triangles[t] = m_triangles[t++];
            triangles[t] = m_triangles[t++];
        }

        m_mesh.Clear();
        m_mesh.vertices = vertices;
        m_mesh.uv = uv;
        m_mesh.colors = colors;
        m_mesh.SetTriangles(triangles, 0);
        m_mesh.bounds = m_bounds;

        m_spritesNumLast = m_spritesNum;
        m_spritesNum = 0;
        m_cameraPos = m_camera.position;
        m_cameraUp = m_camera.rotation * Vector3.up;
    }

    public void DrawYBillboard(Vector3 pos, Vector3 scale, Vector3 dir, Vector2 uv_start, Vector2 uv_scale, Color color)
    {
        // Quads are refused once m_spritesNum reaches m_spritesBuffSize - 1, so at most
        // m_spritesBuffSize - 1 quads are stored per frame; further calls are dropped without
        // notice.
        if (m_spritesNum >= (m_spritesBuffSize - 1))
        {
            return;
        }

        int v = m_spritesNum * 4;

        // The quad spans dir and the direction crossing dir with the line to the camera, so it
        // turns about dir to face the camera. For example, n = (1,0,0), dir = (0,1,0) and scale 1
        // give vert0 = (0.707, 0.707, 0).
        Vector3 toCamera = Vector3.Normalize(m_cameraPos - pos);
        Vector3 n = Vector3.Normalize(Vector3.Cross(toCamera, dir));

        Vector3 vert0 = Vector3.Scale(Vector3.Normalize(n + dir), scale);
        Vector3 vert1 = Vector3.Scale(Vector3.Normalize(n - dir), scale);
        Vector3 vert2 = Vector3.Scale(Vector3.Normalize(-n - dir), scale);
        Vector3 vert3 = Vector3.Scale(Vector3.Normalize(-n + dir), scale);

        Vector2 uv0 = uv_start;
        Vector2 uv1 = uv_start;
        Vector2 uv2 = uv_start;
        Vector2 uv3 = uv_start;

        // uv0 = start + scale, uv1 adds only x, uv2 is start itself and uv3 adds only y. For
        // example, start (0.25, 0.5) with scale (0.25, 0.25) gives (0.5, 0.75), (0.5, 0.5), (0.25,
        // 0.5) and (0.25, 0.75).
        uv0.x += uv_scale.x;
        uv1.x += uv_scale.x;
        uv0.y += uv_scale.y;
        uv3.y += uv_scale.y;

        m_vertices[v] = vert0 + pos;
        m_colors[v] = color;
        m_uv[v++] = uv0;

        m_vertices[v] = vert1 + pos;
        m_colors[v] = color;
        m_uv[v++] = uv1;

        m_vertices[v] = vert2 + pos;
        m_colors[v] = color;
        m_uv[v++] = uv2;

        m_vertices[v] = vert3 + pos;
        m_colors[v] = color;
        m_uv[v++] = uv3;

        m_spritesNum++;
    }

    public void DrawBillboard(Vector3 pos, Vector3 scale, Vector2 uv_start, Vector2 uv_scale, Color color)
    {
        if (m_spritesNum >= (m_spritesBuffSize - 1))
        {
            return;
        }

        int v = m_spritesNum * 4;

        Vector3 toCamera = Vector3.Normalize(m_cameraPos - pos);
        // The quad spans the sampled camera up vector and its cross product with the direction to
        // the camera, so it faces the camera and stays upright relative to it.
        Vector3 n = Vector3.Cross(toCamera, m_cameraUp);

        Vector3 vert0 = Vector3.Scale(Vector3.Normalize(n + m_cameraUp), scale);
        Vector3 vert1 = Vector3.Scale(Vector3.Normalize(n - m_cameraUp), scale);
        Vector3 vert2 = Vector3.Scale(Vector3.Normalize(-n - m_cameraUp), scale);
        Vector3 vert3 = Vector3.Scale(Vector3.Normalize(-n + m_cameraUp), scale);

        Vector2 uv0 = uv_start;
        Vector2 uv1 = uv_start;
        Vector2 uv2 = uv_start;
        Vector2 uv3 = uv_start;

        uv0.x += uv_scale.x;
        uv1.x += uv_scale.x;
        uv0.y += uv_scale.y;
        uv3.y += uv_scale.y;

        m_vertices[v] = vert0 + pos;
        m_colors[v] = color;
        m_uv[v++] = uv0;

        m_vertices[v] = vert1 + pos;
        m_colors[v] = color;
        m_uv[v++] = uv1;

        m_vertices[v] = vert2 + pos;
        m_colors[v] = color;
        m_uv[v++] = uv2;

        m_vertices[v] = vert3 + pos;
        m_colors[v] = color;
        m_uv[v++] = uv3;

        m_spritesNum++;
    }

    public void DrawTrail(Vector3 pos, Quaternion rotation, Vector3 scale, Vector2 uv_start, Vector2 uv_scale, Color color)
    {
        if (m_spritesNum >= (m_spritesBuffSize - 1))
        {
            return;
        }

        int v = m_spritesNum * 4;

        // Corners come from the fixed XZ quad, scaled per axis and then rotated, so the caller
        // sets the orientation fully and the camera plays no part.
        Vector3 vert0 = rotation * Vector3.Scale(m_verticesBase[0], scale);
        Vector3 vert1 = rotation * Vector3.Scale(m_verticesBase[1], scale);
        Vector3 vert2 = rotation * Vector3.Scale(m_verticesBase[2], scale);
        Vector3 vert3 = rotation * Vector3.Scale(m_verticesBase[3], scale); 

        Vector2 uv0 = uv_start;
        Vector2 uv1 = uv_start;
        Vector2 uv2 = uv_start;
        Vector2 uv3 = uv_start;

        uv0.x += uv_scale.x;
        uv1.x += uv_scale.x;
        uv0.y += uv_scale.y;
        uv3.y += uv_scale.y;

        m_vertices[v] = vert0 + pos;
        m_colors[v] = color;
        m_uv[v++] = uv0;

        m_vertices[v] = vert1 + pos;
        m_colors[v] = color;
        m_uv[v++] = uv1;

        m_vertices[v] = vert2 + pos;
        m_colors[v] = color;
        m_uv[v++] = uv2;

        m_vertices[v] = vert3 + pos;
        m_colors[v] = color;
        m_uv[v++] = uv3;

        m_spritesNum++;
    }
}
