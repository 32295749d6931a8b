/*
 * Places a node on a sphere around the origin and, when it links to a next node, draws a
 * camera-facing beam along the great-circle arc between them and checks whether the player crosses
 * it. Start (or Build in the editor) positions the node, splits the arc into m_nParts segments,
 * samples it into m_Points and m_Dirs, and derives four planes through the sphere centre.
 * BuildGenerator and GenerateMesh create a strip mesh with (m_nParts + 1) columns of three
 * vertices. When rendering is on and the beam is visible, each LateUpdate advances the fade,
 * refreshes the pulsing width and rewrites the strip's vertices to face the camera. HitWallCheck
 * runs HitTest against the stored planes and reports a crossing to the player; linked nodes
 * register with each other through SetPrevGenerator, which widens the hit span at shared ends.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UnitGenerator : Unit
{	
	
	/// <summary>
	/// Awake forces this to true; UpdateBeam uses it to choose DrawBeam_Static, which only updates
	/// the size, over DrawBeam, which also resamples the points.
	/// </summary>
	public bool m_bStatic = true;
	public Transform m_NextGenerator;
	public Beam_Type m_typeBeam;
	public Link_Type m_typeLink;
	public Mesh m_Mesh;
	public Material m_Material;
	/// <summary>
	/// Samples along the arc, m_nParts long, with index 0 at this generator's own position.
	/// </summary>
	public Vector3[] m_Points;
	/// <summary>
	/// Entry i is the normalized step from point i to point i+1; the last entry repeats the final
	/// step.
	/// </summary>
	public Vector3[] m_Dirs;
	/// <summary>
	/// Recomputed from the arc length when linked, with a floor of 2; ClearBeam sets it to 0.
	/// </summary>
	public int m_nParts = 30;
    public float m_fFrequency = 1;
    public float m_fSizeMin = 2;
    public float m_fSizeMax = 5;
    public float m_fModifier = 1;

    public float m_fBeamSpeed = 1;
    public float m_fBeamScale = 1;

	Vector3 m_vScale;

    Vector3 m_vNextGeneratorPos;
	
    /// <summary>
    /// Arc fraction per step. Start uses 1/m_nParts, so the render loop's m_nParts rotations end on
    /// the next generator; Build uses 1/(m_nParts-1), so the last entry of m_Points lands on t = 1.
    /// </summary>
    public float m_fOneOverParts;

    public Mesh m_Mesh2;

    /// <summary>
    /// Fade state for DrawFade; a fade runs only while m_FadeStartTime is above 0.
    /// </summary>
    Fade_Type m_Fade = Fade_Type.In;
    float m_FadeTime = 1.0f;
    float m_FadeStartTime = 0;

	/// <summary>
	/// Set only when a linked UnitGenerator is found; LateUpdate rebuilds vertices only while it is
	/// true.
	/// </summary>
	bool m_bRender;

	Transform m_Camera;
	
	Mesh[] m_particles;
	/// <summary>
	/// Full strip width in world units; RenderBeamLinear_Sphere puts half of it on each side of the
	/// centre line.
	/// </summary>
	float m_fSize;
    /// <summary>
    /// Visibility from 0 to 1; at 0 the beam is not rendered, below 1 its ends are pulled toward
    /// the middle.
    /// </summary>
    float m_fFade;

    public float m_fLength = 1;

    public UnitGenerator m_NextGeneratorUnit;
    public UnitGenerator m_PrevGeneratorUnit;

	private void Start ()
	{	
		// Overrides inspector values, so the pulsing width swings between 2.5 and 3.75.
		m_fSizeMin = 2.5f;
		m_fSizeMax = 3.75f;
		
		m_bLogic = false;
		
		// ExecuteInEditMode also runs Start in the editor, so the object is reparented only in
		// play mode.
		if (Application.isPlaying) {
			m_transform.parent = sceneServer.m_StaticObjects;
		}

        m_bMovable = false;

        m_FadeStartTime = Time.time;
        m_vScale = m_transform.localScale;

		m_fLandingModifier = 1.0f;
		// Orbit fixed at 25. DrawBeamPulse2_Sphere also hardcodes 25 for the next node's position,
		// so both ends sit on the same sphere.
		fTargetOrbit = 25;
		fCurrentOrbit = fTargetOrbit;
		StartCoroutine("OnLandedC");

		m_transform.position = qAngularPos*Vector3.forward*fCurrentOrbit;
		
		if(m_NextGenerator)
		{			
			UnitGenerator unit = (UnitGenerator) m_NextGenerator.GetComponent(typeof(UnitGenerator));
			
			if(unit)
			{
				// The next node learns it has a predecessor, and its HitTest then allows a margin
				// of -1 on plane 2.
				unit.SetPrevGenerator(this);

				this.m_NextGeneratorUnit = unit;
				
				m_vNextGeneratorPos = unit.qAngularPos*Vector3.forward*fCurrentOrbit;
				
				// Asin of chord/(2R) is half the central angle. Example: R = 25 and a chord of 25
				// give asin(0.5) = 0.5236, so m_nParts = (int)13.09 = 13, about half the arc
				// length.
				float fAngle = Mathf.Asin((Vector3.Distance(m_transform.position, m_vNextGeneratorPos)/(2.0f*levelAttributes.orbitRadius)));
				
				m_nParts = (int)(fAngle * levelAttributes.orbitRadius);
				
				// The floor matters because DrawBeamPulse2_Sphere reads m_Points[1].
				if(m_nParts<2)
				{
					m_nParts = 2;
				}
				
				// With 13 parts each step is 1/13 of the arc.
				m_fOneOverParts = 1.0f/((float)m_nParts);
				
				m_Points = new Vector3[m_nParts];
                m_Dirs = new Vector3[m_nParts];

                // Must run after the arrays are allocated, because it fills them.
                DrawBeamPulse2_Sphere();
                
                GeneratePlanes();

				m_bRender = true;
			}

            // A generator made at run time has no beam mesh yet: it builds its own.
            if (m_generatorMesh == null || !m_generatorMesh.mesh)
                BuildGenerator();
            // RenderBeamLinear_Sphere later rewrites m_generatorMesh.vertices and pushes them into
            // this same mesh.
            m_meshFilter.mesh = m_generatorMesh.mesh;

            m_renderer.enabled = true;

			// With identity rotation, the world-space offsets written by RenderBeamLinear_Sphere
			// are used directly as local vertices.
			m_transform.rotation = Quaternion.identity;
		}
		else
		{
			// An unlinked node keeps zero parts and never sets m_bRender.
			ClearBeam();
		}
		
	}
	

    public MeshFilter m_meshFilter;

    /// <summary>
    /// Keeps the vertex, uv and triangle arrays next to the Mesh so the vertex array can be
    /// rewritten each frame without being reallocated.
    /// </summary>
    public GeneratorMesh m_generatorMesh;

    /// <summary>
    /// Builds a flat strip of m_nParts + 1 columns spaced 0.5 apart on x, each with vertices at y =
    /// 1, 0 and -1. It adds a MeshFilter and MeshRenderer if they are missing. m_nParts must be set
    /// first, because it sizes every array.
    /// </summary>
    void GenerateMesh()
    {
        m_meshFilter = (MeshFilter)gameObject.GetComponent(typeof(MeshFilter));

        if (!m_meshFilter)
        {
            m_meshFilter = (MeshFilter)gameObject.AddComponent(typeof(MeshFilter));
        }

        if (!renderer)
        {
            gameObject.AddComponent(typeof(MeshRenderer));
        }

        // renderer is the legacy Component shortcut; it refers to the MeshRenderer that may have
        // been added just above.
        renderer.sharedMaterial = m_Material;
        
        m_generatorMesh = new GeneratorMesh();
        m_generatorMesh.mesh = new Mesh();
        m_generatorMesh.mesh.Clear();

        int uSubX = 1;
        int uSubY = 1;

        int uCol = 0;
        int uRow = 0;

        float uMax;
        float vMax;
        
        float uNum = 0;

        // The texture is treated as a sheet of 8 by 8 cells.
        uSubX = uSubY = 8;
        uCol = uRow = 30;

        float uRatioX = 1.0f / uSubX;
        float uRatioY = 1.0f / uSubY;

        // Set the max sizes of the spritesheet.  We want the last full rows to be included/gettable
        uMax = uCol - 1;
        vMax = uRow - 1;

        // Save the max number of sub solumns in the uNum value.  Basically how many units before you
        // must move down a row to continue.
        uNum = uMax;

        // Create some counters
        float uCount;
        float vCount;

        // We're just going find the right row.  Figure any comments needed are done in the first loop
        int vCurrent = uCol - 1;
        // With uCol = 30: vCurrent = 29, vRowTotal = 29/8 = 3, uColCorrect = 29 - 24 = 5, so the
        // cell starts at u = 0.625, v = 0.375.
        int vRowTotal = vCurrent / uSubX;
        int uColCorrect = vCurrent - (vRowTotal * uSubX);

        uCount = uRatioX * uColCorrect;
        vCount = uRatioY * vRowTotal;

        // Example: m_nParts = 2 gives 9 vertices, 9 uvs and 24 triangle indices.
        m_generatorMesh.vertices = new Vector3[(m_nParts + 1) * 3];
        m_generatorMesh.uv = new Vector2[(m_nParts + 1) * 3];
        m_generatorMesh.triangles = new int[m_nParts * 12];

        Vector3 pos1 = new Vector3(0, 1, 0);
        Vector3 pos2 = new Vector3(0, 0, 0); ;
        Vector3 pos3 = new Vector3(0, -1, 0); ;

        // Rows sample the cell at 10%, 50% and 90% of its height; the first column uses the cell's
        // right edge.
        Vector2 v1 = new Vector2(uCount + uRatioX, vCount + uRatioY*0.1f);
        Vector2 v2 = new Vector2(uCount + uRatioX, vCount + uRatioY * 0.5f);
        Vector2 v3 = new Vector2(uCount + uRatioX, vCount + uRatioY - uRatioY*0.1f);

        int index = 0;
        
        m_generatorMesh.vertices[index] = pos1;
        m_generatorMesh.uv[index++] = v1;

        m_generatorMesh.vertices[index] = pos2;
        m_generatorMesh.uv[index++] = v2;

        m_generatorMesh.vertices[index] = pos3;
        m_generatorMesh.uv[index++] = v3;

        // Every interior column samples a quarter of the way into the cell.
        v1.x = uCount + uRatioX*0.25f;
        v2.x = uCount + uRatioX * 0.25f;
        v3.x = uCount + uRatioX * 0.25f;

        float scale = 0.5f;

        for (int i = 1; i < m_nParts; i++)
        {
            pos1.x += scale;
            pos3.x = pos2.x = pos1.x;

            m_generatorMesh.vertices[index] = pos1;
            m_generatorMesh.uv[index++] = v1;

            m_generatorMesh.vertices[index] = pos2;
            m_generatorMesh.uv[index++] = v2;

            m_generatorMesh.vertices[index] = pos3;
            m_generatorMesh.uv[index++] = v3;
        }

        pos1.x += scale;
        pos3.x = pos2.x = pos1.x;

        // The last column returns to the cell's right edge, like the first.
        v1.x = uCount + uRatioX;
        v2.x = uCount + uRatioX;
        v3.x = uCount + uRatioX;

        m_generatorMesh.vertices[index] = pos1;
        m_generatorMesh.uv[index++] = v1;

        m_generatorMesh.vertices[index] = pos2;
        m_generatorMesh.uv[index++] = v2;

        m_generatorMesh.vertices[index] = pos3;
        m_generatorMesh.uv[index++] = v3;

        index = 0;
        int s;

        // Segment i joins column i (s to s+2) with column i+1 (s+3 to s+5): two triangles fill the
        // upper quad and two fill the lower quad.
        for (int i = 0; i < m_nParts; i++)
        {
            s = i*3;

            m_generatorMesh.triangles[index++] = s + 0;
            m_generatorMesh.triangles[index++] = s + 1;
            m_generatorMesh.triangles[index++] = s + 3;

            m_generatorMesh.triangles[index++] = s + 1;
            m_generatorMesh.triangles[index++] = s + 4;
            m_generatorMesh.triangles[index++] = s + 3;

            m_generatorMesh.triangles[index++] = s + 1;
            m_generatorMesh.triangles[index++] = s + 2;
            m_generatorMesh.triangles[index++] = s + 4;

            m_generatorMesh.triangles[index++] = s + 2;
            m_generatorMesh.triangles[index++] = s + 5;
            m_generatorMesh.triangles[index++] = s + 4;
        }


        m_generatorMesh.mesh.vertices = m_generatorMesh.vertices;
        m_generatorMesh.mesh.uv = m_generatorMesh.uv;
        m_generatorMesh.mesh.SetTriangles(m_generatorMesh.triangles, 0);
        m_generatorMesh.mesh.Optimize();

        Bounds meshBounds = m_generatorMesh.mesh.bounds;
        meshBounds.center = Vector3.zero;
        // The bounds are set to a fixed 50-unit box around the local origin, not fitted to the
        // flat strip.
        meshBounds.size = Vector3.one * 50;
        m_generatorMesh.mesh.bounds = meshBounds;

        m_transform.rotation = Quaternion.identity;
    }

    Vector3 m_vPlane1_Normal;
    Vector3 m_vPlane2_Normal;
    Vector3 m_vPlane3_Normal;
    Vector3 m_vPlane4_Normal;

    /// <summary>
    /// All four planes pass through the sphere centre, so HitTest only needs dot products with the
    /// player position. The tangent normals are not normalized, so dot values scale with them.
    /// </summary>
    void GeneratePlanes()
    {
        Vector3 pos1 = m_transform.position;
        Vector3 pos2 = m_vNextGeneratorPos;

        Vector3 pos1_n = Vector3.Normalize(pos1);
        Vector3 pos2_n = Vector3.Normalize(pos2);
        Vector3 mid_n = Vector3.Normalize(pos1_n + pos2_n);

        // Plane 1
        // Plane to see if we are on the right side of the center
        m_vPlane1_Normal = mid_n;

        // Plane 2                
        // Plane for when we pass a generator or just continuing along
        Vector3 dir1 = Vector3.Normalize(pos2 - pos1);
        // Crossing pos1_n with the chord and then crossing back gives the tangent at pos1 that
        // points toward pos2. Points in front of this plane lie past this generator.
        Vector3 v1 = Vector3.Cross(pos1_n, dir1);
        m_vPlane2_Normal = Vector3.Cross(v1, pos1_n);

        // Plane 3
        // Plane for if we reverse direction
        dir1 = Vector3.Normalize(pos1 - pos2);
        v1 = Vector3.Cross(pos2_n, dir1);
        // The same construction at pos2, pointing back toward pos1.
        m_vPlane3_Normal = Vector3.Cross(v1, pos2_n);

        // Plane 4
        // Needed to see when the player has passed the center...AKA passed the generator
        dir1 = Vector3.Normalize(pos2 - mid_n);
        // The normal of the plane through mid_n and the direction toward pos2, which is roughly
        // the beam's own great-circle plane; its sign tells which side of the beam the player is
        // on.
        m_vPlane4_Normal = Vector3.Cross(mid_n, dir1);
    }

    /// <summary>
    /// True when the previous HitTest found the player inside the beam's span.
    /// </summary>
    bool m_bPlayerInside;
    /// <summary>
    /// Dot of the player with plane 4 from the last in-span test; only its sign is used.
    /// </summary>
    float m_fPlayerPlaneSide;

    /// <summary>
    /// Returns true only when the player was inside the span on the previous call and the plane-4
    /// dot has since changed sign. The crossing path returns before m_fPlayerPlaneSide is stored.
    /// Every out-of-span exit clears m_bPlayerInside.
    /// </summary>
    bool HitTest()
    {
        Vector3 pos = pPlayer.m_rigidbody.position;

		float comp = Vector3.Dot(m_vPlane1_Normal, pos);

        // The player is on the far side of the sphere from the beam's midpoint.
        if (comp < 0)
        {
            m_bPlayerInside = false;
            return false;
        }

        comp = Vector3.Dot(m_vPlane4_Normal, pos);

        if (m_bPlayerInside)
        {
            // A product below zero means opposite signs; an exact 0 on either side doesn't count.
            if (m_fPlayerPlaneSide * comp < 0)
            {
                return true;
            }
        }

        m_fPlayerPlaneSide = comp;

        comp = Vector3.Dot(m_vPlane2_Normal, pos);

        // When another beam joins at this end, the span reaches slightly past it, to a dot of -1.
        if (m_PrevGeneratorUnit)
        {
            if (comp < -1)
            {
                m_bPlayerInside = false;
                return false;
            }
        }
        else
        {
            if (comp < 0)
            {
                m_bPlayerInside = false;
                return false;
            }
        }

        comp = Vector3.Dot(m_vPlane3_Normal, pos);

        // The relaxed margin at the far end applies only when the next node itself links onward.
        if (m_NextGeneratorUnit && m_NextGeneratorUnit.m_NextGeneratorUnit)
        {
            if (comp < -1)
            {
                m_bPlayerInside = false;
                return false;
            }
        }
        else
        {
            if (comp < 0)
            {
                m_bPlayerInside = false;
                return false;
            }
        }

        // Inside the span: the next call can report a crossing.
        m_bPlayerInside = true;

        return false;
    }

	/// <summary>
	/// Editor-time setup: places the node at orbitRadius instead of 25, sizes the point arrays, and
	/// rebuilds the 1x1 quad m_Mesh and its copy m_Mesh2.
	/// </summary>
	public override void Build()
	{
		Debug.Log("UnitGenerator::Build()");

        LevelAttributes attribs = LevelAttributes.GetInstance();

        m_transform = transform;
        m_transform.position = qAngularPos * Vector3.forward * attribs.orbitRadius;

		if(m_NextGenerator)
		{
            UnitGenerator unit = (UnitGenerator)m_NextGenerator.gameObject.GetComponent(typeof(UnitGenerator));
			
			Vector3 vNextGeneratorPos = unit.qAngularPos*Vector3.forward*attribs.orbitRadius;
			
			// Same half-angle computation as Start, but against the next node's position at
			// orbitRadius.
			float fAngle = Mathf.Asin((Vector3.Distance(m_transform.position, vNextGeneratorPos)/(2.0f*attribs.orbitRadius)));
			
			m_nParts = (int)(fAngle * attribs.orbitRadius);
			
			if(m_nParts<2)
			{
				m_nParts = 2;
			}
			
			m_particles = new Mesh[m_nParts];
			
			// Example: 13 parts give a step of 1/12, so point 12 lies on the next node.
			m_fOneOverParts = 1.0f/((float)m_nParts-1.0f);
			
			m_Points = new Vector3[m_nParts];
            m_Dirs = new Vector3[m_nParts];

			m_bRender = true;


            DrawBeamPulse2_Sphere();
		}
		else
		{
            ClearBeam();
		}

		// An existing mesh is cleared and reused instead of being replaced.
		if(m_Mesh)
		{
            m_Mesh.Clear();
		}
		else
		{
			m_Mesh = new Mesh();
		}

		int uSubX = 1;
		int uSubY = 1;

		int uCol = 0;
		int uRow = 0;

		float uMax;
		float vMax;
		
		float uNum = 0;

		uSubX = uSubY = 8;
        uCol = uRow = 29;

		float uRatioX = 1.0f/uSubX;
		float uRatioY = 1.0f/uSubY;

		// Set the max sizes of the spritesheet.  We want the last full rows to be included/gettable
		uMax = uCol-1;
		vMax = uRow-1;

		// Save the max number of sub solumns in the uNum value.  Basically how many units before you
		// must move down a row to continue.
		uNum = uMax;

		// Create some counters
		float uCount;
		float vCount;

		// We're just going find the right row.  Figure any comments needed are done in the first loop
		int vCurrent = uCol-1;
		// With uCol = 29: vCurrent = 28, row 3, column 4, so the cell starts at u = 0.5, v =
		// 0.375.
		int vRowTotal = vCurrent/uSubX;
		int uColCorrect = vCurrent-(vRowTotal*uSubX);

		uCount = uRatioX*uColCorrect;
		vCount = uRatioY*vRowTotal;

		Color color;

		color.r = 1.0f;
		color.g = 1.0f;
		color.b = 1.0f;
		color.a = 1.0f;
		
		Color[] colors = new Color[4];

        colors[0] = color;
        colors[1] = color;
        colors[2] = color;
        colors[3] = color;

		// A quad one unit wide in the XZ plane, facing +Y, with every vertex white.
		float size = 0.5f;
		
		Vector3[] verts = new Vector3[4];
		verts[0] = new Vector3(size, 0, -size);
		verts[1] = new Vector3(size, 0, size);
		verts[2] = new Vector3(-size, 0, size);
		verts[3] = new Vector3(-size, 0, -size);
		
		Vector3 norm = Vector3.up;
		
		Vector3[] norms = new Vector3[4];
        norms[0] = norm;
        norms[1] = norm;
        norms[2] = norm;
        norms[3] = norm;

        // UVs are inset by 1/256 of the texture on each side, so sampling stays inside the cell.
        float ratioPixel = 1.0f / 256.0f;

		Vector2[] uvs = new Vector2[4];
		uvs[0] = new Vector2(uCount + ratioPixel, vCount + ratioPixel);
		uvs[1] = new Vector2(uCount + uRatioX - ratioPixel, vCount + ratioPixel);
        uvs[2] = new Vector2(uCount + uRatioX - ratioPixel, vCount + uRatioY - ratioPixel);
        uvs[3] = new Vector2(uCount + ratioPixel, vCount + uRatioY - ratioPixel);
		
		// Two triangles, (0,1,3) and (1,2,3), share the diagonal from vertex 1 to vertex 3.
		int[] tri = new int[6];
		tri[0] = 0;
		tri[1] = 1;
		tri[2] = 3;
		
		tri[3] = 1;
		tri[4] = 2;
		tri[5] = 3;

        m_Mesh.vertices = verts;
        m_Mesh.normals = norms;
        m_Mesh.colors = colors;
        m_Mesh.uv = uvs;
        m_Mesh.triangles = tri;
        m_Mesh.Optimize();
        m_Mesh.RecalculateBounds();

        // Create second mesh for the md2
        m_Mesh2 = new Mesh();

        // m_Mesh2 gets its own copy of m_Mesh's arrays.
        m_Mesh2.vertices = m_Mesh.vertices;
        m_Mesh2.normals = m_Mesh.normals;
        m_Mesh2.colors = m_Mesh.colors;
        m_Mesh2.uv = m_Mesh.uv;
        m_Mesh2.triangles = m_Mesh.triangles;
        m_Mesh2.Optimize();
        m_Mesh2.RecalculateBounds();
	}

    public void Awake()
    {
        m_fFade = 0;

        m_bDrawSpawnMarker = false;
        m_bDestructable = false;

        m_bStatic = true;

        // Camera.main must exist here; RenderBeamLinear_Sphere uses this transform every frame.
        m_Camera = Camera.main.transform;

        // The flags are set before the base Awake runs.
        base.Awake();

        if (pPlayer)
        {
            pPlayer.AddGenerator(this);
        }
    }
	
	/// <summary>
	/// Zero parts marks the node as unlinked; UpdateBeam only calls this while m_nParts is above 0.
	/// </summary>
	void ClearBeam()
	{
        m_nParts = 0;
        m_fOneOverParts = 0;
	}


	public void HitWallCheck()
	{
		// Unlinked nodes have no planes, so HitTest is skipped for them.
		if (m_NextGenerator && HitTest())
        {
            PlayHitSFX();
			pPlayer.HitWall(m_vPlane4_Normal);
		}
	}
	
	public void LateUpdate()
	{
        // Fade in/out beam on spawn/despawn
        if (m_fTTL <= 0.5f)
        {
            // Over the last half second of life the fade tracks TTL: for example, TTL 0.3 gives
            // 0.6.
            m_fFade = m_fTTL * 2;
        }
        else if (m_fFade < 1)
        {
            // Otherwise it rises at 2 per second, going from 0 to 1 in half a second.
            m_fFade += Time.deltaTime * 2;
            if (m_fFade >= 1) m_fFade = 1;
        }

        if (Application.isPlaying == true)
        {
            Update();

            DrawBeamPulse2_Static();
        }
        else
        {
            // In the editor the beam is always fully shown.
            m_fFade = 1;
            Update();
            
            DrawBeamPulse2_Static();
        }
        
        if (m_bRender)
        {            
            if (m_fFade > 0)
                RenderBeamLinear_Sphere();
        }
    }

    void DrawBeamNoise()
    {
    }

    void DrawBeamNoise_Sphere()
    {
    }

    /// <summary>
    /// Fills m_Points along the straight chord at steps of m_fOneOverParts.
    /// </summary>
    void DrawBeamLinear()
    {
        Vector3 p1 = m_transform.position;
        Vector3 p2 = m_NextGenerator.position;

        for (int i = 0; i < m_Points.Length; i++)
        {
            Vector3 pos = Vector3.Lerp(p1, p2, m_fOneOverParts * i);
            m_Points[i] = pos;
        }
    }
 
    /// <summary>
    /// Same as DrawBeamLinear but along the arc, using Slerp.
    /// </summary>
    void DrawBeamLinear_Sphere()
    {
        Vector3 p1 = m_transform.position;
        Vector3 p2 = m_NextGenerator.position;

        for (int i = 0; i < m_Points.Length; i++)
        {
            Vector3 pos = Vector3.Slerp(p1, p2, m_fOneOverParts * i);
            m_Points[i] = pos;
        }
    }

    /// <summary>
    /// Walks the arc in m_nParts + 1 columns by repeatedly applying the rotation from p1 to the
    /// first sample. It writes three vertices per column, offset sideways by half of m_fSize,
    /// perpendicular to both the beam direction and the view direction.
    /// </summary>
    void RenderBeamLinear_Sphere()
    {
        Vector3 p1 = m_transform.position;
        Vector3 p2 = m_NextGenerator.position;

        if(m_fFade<1.0f)
        {
            // back is the midpoint direction at p1's radius. At fade 0 both ends collapse onto it;
            // at fade 1 they keep their full positions.
            Vector3 back = Vector3.Normalize(p1 + p2) * p1.magnitude;

            p1 = Vector3.Slerp(back, p1, m_fFade);
            p2 = Vector3.Slerp(back, p2, m_fFade);
        }

        Vector3 pos = Vector3.Slerp(p1, p2, m_fOneOverParts);
        Vector3 dir = Vector3.Normalize(pos - p1);

        Quaternion quat = Quaternion.FromToRotation( p1, pos );

        int count = 0;

        // The inclusive bound gives m_nParts + 1 columns, matching the (m_nParts + 1) * 3 vertices
        // from GenerateMesh.
        for (int i = 0; i <= m_nParts; i++)
        {
            Vector3 campos = Vector3.Normalize( m_Camera.position-p1 );
            Vector3 v1 = Vector3.Cross(campos, dir);
            // Example: m_fSize 3 puts the outer vertices 1.5 units on either side of the centre
            // line.
            Vector3 v = Vector3.Normalize(v1) * m_fSize*0.5f;

            // Subtracting this node's position turns world points into mesh-local offsets.
            m_generatorMesh.vertices[count++] = v + p1 - m_transform.position;
            m_generatorMesh.vertices[count++] = p1 - m_transform.position;
            m_generatorMesh.vertices[count++] = -v + p1 - m_transform.position;
            
            dir = quat * dir;
            p1 = quat * p1;
        }

        
        m_generatorMesh.mesh.vertices = m_generatorMesh.vertices;
    }
   

    void DrawBeamPulse()
    {
        Vector3 p1 = m_transform.position;
        Vector3 p2 = m_NextGenerator.position;

        // Fills m_Points along the straight chord.
        for (int i = 0; i < m_Points.Length; i++)
        {
            Vector3 pos = Vector3.Lerp(p1, p2, m_fOneOverParts * i);
            m_Points[i] = pos;

            float var = m_fSizeMax + m_fSizeMin;
            float fAmp = m_fSizeMax - m_fSizeMin;
            float a = Mathf.Sin(Time.time * m_fFrequency + i * m_fModifier);

            float amt = Mathf.Abs(a) * fAmp + m_fSizeMin;
        }
    }
 
    void DrawBeamPulse_Sphere()
    {
        Vector3 p1 = m_transform.position;
        Vector3 p2 = m_NextGenerator.position;

        // Fills m_Points along the arc.
        for (int i = 0; i < m_Points.Length; i++)
        {
            Vector3 pos = Vector3.Slerp(p1, p2, m_fOneOverParts * i);
            m_Points[i] = pos;

            float amt = Mathf.Abs(Mathf.Sin(Time.time * m_fFrequency + i * m_fModifier)) * (m_fSizeMax - m_fSizeMin) + m_fSizeMin;
        }
    }

    void DrawBeamPulse_Static()
    {
        for (int i = 0; i < m_Points.Length; i++)
        {
            float a = Mathf.Sin(Time.time * m_fFrequency + i * m_fModifier);

            float amt = Mathf.Abs(a) * (m_fSizeMax-m_fSizeMin) + m_fSizeMin;
        }
    }

    void DrawBeamPulse2()
    {
        float a = Mathf.Abs(Mathf.Sin(Time.time * m_fFrequency)) * (m_fSizeMax - m_fSizeMin) + m_fSizeMin;

        Vector3 p1 = m_transform.position;
        Vector3 p2 = m_NextGenerator.position;

        for (int i = 0; i < m_Points.Length; i++)
        {
            Vector3 pos = Vector3.Lerp(p1, p2, m_fOneOverParts * i);
            m_Points[i] = pos;
        }
    }

    /// <summary>
    /// Needs m_NextGenerator to carry a UnitGenerator and m_Points to hold at least 2 entries.
    /// </summary>
    void DrawBeamPulse2_Sphere()
    {

        UnitGenerator unit = (UnitGenerator)m_NextGenerator.gameObject.GetComponent(typeof(UnitGenerator));

        m_vNextGeneratorPos = unit.qAngularPos * Vector3.forward * 25;

        // |sin| makes the width pulse from m_fSizeMin to m_fSizeMax. With frequency 1 it peaks at
        // t = pi/2 (3.75 with Start's values) and repeats every pi seconds.
        m_fSize = Mathf.Abs(Mathf.Sin(Time.time * m_fFrequency)) * (m_fSizeMax - m_fSizeMin) + m_fSizeMin;

        Vector3 p1 = m_transform.position;

        Vector3 h = p1;
        Vector3 d = Vector3.one;
        Vector3 p3 = p1;

        m_Points[0] = p3;

        int i;

        i = 1;

        for (; i < m_Points.Length; i++)
        {
            p3 = Vector3.Slerp(p1, m_vNextGeneratorPos, m_fOneOverParts * i);
            
            m_Points[i] = p3;
            d = MathFast.Normalize(p3 - h);
            // Each step is stored one slot behind, at the index of the point it starts from.
            m_Dirs[i - 1] = d;

            h = p3;
        }

        // m_fLength is the length of one segment, taken from the first two samples.
        m_fLength = Vector3.Distance(m_Points[1], m_Points[0]);

        // After the loop, i equals m_Points.Length, so this fills the final slot with the last
        // step.
        m_Dirs[i - 1] = d;
    }

    void DrawBeamPulse2_Static()
    {
        // Updates only the width; the points and planes stay as they were computed in Start.
        m_fSize = Mathf.Abs(Mathf.Sin(Time.time * m_fFrequency)) * (m_fSizeMax - m_fSizeMin) + m_fSizeMin;
    }

    /// <summary>
    /// While a fade runs, the width falls linearly from m_fSizeMax + 10 to m_fSizeMax; otherwise it
    /// is m_fSizeMax. Example: with m_FadeTime 1, at 0.25 s the width is 7.5 + m_fSizeMax.
    /// </summary>
    void DrawFade()
    {
        float time = Time.time;

        float fade = m_fSizeMax;

        if (m_Fade == Fade_Type.In)
        {
            if (time < m_FadeStartTime + m_FadeTime)
            {
                fade = (time - m_FadeStartTime) / m_FadeTime;

                // Go to 0-10
                fade *= 10;

                fade = 10 - fade + m_fSizeMax;
            }
            else
            {
                // A start time of -1 stops DrawBeam and DrawBeam_Static from calling this again.
                m_FadeStartTime = -1;
                m_Fade = Fade_Type.Out;
            }
        }
        else if (m_Fade == Fade_Type.Out)
        {
            if (time < m_FadeStartTime + m_FadeTime)
            {
                fade = (time - m_FadeStartTime) / m_FadeTime;

                // Go to 0-10
                fade *= 10;

                fade = 10-fade + m_fSizeMax;
            }
            else
            {
                m_FadeStartTime = -1;
                m_Fade = Fade_Type.Out;
            }
        }

        m_fSize = fade;
    }

    /// <summary>
    /// Link type picks the straight (Lerp) or spherical (Slerp) variants. Any beam type other than
    /// Linear, Noise or Pulse falls through to Pulse2. A running fade then overrides the width.
    /// </summary>
    void DrawBeam()
    {
        if (m_typeLink == Link_Type.Linear)
        {
            if (m_typeBeam == Beam_Type.Linear)
            {
                DrawBeamLinear();
            }
            else if (m_typeBeam == Beam_Type.Noise)
            {
                DrawBeamNoise();
            }
            else if (m_typeBeam == Beam_Type.Pulse)
            {
                DrawBeamPulse();
            }
            else
            {
                DrawBeamPulse2();
            }
        }
        else
        {
            if (m_typeBeam == Beam_Type.Linear)
            {
                DrawBeamLinear_Sphere();
            }
            else if (m_typeBeam == Beam_Type.Noise)
            {
                DrawBeamNoise_Sphere();
            }
            else if (m_typeBeam == Beam_Type.Pulse)
            {
                DrawBeamPulse_Sphere();
            }
            else
            {
                DrawBeamPulse2_Sphere();
            }
        }

        if (m_FadeStartTime > 0)
        {
            DrawFade();
        }
    }

    /// <summary>
    /// While a fade runs, only the width is set; a Linear beam type does nothing here.
    /// </summary>
    void DrawBeam_Static()
    {
        if (m_FadeStartTime > 0)
        {
            DrawFade();
        }
        else
        {
            if (m_typeBeam == Beam_Type.Linear)
            {
            }
            else if (m_typeBeam == Beam_Type.Noise)
            {
                if (m_typeLink == Link_Type.Linear)
                {
                    DrawBeamNoise();
                }
                else
                {
                    DrawBeamNoise_Sphere();
                }

            }
            else if (m_typeBeam == Beam_Type.Pulse)
            {
                DrawBeamPulse_Static();
            }
            else
            {
                DrawBeamPulse2_Static();
            }
        }
    }

    /// <summary>
    /// A landed linked node draws either dynamically or statically; a landed unlinked node clears
    /// its beam once; a node that has not landed always draws dynamically if linked.
    /// </summary>
    void UpdateBeam()
    {
        if (m_bLanded)
        {
            if (m_NextGenerator)
            {
                if (!m_bStatic)
                {
                    DrawBeam();
                }
                else
                {
                    DrawBeam_Static();
                }
            }
            else
            {
                if (m_nParts > 0)
                {
                    ClearBeam();
                }
            }
        }
        else
        {
            if (m_NextGenerator)
            {
                DrawBeam();
            }
        }
    }

	/// <summary>
	/// Only for a linked static node; localScale ends on the value it had before.
	/// </summary>
	public override void OnLanded()
	{
		base.OnLanded();

        if (m_NextGenerator && m_bStatic)
        {
            Vector3 temp = m_transform.localScale;
            m_transform.localScale = Vector3.one;
            m_transform.localScale = temp;
        }

	}

	
	/// <summary>
	/// Doesn't call the base implementation.
	/// </summary>
	public override void OnDestroyedV()
	{
		return;
	}

    public void PlayHitSFX()
    {
        if (m_sfxHit)
        {
            // PlayClipAtPoint plays the clip at this node's position without needing an
            // AudioSource on this object.
            AudioSource.PlayClipAtPoint(m_sfxHit, m_transform.position );
        }
    }

    /// <summary>
    /// Computes m_nParts from the current positions and builds the strip mesh, then destroys every
    /// child object.
    /// </summary>
    public void BuildGenerator()
    {
        if (m_NextGenerator)
        {
            // Find angle
            float angle = Mathf.Asin((Vector3.Distance(transform.position, m_NextGenerator.position) / (2.0f * LevelAttributes.GetInstance().orbitRadius)));

            m_nParts = (int)(angle * LevelAttributes.GetInstance().orbitRadius);
            // The same floor of two parts as Start, so the mesh has a column for each point drawn.
            if (m_nParts < 2)
                m_nParts = 2;

            GenerateMesh();
        }

        // Iterating from the last child keeps the remaining indices valid as children are
        // destroyed.
        for (int i = transform.childCount - 1; i >= 0; i--)
            DestroyImmediate(transform.GetChild(i).gameObject);
    }

    /// <summary>
    /// Called from the previous node's Start; HitTest reads the result to relax plane 2.
    /// </summary>
    public void SetPrevGenerator(UnitGenerator u)
    {
        m_PrevGeneratorUnit = u;
    }
}
