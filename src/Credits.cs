/*
 * Scrolls its object upward at m_Speed units per second and jumps back to its wake-up position
 * when y reaches m_EndPosition. After RewindText it moves up at m_RewingSpeed with no reset, and
 * OnEnable restores the start position.
 */
using UnityEngine;

public class Credits : MonoBehaviour {

    public float m_Speed = 10.0f;
    public float m_RewingSpeed = 100.0f;
    public float m_EndPosition;
    Vector3 m_vStartPosition;
    Transform m_transform;
    float m_fScrollOffset;
    bool m_bRewing;

    void OnEnable()
    {
        m_bRewing = false;
        m_fScrollOffset = 0.0f;
        m_transform.localPosition = m_vStartPosition;
    }

    void Awake()
    {
        // A value of 1 or less counts as unset and becomes 13.
        if(m_EndPosition <= 1.0f)
            m_EndPosition = 13.0f;
        m_bRewing = false;
        m_fScrollOffset = 0.0f;
        m_transform = transform;
        m_vStartPosition = m_transform.localPosition;
    }

    void RewindText()
    {
        m_bRewing = true;
    }


    void LateUpdate()
    {
        Vector3 vPos = m_transform.localPosition;
        if (m_bRewing)
        {
            vPos.y += m_RewingSpeed*Time.deltaTime;
        }
        else
        {
            vPos.y += m_Speed * Time.deltaTime;

            if (vPos.y >= m_EndPosition)
            {
                vPos = m_vStartPosition;
            }
        }

        m_transform.localPosition = vPos;
    }
}
