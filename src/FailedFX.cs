/*
 * Each time it is enabled, it clears the continue flag that IsFinished reports and hides the child
 * texts Continue, Sum and SumVal. Those children must exist and have GUIText components, or
 * OnEnable throws.
 */
using UnityEngine;

public class FailedFX : MonoBehaviour
{
    private GUIText m_guiContinue;
    private GUIText m_guiScore;
    private GUIText m_guiScoreV;
    private bool m_bContinuePressed;
    private int m_nScore;
    private float m_fScroreTTL;

    void OnEnable()
    {
        m_bContinuePressed = false;

        m_guiContinue = transform.Find("Continue").guiText;
        m_guiContinue.enabled = false;

        m_guiScore = transform.Find("Sum").guiText;
        m_guiScoreV = transform.Find("SumVal").guiText;
        m_guiScore.enabled = false;
        m_guiScoreV.enabled = false;
    }

    void FixedUpdate()
    {
    }

    public bool IsFinished()
    {
        return m_bContinuePressed;
    }

    public void Setup(int nScore)
    {
    }
}
