/*
 * Pools effect objects and launches them on request. Build makes one pool for each child of the
 * "base" child. If a root object "/FX/<name>" exists, Build adopts it; otherwise it creates
 * m_ClonesNum inactive clones under a new holder. Each pool parent is stored in m_FX. At runtime,
 * Start copies each pool parent's children into m_tables, and LaunchFX activates an idle member of
 * the chosen pool at the given pose.
 */
using UnityEngine;

public class FXManager : MonoBehaviour
{
    public int m_ClonesNum = 30;
    private Transform m_Explosion;
    public Transform[] m_baseFX;
    public Transform[] m_FX;
    private Transform[][] m_tables;

    void Start()
    {
        int baseIdx = 0;
        // The pool index in m_tables follows the order of m_FX, which Build filled in the order of
        // the base children.
        m_tables = new Transform[m_FX.Length][];
        foreach (Transform baseFX in m_FX)
        {
            m_tables[baseIdx] = new Transform[baseFX.childCount];
            int fxIdx = 0;
            foreach (Transform child in baseFX)
            {
                m_tables[baseIdx][fxIdx++] = child;
            }
            baseIdx++;
        }
    }

    private static FXManager instance;
    public static FXManager GetInstance()
    {
        if (!instance)
        {
            instance = (FXManager)FindObjectOfType(typeof(FXManager));

            if (!instance)
                Debug.LogWarning("There needs to be one active FXManager script on a GameObject in your scene.");
        }

        return instance;
    }

    void OnDisable()
    {
        instance = null;
    }

    public void Build()
    {
        Transform effects = transform.Find("base");

        m_baseFX = null;
        m_FX = null;
        m_baseFX = new Transform[effects.childCount];
        m_FX = new Transform[effects.childCount];
        int idx = 0;
        foreach (Transform baseFX in effects)
        {
            m_baseFX[idx] = baseFX;

            SetupFX(baseFX, idx++);
        }
    }

    void SetupFX(Transform fx, int idx)
    {
        GameObject fxGO = GameObject.Find("/FX/" + fx.name);

        if (fxGO)
        {
            fxGO.SetActiveRecursively(true);

            m_FX[idx] = fxGO.transform;

            foreach (Transform i in fxGO.transform)
            {
                // Each member is told to prepare itself and is then deactivated, so LaunchFX
                // treats it as free.
                i.gameObject.BroadcastMessage("BuildForManager", SendMessageOptions.DontRequireReceiver);
                i.gameObject.SetActiveRecursively(false);
            }
        }else
        {
            if (fxGO == null)
            {
                fxGO = new GameObject();
                fxGO.transform.parent = transform;
                fxGO.name = fx.name;
            }

            m_FX[idx] = fxGO.transform;

            // Clones are created at the origin and reparented; their pose is set only when they
            // are launched.
            for (int i = 0; i < m_ClonesNum; i++)
            {
                GameObject clone = (GameObject)GameObject.Instantiate(fx.gameObject, Vector3.zero, Quaternion.identity);

                clone.transform.parent = fxGO.transform;
                clone.BroadcastMessage("BuildForManager", SendMessageOptions.DontRequireReceiver);
                clone.SetActiveRecursively(false);
            }
        }
    }

    public void LaunchFX(int idx, Vector3 vPos, Quaternion qRot)
    {
        Transform[] FXList = m_tables[idx];

        if (FXList.Length > 0)
        {
            // Tries one random member first. If that member is active or missing, it takes the
            // first inactive member in order; if every member is active, nothing is launched.
            int nFXIdx = Random.Range(0, FXList.Length);

            Transform fx = FXList[nFXIdx];
            if (fx != null && !fx.gameObject.active)
            {
                // The position is set before activation, so code that runs on enabling sees the
                // new position; the rotation is applied only after activation.
                fx.position = vPos;
                fx.gameObject.SetActiveRecursively(true);
                fx.rotation = qRot;
            }
            else
            {
                Transform new_fx = null;
                for (int loop = 0; loop < FXList.Length; loop++)
                {
                    new_fx = FXList[loop];
                    if (new_fx != null && !new_fx.gameObject.active)
                    {
                        new_fx.position = vPos;
                        new_fx.gameObject.SetActiveRecursively(true);
                        new_fx.rotation = qRot;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Editor menu command that asks this object and all its children to run BuildFrames.
    /// </summary>
    [ContextMenu("Build Frames")]
    public void GenFrames()
    {
        gameObject.BroadcastMessage("BuildFrames", SendMessageOptions.DontRequireReceiver);
    }
}
