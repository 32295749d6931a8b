using UnityEngine;


/// <summary>
/// Activates follow-up objects when the time limit ends, enough units are killed, or all of the
/// wave's objects are gone. Each list is activated at most once.
/// </summary>
public class WaveAttributes : MonoBehaviour
{
	// public values
	public int m_nUnitsRequired		= -1;
	public float m_fTimeLimit		= -1f;
	public float m_fUpdateStep 		= 0.2f;
	public GameObject[] m_ActivateOnKillAll;
	public GameObject[] m_ActivateOnKillRequired;
	public GameObject[] m_ActivateOnTimeEnd;
	
	public int m_nUnitsCount		= 0; // number of units spawned by this wave
	public int m_nStaticUnitsCount	= 0; // static unit count
	
	// private values
	private float m_fTimeStart;
	private int m_nUnitsDestroyed;
	private int m_nNumObjects; // full number of objects in phase including all childs
	private float m_fTimeLastUpdate;
	private Phase m_pPhase;
	private bool m_bRequiredSpawned;
	private bool m_bAllSpawned;
	
	
	static SceneServer sceneServer = null;
	
	void Start ()
	{
		m_fTimeLastUpdate = 0f;
		// Replaces the inspector value, so the object count refreshes once per second.
		m_fUpdateStep		= 1f;
		m_fTimeStart = Time.time;
		m_pPhase = (Phase)transform.parent.GetComponent(typeof(Phase));
		if(!sceneServer)
		{
			sceneServer = SceneServer.GetInstance();
		}

		
		// Starting at 1 keeps the wave from counting as empty before the first recount.
		m_nNumObjects = 1;
		foreach(Transform child in transform)
		{
			if(child.GetComponent(typeof(Spawn)))
			{
				child.active = true;
			}
			else
			{
				child.gameObject.SetActiveRecursively(true);
			}
		}
		
	}

	void FixedUpdate ()
	{
		
		if (Time.time - m_fTimeLastUpdate >= m_fUpdateStep) 
		{
			m_fTimeLastUpdate = Time.time;
			// A child that has children counts as those children instead of itself. For example, 3
			// children with one holding 4 gives 3 - 1 + 4 = 6.
			m_nNumObjects = transform.childCount;
			foreach(Transform child in transform)
			{
				if(child.childCount > 0)
				{
					m_nNumObjects--;
					m_nNumObjects += child.childCount;
				}
			}
		}
		int nTotalObjects = m_pPhase.GetObjectsNum();

		
		// waves can be lost if no more space for them. It is possible that the wave will be
		// inactive forewer. It is possible to add spawn location delay.
		if(sceneServer.m_bSpawnBlocked || nTotalObjects >= sceneServer.m_nMaxUnits || (nTotalObjects + m_nUnitsCount) >= sceneServer.m_nMaxWaveUnits)
		{
			// While blocked, the time limit and kill checks below also wait.
			return;
		}
		// limit is reached - end of wave. 
		if(m_fTimeLimit > 0.0f && (m_fTimeStart + m_fTimeLimit < Time.time))
		{
			// Setting -1 turns the limit off, so the time-end list fires only once.
			m_fTimeLimit = -1.0f;
			foreach(GameObject go in m_ActivateOnTimeEnd)
				if( (go)&&(!go.active) ) go.active = true;
		}
		else
		{	// number of units of this wave is destroyed. 
			// This is only reached in a step where the time limit did not expire.
			if(m_nUnitsRequired > 0 && m_nUnitsDestroyed >= m_nUnitsRequired && !m_bRequiredSpawned)
			{
				m_bRequiredSpawned = true;
				m_nUnitsRequired = -1;
				foreach(GameObject go in m_ActivateOnKillRequired)
					if( (go)&&(!go.active) ) go.active = true;
			}
			else
			{
				if( m_nNumObjects <= 0 && !m_bAllSpawned)
				{
					m_bAllSpawned = true;
					foreach(GameObject go in m_ActivateOnKillAll)
						if( (go)&&(!go.active) ) go.active = true;
				}
				else
				{
					// Self-destruction needs both no active time limit and no objects left.
					if(m_fTimeLimit <= 0.0f && m_nNumObjects <= 0)
					{
						// destroy self object
						Destroy(gameObject);
					}
				}
			}
			
		}
	}

	public int GetObjectsNum()
	{
		return m_nNumObjects;
	}
	
	public void DecUnits()
	{
		m_nUnitsDestroyed++;
	}
	
	public void AddChild(Transform t)
	{
		t.parent = this.transform;
	}
}
