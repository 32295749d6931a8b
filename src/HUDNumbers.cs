/*
 * Shows an integer as a row of digit quads. SetVal splits the value into digits and fixes their
 * world positions; while rendering is on, Update sends every digit to DynamicMeshRenderer each
 * frame. Start must run before SetVal, and SetScale takes effect only at the next SetVal.
 */
using UnityEngine;

[ExecuteInEditMode]
public class HUDNumbers : MonoBehaviour
{
    public Material m_Material;
    public Mesh[] m_MeshNumbers = new Mesh[10];
    public Vector2 m_UVStart;
    public Vector2 m_UVScale;
    public float m_CharacterSize = 1.0f;
    public bool m_bAllignRight = true;
    private int[] m_tChars = new int[32];
    private Matrix4x4[] m_tMatrices = new Matrix4x4[32];
    private Vector3[] m_tPositions = new Vector3[32];
    private int m_nValue;
    private int m_nLength;
    private float m_fScale = 1f;
    private Quaternion m_qRotation;
    private Transform m_transform;
    private Vector3 m_vSize;
    private bool m_bRender = false;
    private float m_fScaleX;

    void Start()
    {
        m_transform = transform;
        m_qRotation = Quaternion.Euler(0, -90.0f, -90.0f) * m_transform.rotation;
        m_vSize = m_transform.lossyScale;
        m_vSize.z = m_vSize.y;
        m_fScaleX = -0.25f * m_transform.lossyScale.x;
    }

    public void Disable()
    {
        m_bRender = false;
    }

    public void SetVal(int val)
    {
        m_bRender = true;
        // Zero and negative values both show a single 0.
        if (val <= 0)
        {
            m_nLength = 1;
            m_tChars[0] = 0;
        }else
        {
            // Digits are stored least significant first, so 305 gives 5, 0, 3 with length 3; the
            // 32 slots are enough for any int.
            int tmp, cnt = 0;
            while (val > 0)
            {
                tmp = val / 10;
                m_tChars[cnt++] = (val - tmp * 10);
                val = tmp;
            }
            m_nLength = cnt;
        }

        Vector3 pos = m_transform.position;
        if (m_bAllignRight)
        {
            // With right alignment, the units digit sits at the transform and each higher digit
            // steps 0.25 * size * lossyScale.x * scale along +x, because m_fScaleX is negative.
            // With left alignment, the highest digit sits at the transform and the lower digits
            // step the other way. Every digit is moved 100 units back in z.
            for (int i = 0; i < m_nLength; i++)
            {
                m_tPositions[i] = pos;
                pos.x -= m_CharacterSize * m_fScaleX * m_fScale;
                m_tPositions[i].z -= 100.0f;
            }
        }
        else
        {
            for (int i = m_nLength - 1; i >= 0; i--)
            {
                m_tPositions[i] = pos;
                pos.x += m_CharacterSize * m_fScaleX * m_fScale;
                m_tPositions[i].z -= 100.0f;
            }
        }
    }

    public void SetScale(float fScale)
    {
        m_fScale = fScale;
    }

    [ContextMenu("DebugNum")]
    void DebugNum()
    {
        SetVal(9);
    }

    [ContextMenu("DebugScore")]
    void DebugScore()
    {
        SetVal(10000000);
    }

    void Update()
    {
        if(m_bRender)
        {
            for (int i = 0; i < m_nLength; i++)
            {
                int nValue = m_tChars[i];

                Vector2 uv_start = m_UVStart;
                // Digits sit side by side in the atlas. For example, start (0, 0), scale (0.1,
                // 0.2) and digit 3 give (0.3, 0.8) after y is flipped to count from the top.
                uv_start.x += (nValue) * m_UVScale.x;
                uv_start.y = 1.0f - uv_start.y - m_UVScale.y;

                DynamicMeshRenderer.instance.DrawNumber(m_tPositions[i], m_qRotation, m_vSize*0.18f, m_Material, uv_start, m_UVScale);
            }
        }
    }
}
