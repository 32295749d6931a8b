/*
 * Shows high score tables for the mode held in the static m_nMode and slides the text into place.
 * Per-mode data lives in GameSettings: BuildTables loads player stats from PlayerPrefs, BuildNames
 * parses saved name and score lists, and UpdateHiscores writes the current table into text meshes
 * and saves them under the same keys. A static download state, set from elsewhere through
 * SetState, drives Update, which shows or hides the error text and button. Movement is timed with
 * real time, so Time.timeScale does not affect it.
 */
using UnityEngine;
using System;

public enum STATE_DownloadHighscores
{
    Start,
    Checkin,
    Failed,
    Success
}

public class Highscores : MonoBehaviour {

    public float m_Speed = 10.0f;
    public float m_RewingSpeed = 100.0f;
    Vector3 m_vStartPosition;
    Transform m_transform;
    float m_fScrollOffset;
    bool m_bRewind;
    bool m_bSlideIn;
    public GameObject m_Stats;
    public GameObject m_PlayerNames;
    public GameObject m_PlayerScores;
    TextMesh m_TextMesh;
    TextMesh m_TextMesh_shadow;
    double m_fPrevUpdateTime;
    public float m_fDeltaTime;
    /// <summary>
    /// Static, so one state is shared by every instance, and SetState changes all of them at once.
    /// </summary>
    static STATE_DownloadHighscores m_DownloadState = STATE_DownloadHighscores.Start;
    
    public GameObject m_ErrorText;
    public GameObject m_ErrorButton;

    bool m_bFailed;
    void OnEnable()
    {
        m_bFailed = false;
        // With error text assigned, the object starts in Checkin and waits to slide in until a
        // download succeeds; without it, the table slides in right away.
        if(m_ErrorText)
        {
            m_DownloadState = STATE_DownloadHighscores.Checkin;
            m_bSlideIn = false;
        }
        else
        {
            m_DownloadState = STATE_DownloadHighscores.Start;
            m_bSlideIn = true;
        }
        Vector3 pos = m_vStartPosition;
        // OnEnable runs after Awake, so m_vStartPosition is already set; the text starts at y -4.1
        // and Update raises it back to the start height.
        pos.y = -4.1f;
        m_bRewind = false;
        m_fScrollOffset = 0.0f;
        m_transform.localPosition = pos;
        // Resetting the previous time keeps the first delta after being re-enabled from covering
        // the time spent disabled.
        m_fPrevUpdateTime = Time.realtimeSinceStartup;
        // Lets the Checkin message be shown once per enable.
        m_bStartDownload = true;
    }

    public static void SetState(STATE_DownloadHighscores state)
    {
        m_DownloadState = state;
    }

    public void SetText(string sText)
    {
        m_TextMesh.text = sText;
        if(m_TextMesh_shadow)
        {
            m_TextMesh_shadow.text = sText;
        }
    }

    void Awake()
    {
        m_DownloadState = STATE_DownloadHighscores.Start;
        m_TextMesh = (TextMesh)gameObject.GetComponent(typeof(TextMesh));
        // Each child overwrites the reference, so the shadow is the last child's TextMesh.
        foreach (Transform child in transform)
        {
            m_TextMesh_shadow = (TextMesh)child.gameObject.GetComponent(typeof(TextMesh));
        }

        m_bSlideIn = true;
        m_bRewind = false;
        m_fScrollOffset = 0.0f;
        m_transform = transform;
        m_vStartPosition = m_transform.localPosition;
        BuildTables();
    }

    void BuildTables()
    {
        // Six modes, 0 to 5, each with keys such as "HighPlayer0" or "TopEntrys5"; nothing is read
        // unless m_Stats is assigned.
        for (int i = 0; i < 6; i++)
        {
            HighScorePlayer player = GameSettings.instance.m_HighScorePlayer[i];
            HighScoreList table = GameSettings.instance.m_HighScoreList[i];
            if (m_Stats)
            {
                player.m_sRankingName = PlayerPrefs.GetString("HighPlayer" + i.ToString(), "player");
                player.m_nRankingPos = PlayerPrefs.GetInt("HighRanking" + i.ToString(), 0);
                player.m_nRankingScore = PlayerPrefs.GetInt("HighScore" + i.ToString(), 0);
                table.m_nEntrys = PlayerPrefs.GetInt("TopEntrys" + i.ToString(), 0);
            }
        }
    }

    bool m_bStartDownload;
    public static bool m_bTimeout;

    public static void BuildNames()
    {
        for (int i = 0; i < 6; i++)
        {
            string sNameString = PlayerPrefs.GetString("TopNames" + i.ToString(), string.Empty);

            // For example, stored names "Ann\nBob\n" become ["Ann", "Bob"] and scores "120\n80\n"
            // become [120, 80].
            char[] separator = { "\n".ToCharArray()[0] };
            string[] namelist = sNameString.TrimEnd(separator).Split(separator);

            sNameString = PlayerPrefs.GetString("TopScores" + i.ToString(), string.Empty);

            string[] scorelist = sNameString.TrimEnd(separator).Split(separator);

            // The newline that ends each saved line is trimmed first. Names and scores must split
            // into the same count, at most 100, or this mode's table is left as it was. An empty
            // stored string splits into one empty piece, which gives element 0 a name of "" and a
            // score of 0.
            if(namelist.Length == scorelist.Length && scorelist.Length <= 100)
            {
                int nScore;
                HighScoreList table = GameSettings.instance.m_HighScoreList[i];
                // Only names and scores are filled in; the entry count is left to the TopEntrys
                // key.
                for(int j=0;j<namelist.Length;j++)
                {
                    table.m_Element[j].m_sName = namelist[j];
                    // A score that does not parse becomes 0.
                    if(Int32.TryParse(scorelist[j], out nScore))
                    {
                        table.m_Element[j].m_nScore = nScore;
                    }
                    else
                    {
                        table.m_Element[j].m_nScore = 0;
                    }
                }
            }
        }
    }

    void RewindText()
    {
        m_bRewind = true;
    }

    void UpdateHiscores()
    {
        if (m_Stats)
        {
			
            TextMesh textmesh = (TextMesh)m_Stats.GetComponent(typeof(TextMesh));
            if (textmesh)
            {
                // The stats text is three tab-indented lines: ranking name, ranking position and
                // ranking score.
                HighScorePlayer player = GameSettings.instance.m_HighScorePlayer[m_nMode];
                textmesh.text = "\t" + player.m_sRankingName;
                textmesh.text += "\n\t" + player.m_nRankingPos.ToString();
                textmesh.text += "\n\t" + player.m_nRankingScore.ToString();
                // Child text meshes mirror the main text as its shadow.
                foreach (Transform child in m_Stats.transform)
                {
                    TextMesh textmesh_shadow = (TextMesh)child.GetComponent(typeof(TextMesh));
                    if (textmesh_shadow)
                    {
                        textmesh_shadow.text = textmesh.text;
                    }
                }
            }
        }
        HighScoreList table = GameSettings.instance.m_HighScoreList[m_nMode];
        if (m_PlayerNames)
        {
            PlayerPrefs.SetInt("TopEntrys" + m_nMode.ToString(), table.m_nEntrys);
            TextMesh textmesh;
            textmesh = (TextMesh)m_PlayerNames.GetComponent(typeof(TextMesh));
            textmesh.text = string.Empty;
            // The list is padded to 100 lines, so with 3 entries it shows 3 names and then 97
            // "Player" lines; scores pad with "0" in the same way.
            for(int i=0;i<table.m_nEntrys;i++)
            {
                textmesh.text += table.m_Element[i].m_sName + "\n";
            }
            for(int i=table.m_nEntrys;i<100;i++)
            {
                textmesh.text += "Player\n";
            }
            foreach (Transform child in m_PlayerNames.transform)
            {
                TextMesh textmesh_shadow = (TextMesh)child.GetComponent(typeof(TextMesh));
                if (textmesh_shadow)
                {
                    textmesh_shadow.text = textmesh.text;
                }
            }
            // The saved string ends in a newline, which BuildNames trims before splitting it back
            // into 100 names.
            PlayerPrefs.SetString("TopNames" + m_nMode.ToString(), textmesh.text);
        }

        if (m_PlayerScores)
        {
            TextMesh textmesh = (TextMesh)m_PlayerScores.GetComponent(typeof(TextMesh));
            textmesh.text = string.Empty;
            for(int i=0;i<table.m_nEntrys;i++)
            {
                textmesh.text += table.m_Element[i].m_nScore.ToString() + "\n";
            }
            for(int i=table.m_nEntrys;i<100;i++)
            {
                textmesh.text += "0\n";
            }
            foreach (Transform child in m_PlayerScores.transform)
            {
                TextMesh textmesh_shadow = (TextMesh)child.GetComponent(typeof(TextMesh));
                if (textmesh_shadow)
                {
                    textmesh_shadow.text = textmesh.text;
                }
            }
            PlayerPrefs.SetString("TopScores" + m_nMode.ToString(), textmesh.text);
        }
    }
    public static int m_nMode;
    public bool m_bHandheldOnly;

    void Update()
    {
        // The static state is checked every frame; Failed and Checkin act once through their
        // flags, and Success turns into Start on the next frame.
        if (m_DownloadState == STATE_DownloadHighscores.Start)
        {
            if (m_ErrorText)
            {
                // A failure seen earlier is cleared so the table slides in again.
                if (m_bFailed)
                {
                    m_bFailed = false;
                    m_bSlideIn = true;
                }
                // Renderers of the error text and its children are turned off before the object is
                // deactivated.
                if (m_ErrorText.active)
                {
                    m_ErrorText.renderer.enabled = false;
                    foreach (Transform child in m_ErrorText.transform)
                    {
                        if (child.renderer)
                        {
                            child.renderer.enabled = false;
                        }
                    }
                    m_ErrorText.SetActiveRecursively(false);
                    if (m_ErrorButton)
                    {
                        m_ErrorButton.SetActiveRecursively(false);
                    }
                }
            }
        }
        else if (m_DownloadState == STATE_DownloadHighscores.Checkin)
        {
            if (m_ErrorText && m_bStartDownload)
            {
                m_bStartDownload = false;
                m_ErrorText.renderer.enabled = true;
                TextMesh textmesh = (TextMesh)m_ErrorText.GetComponent(typeof(TextMesh));
                textmesh.text = "updating highscores\nplease wait";
                foreach (Transform child in m_ErrorText.transform)
                {
                    if (child.renderer)
                    {
                        child.renderer.enabled = true;
                        textmesh = (TextMesh)child.gameObject.GetComponent(typeof(TextMesh));
                        textmesh.text = "updating highscores\nplease wait";
                    }
                }
                if (m_ErrorButton)
                {
                    m_ErrorButton.SetActiveRecursively(false);
                }
            }
        }
        else if(m_DownloadState == STATE_DownloadHighscores.Failed)
        {
            // m_bFailed limits this to once per failure; the static m_bTimeout picks the timeout
            // message or the connection message.
            if(m_ErrorText && !m_bFailed)
            {
                m_bFailed = true;
                m_ErrorText.SetActiveRecursively(true);
                m_ErrorText.renderer.enabled = true;
                if (m_bTimeout)
                {
                    TextMesh textmesh = (TextMesh)m_ErrorText.GetComponent(typeof(TextMesh));
                    textmesh.text = "Timeout\nplease try again later";
                    foreach (Transform child in m_ErrorText.transform)
                    {
                        if (child.renderer)
                        {
                            child.renderer.enabled = true;
                            textmesh = (TextMesh)child.gameObject.GetComponent(typeof(TextMesh));
                            textmesh.text = "Timeout\nplease try again later";
                        }
                    }
                }
                else
                {
                    TextMesh textmesh = (TextMesh)m_ErrorText.GetComponent(typeof(TextMesh));
                    textmesh.text = "Unable to connect\nto highscores server!";
                    foreach (Transform child in m_ErrorText.transform)
                    {
                        if (child.renderer)
                        {
                            child.renderer.enabled = true;
                            textmesh = (TextMesh)child.gameObject.GetComponent(typeof(TextMesh));
                            textmesh.text = "Unable to connect\nto highscores server!";
                        }
                    }
                }
                if (m_ErrorButton)
                {
                    m_ErrorButton.active = true;
                    MenuButton meb = (MenuButton)m_ErrorButton.GetComponent(typeof(MenuButton));
                    meb.RelaunchFadeIn();
                }
            }
        }
        else if(m_DownloadState == STATE_DownloadHighscores.Success)
        {
            // The Start branch runs on the next frame and hides the error text.
            m_DownloadState = STATE_DownloadHighscores.Start;
            m_bFailed = false;
            m_bSlideIn = true;
        }

        HighScoreList table = GameSettings.instance.m_HighScoreList[m_nMode];
        // The flag is cleared after rebuilding, so the texts and saved strings are rebuilt once
        // per update of the table.
        if (table.m_bUpdatedHiscores)
        {
            UpdateHiscores();
            table.m_bUpdatedHiscores = false;
        }

        // Real time since startup is used, so frames at 10.00 and 10.02 seconds give a delta of
        // 0.02 whatever the time scale.
        double fCurUpdateTime = Time.realtimeSinceStartup;
        m_fDeltaTime = (float)(fCurUpdateTime - m_fPrevUpdateTime);
        m_fPrevUpdateTime = fCurUpdateTime;

        Vector3 vPos = m_transform.localPosition;
        if (m_bRewind)
        {
            // Rewinding moves the text up with no limit.
            vPos.y += m_RewingSpeed * m_fDeltaTime;
        }
        else if(m_bSlideIn && m_DownloadState == STATE_DownloadHighscores.Start)
        {
            // Slide-in runs only in the Start state, at half the rewind speed: with speed 100 and
            // a delta of 0.02 it rises 1 unit per frame, so from -4.1 to a start of 0 it takes
            // five frames, and the last step is clamped.
            if ( vPos.y < m_vStartPosition.y )
            {
                vPos.y += m_RewingSpeed * m_fDeltaTime * 0.5f;

                if ( vPos.y >= m_vStartPosition.y )
                {
                    vPos.y = m_vStartPosition.y;
                    m_bSlideIn = false;
                }
            }
        }

        m_transform.localPosition = vPos;
    }
}
