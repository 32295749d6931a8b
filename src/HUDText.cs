/*
 * Floats a label over a world point. Each frame it hides the label when the point is within 10
 * units of the camera or when a collider on layers 9 or 10 blocks the line of sight. Otherwise it
 * places the label at the point's screen position, converted to HUD units. SetScore gives the
 * label a two-second life, after which it destroys itself; SetText replaces its mesh or its icon
 * quad.
 */
using UnityEngine;

public class HUDText : MonoBehaviour
{
    private float m_TTL;
    private float m_fOffsetY;
    private Vector3 m_vPosition;
    private static Camera m_Camera;
    public static ScoreSpritesLib scoreSpritesLib;

    private Vector2 m_vHalfSize;
    private Vector2 m_vScaleMult;

    void Start()
    {
        if (!m_Camera)
        {
            m_Camera = Camera.main;
        }

        renderer.enabled = false;

        m_vHalfSize.x = Screen.width / 2;
        m_vHalfSize.y = Screen.height / 2;

        // Converts pixel offsets from screen center to HUD units, putting the screen edge at ±4 *
        // aspect horizontally and ±4 vertically. On a 1024x768 screen, the right edge is 512 px
        // from center and maps to 5.33.
        m_vScaleMult.x = 1f / (m_vHalfSize.x / (4f * Camera.main.aspect));
        m_vScaleMult.y = 1f / (m_vHalfSize.y / 4f);
    }

    void Update()
    {
        if (m_TTL > 0)
        {
            m_TTL -= Time.deltaTime;
            m_fOffsetY += Time.deltaTime*10.0f;
            if (m_TTL <= 0)
            {
                Destroy(gameObject);
            }
        }
        else
        {
            m_fOffsetY = 20.0f;
        }

        Vector3 p1 = m_Camera.transform.position;
        Vector3 rayDir = m_vPosition - p1;
        float dist = rayDir.magnitude - 10.0f;

        if (dist > 0.0f)
        {
            rayDir = Vector3.Normalize(rayDir);

            int nLayerMask = 1 << 9 | 1 << 10;
            if (Physics.Raycast(p1, rayDir, dist, nLayerMask))
            {
                renderer.enabled = false;
            }
            else
            {
                renderer.enabled = true;
            }

            if (renderer.enabled)
            {
                Vector3 point = m_Camera.WorldToScreenPoint(m_vPosition);

                point.x = (point.x - m_vHalfSize.x)*m_vScaleMult.x;
                point.y = (point.y - m_vHalfSize.y)*m_vScaleMult.y;
                point.z = 103f;

                transform.position = point;
            }
        }else
        {
            renderer.enabled = false;
        }
    }

    public void SetPosition(Vector3 vPosition)
    {
        m_vPosition = vPosition;
    }

    public void SetText(Mesh m)
    {
        MeshFilter mf = (MeshFilter)GetComponent(typeof(MeshFilter));
        mf.mesh = m;
    }

    public void SetText(Vector2 uv_start, Vector2 uv_scale, Vector2 scale)
    {
        HUDIcon icon = (HUDIcon)GetComponent(typeof(HUDIcon));
        if (icon != null)
        {
            icon.RefreshIcon(uv_start, uv_scale, scale);
        }
    }

    public void SetScore(int nScore)
    {
        TextMesh tm = (TextMesh)GetComponent(typeof(TextMesh));
        tm.text = nScore.ToString();
        // Setting the lifetime here is what makes Update count down and finally destroy the
        // object.
        m_TTL = 2.0f;
    }
}
