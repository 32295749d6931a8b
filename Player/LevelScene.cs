// The level scenes (build indices 1, 3, 4 and 5), loaded additively over "Loading": the planet,
// the cameras, the HUD, the pools, the player with the weapons, the unit prefabs and the phases
// with their waves. Objects are made in the start order: the HUD, then the player, then the scene
// server.
using System;
using UnityEngine;

public static partial class Scenes
{
	const int HudLayer = 14;
	static Material s_mat;
	static Mesh s_quad;

	static void Level()
	{
		s_mat = new Material(Shader.Find("Diffuse"));
		s_mat.mainTexture = new Texture2D(1, 1);
		s_quad = new Mesh();
		s_quad.vertices = new[] { new Vector3(-1, -1, 0), new Vector3(1, -1, 0), new Vector3(1, 1, 0), new Vector3(-1, 1, 0) };
		s_quad.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };
		s_quad.triangles = new[] { 0, 1, 2, 2, 3, 0 };

		Transform scene = Obj("Scene", null).transform;
		Painted("Skybox", scene);
		GameObject planet = Painted("Planet", scene), atmosphere = Painted("Atmosphere", scene);
		planet.layer = 9; atmosphere.layer = 10;
		Light sun = Obj("Sun", Obj("Main Lights", null).transform, typeof(Light)).light;
		Obj("StaticObjects", null); Obj("Projectiles", null); Obj("Dot3Light", null, typeof(Dot3Light));
		foreach (string t in new[] { "dbg", "units", "details", "ctrls", "skip", "off" }) Obj(t, Obj("Texts", Obj("2D", null).transform).transform);
		FXManager fx = Obj("FX", null, typeof(FXManager)).GetComponent<FXManager>();
		fx.m_FX = new Transform[8];
		for (int i = 0; i < fx.m_FX.Length; i++)
		{
			// A pool of one blank effect for each index launched (deaths 0 and 2, hits 6, markers 7).
			fx.m_FX[i] = Obj("fx" + i, fx.transform).transform;
			Obj("fx", fx.m_FX[i]).active = false;
		}
		LevelAttributes la = Obj("LevelAttributes", null, typeof(LevelAttributes)).GetComponent<LevelAttributes>();
		la.orbitRadius = 25; la.spawnRadius = 40;
		la.planet = planet.transform; la.atmosphere = atmosphere.transform; la.flareLight = sun; la.flareAsset = new Flare();
		la.matFlash = la.matUnits = s_mat; la.audioFX_Hit = la.audioFX_Explode = new AudioClip();
		Obj("TrailPool", null, typeof(TrailPool)).GetComponent<TrailPool>().NumTrails = 128;
		DynamicMeshRenderer dmr = Obj("DynamicMeshRenderer", null, typeof(DynamicMeshRenderer)).GetComponent<DynamicMeshRenderer>();
		DynamicMesh[] meshes = new DynamicMesh[6];
		for (int i = 0; i < 6; i++) { meshes[i] = Painted("mesh" + i, dmr.transform, typeof(DynamicMesh)).GetComponent<DynamicMesh>(); meshes[i].m_spritesBuffSize = 256; }
		dmr.m_meshParticlesAdd = meshes[0]; dmr.m_meshParticlesAlpha = meshes[1]; dmr.m_meshGlows = meshes[2];
		dmr.m_meshTrails = meshes[3]; dmr.m_meshNumbers = meshes[4]; dmr.m_meshNumbersSmall = meshes[5];

		GameObject main = Obj("Main Camera", null, typeof(Camera), typeof(AudioListener), typeof(CameraScrolling), typeof(CameraFocus));
		main.tag = "MainCamera";
		main.camera.cullingMask = ~(1 << HudLayer | 1 << 21);
		CameraScrolling scrolling = main.GetComponent<CameraScrolling>();
		scrolling.FovStart = 100;
		scrolling.m_CameraFX = Painted("CameraFX", main.transform, typeof(CameraFX)).GetComponent<CameraFX>();
		scrolling.m_anaglyphMaterial = new Material(s_mat);
		Obj("Bloom Camera", main.transform, typeof(Camera), typeof(BloomFX));
		foreach (string eye in new[] { "Left Camera", "Right Camera" })
			Obj(eye, main.transform, typeof(Camera), typeof(StereoCam)).GetComponent<StereoCam>().m_renderTexture = new RenderTexture(256, 256, 16);

		Hud();
		GameObject start = Obj("guiStart", null, typeof(GUITexture), typeof(StartFX));
		start.transform.position = new Vector3(0.5f, 0.7f, 0);
		StartFX startFX = start.GetComponent<StartFX>();
		startFX.m_PhaseTextures = new[] { Banner("Phase 1"), Banner("Phase 2") };
		startFX.m_PausedTexture = Banner("Paused");

		Transform enemyTrail = Shot("EnemyTrail");
		Weapon enemyGun = Gun("EnemyGun", enemyTrail, 1f, 0.4f, 1), salvoGun = Gun("SalvoGun", enemyTrail, 0.15f, 0.4f, 1);
		salvoGun.m_nSalvoRepeats = 3; salvoGun.m_fSalvoLength = 1.5f;
		GameObject player = Painted("Player", null, typeof(Rigidbody), typeof(SphereCollider), typeof(TrailRenderer), typeof(PlayerSpaceship));
		player.layer = 15;
		// The ship coasts to a stop when the stick and the boost let go; against that drag the boost
		// pushes harder, to the speeds it reaches with none (about 650 with the stick, 450 without).
		player.rigidbody.drag = 1;
		PlayerSpaceship ship = player.GetComponent<PlayerSpaceship>();
		ship.m_fBoostMultiplier = 10;
		ship.m_trailRenderer = player.GetComponent<TrailRenderer>();
		ship.m_audioBoost = new[] { new AudioClip() };
		ship.m_JoystickLeft = Stick("/GUI Camera/GUI/guiLStick", 100);
		ship.m_JoystickRight = Stick("/GUI Camera/GUI/guiRStick", 660);
		Obj("ShieldL", player.transform); Obj("ShieldR", player.transform);
		Obj("Emitter", player.transform, typeof(ParticleEmitter)); Obj("Emitter2", player.transform, typeof(ParticleEmitter));
		main.GetComponent<CameraFocus>().targets = new[] { main.transform, player.transform };

		GameObject root = Obj("Asteroids", null, typeof(AudioSource), typeof(SceneServer));
		SceneServer server = root.GetComponent<SceneServer>();
		server.m_SFXNuke = new AudioClip();
		server.m_Weapons = new[] { Weapon_Type.Cannon, Weapon_Type.Minigun, Weapon_Type.Bouncer };
		Transform laser = Shot("LaserTrail"), minigun = Shot("MinigunTrail"), bouncer = Shot("BouncerTrail");
		// Damage and health are on the scale of the ship's ram (200) and the nuke (up to 1000).
		server.m_WeaponCannonLvls = new[] { Gun("Laser1", laser, 0.3f, 1, 100), Gun("Laser2", laser, 0.2f, 1, 150), Gun("Laser3", laser, 0.15f, 1, 200) };
		server.m_WeaponMinigunLvls = new[] { Gun("Minigun1", minigun, 0.1f, 0.8f, 40), Gun("Minigun2", minigun, 0.07f, 0.8f, 50), Gun("Minigun3", minigun, 0.05f, 0.8f, 60) };
		server.m_WeaponBouncerLvls = new[] { Gun("Bouncer1", bouncer, 0.4f, 0.6f, 125), Gun("Bouncer2", bouncer, 0.3f, 0.6f, 150), Gun("Bouncer3", bouncer, 0.25f, 0.6f, 175) };
		server.m_WeaponCannonHardCore = Gun("LaserHC", laser, 0.25f, 1, 125);
		server.m_WeaponMinigunHardCore = Gun("MinigunHC", minigun, 0.08f, 0.8f, 45);
		server.m_WeaponBouncerHardCore = Gun("BouncerHC", bouncer, 0.35f, 0.6f, 140);
		foreach (Weapon w in new[] { server.m_WeaponBouncerLvls[0], server.m_WeaponBouncerLvls[1], server.m_WeaponBouncerLvls[2], server.m_WeaponBouncerHardCore })
		{
			w.m_typeFire = Fire_Type.Triangle; w.m_nTrails = 3;
			w.m_qAngleMin = Quaternion.Euler(0, 0, -15); w.m_qAngleStep = Quaternion.Euler(0, 0, 15);
		}

		Powerup life = Pickup("PowerupLife", Powerup_Type.Life, 1), nuke = Pickup("PowerupNuke", Powerup_Type.Nuke, 1);
		Powerup gun = Pickup("PowerupWeapon", Powerup_Type.Weapon, (int)Weapon_Type.Minigun);
		Powerup points = Pickup("PowerupPoints", Powerup_Type.Points, 1000), shield = Pickup("PowerupShield", Powerup_Type.Shield, 1);
		Powerup power = Pickup("PowerupDamage", Powerup_Type.PowerDamage, 3);
		power.m_fVal = 10;
		UnitStaticExplosive mine = UnitPrefab<UnitStaticExplosive>("Mine", 50, 50);
		mine.gameObject.layer = 12;
		mine.m_bExplosionDelayed = true; mine.m_fDetonationTimer = 4; mine.m_fExplosionRadius = 6;
		UnitBomber bomber = UnitPrefab<UnitBomber>("Bomber", 150, 300);
		bomber.m_BombPrefab = mine;
		Powerup[] powerups = { life, nuke, gun, null };
		UnitAsteroid asteroid = UnitPrefab<UnitAsteroid>("Asteroid", 100, 100);
		UnitAsteroid asteroidSpr = UnitPrefab<UnitAsteroidSpr>("AsteroidSpr", 100, 100);
		asteroid.m_ChildrenAsteroid = asteroidSpr.m_ChildrenAsteroid = new Transform[0];
		// A big asteroid that splits in two: Build makes the fragments under it, as the editor does.
		UnitAsteroid big = UnitPrefab<UnitAsteroid>("BigAsteroid", 200, 200);
		big.m_ChildrenAsteroid = new[] { asteroidSpr.transform, asteroidSpr.transform };
		big.Build();
		Engine.MakePrefab(big.gameObject).active = true;
		// Big rocks, enough for steady hits to take the multiplier to x2 in phase 1.
		AddPhase(root.transform, powerups, Wave(Spawner(big, 30, false)),
			Wave(Spawner(asteroid, 3, true), Spawner(asteroidSpr, 1, false)),
			Wave(Spawner(bomber, 1, false), Spawner(UnitPrefab<UnitCannon>("Cannon", 150, 300, enemyGun), 1, false), Spawner(mine, 1, false)));
		// The supplies come across the ship from the units, all at one spot.
		GameObject[] supplies = Array.ConvertAll(new[] { life, gun, points, shield, nuke, power }, p => Spawner(p, 1, false));
		foreach (GameObject s in supplies) s.GetComponent<Spawn>().m_fAngleStart = 180;
		AddPhase(root.transform, powerups, Wave(supplies),
			Wave(Spawner(UnitPrefab<UnitRaven2>("Raven", 150, 400, enemyGun), 1, true), Spawner(UnitPrefab<UnitSentinel>("Sentinel", 150, 400, salvoGun), 1, false)),
			Fence(Wave(Spawner(big, 2, false))));
	}

	// An energy fence to the right of the ship in a wave: a generator linked to a second one, placed
	// by the ship when the wave starts (the second first, as it must stand when the first starts).
	// They get a time to live, without which the beam never fades in.
	static WaveAttributes Fence(WaveAttributes wave)
	{
		UnitGenerator next = null;
		for (int i = 1; i >= 0; i--)
		{
			GameObject go = Painted("Generator" + i, wave.transform, typeof(Rigidbody), typeof(SphereCollider), typeof(AudioSource), typeof(UnitGenerator));
			go.layer = 12;
			UnitGenerator g = go.GetComponent<UnitGenerator>();
			g.bRandomizeSpawnAngle = false; g.qAngularPos = Quaternion.Euler(i == 0 ? -10 : 10, -20, 0); g.m_fTTL = 60;
			g.m_Weapons = new Weapon[0];
			if (next) g.m_NextGenerator = next.transform;
			next = g;
			go.active = false;
		}
		return wave;
	}

	// The HUD under "/GUI Camera" (an orthographic camera 4 high): the numbers and the icons the
	// player taps, placed on the screen as on the phone.
	static void Hud()
	{
		GameObject guiCamera = Obj("GUI Camera", null, typeof(Camera));
		Camera cam = guiCamera.camera;
		cam.orthographic = true; cam.orthographicSize = 4; cam.depth = 1; cam.cullingMask = 1 << HudLayer; cam.clearFlags = CameraClearFlags.Depth;
		Transform gui = Obj("GUI", guiCamera.transform).transform;
		Transform mult = HudIcon("guiMultiplierVal", gui, 0, 3.5f, false).transform;
		mult.gameObject.AddComponent<MeshRenderer>().sharedMaterial = s_mat;
		mult.gameObject.AddComponent<MultiplierFX>();
		HudNumber("guiScore", mult, 4, 3.5f);
		HudNumber("guiLives", HudIcon("guiShips", mult, -3, 3.5f, false).transform, -2.5f, 3.5f);
		HudNumber("guiMultiplier", mult, -0.5f, 3.5f);
		HudIcon("guiMultiplierX", mult, 0, 3.5f, false);
		Transform left = Obj("guiLStickBG", gui).transform;
		HudNumber("guiNukes", left, -4.5f, -1.5f);
		HudIcon("guiMenu", left, -5.3f, 3.5f, true);
		HudIcon("guiNuke_on", left, -5, -2.5f, true);
		HudIcon("guiNuke_off", left, -5, -2.5f, false);
		Transform right = Obj("guiRStickBG", gui).transform;
		HudIcon("guiBoost_on", right, 5, -1, true);
		foreach (string b in new[] { "guiBoost_off", "guiBoost_1", "guiBoost_2", "guiBoost_3", "guiBoost_4" }) HudIcon(b, right, 5, -1, false);
		foreach (string w in new[] { "guiW_Laser", "guiW_Minigun", "guiW_Bouncer" }) HudIcon(w, right, 5, -3, true);
		Obj("guiLStick", gui);
		Transform stick = Obj("guiRStick", gui).transform;
		foreach (string w in new[] { "Laser", "Minigun", "Bouncer" }) HudIcon(w, stick, 3.5f, -3, false);
		HudNumber("guiRankingPos", HudIcon("guiRanking", gui, 0, 2.5f, false).transform, 0, 2.5f);
		Transform texts = Obj("Texts", guiCamera.transform).transform;
		Painted("text", texts, typeof(MeshFilter), typeof(HUDText), typeof(HUDIcon)).layer = HudLayer;
		Painted("textScore", texts, typeof(TextMesh), typeof(HUDText));
	}

	// A touch stick on the GUI object at path: a 200 pixel square from pixel (x, 60).
	static Joystick2 Stick(string path, float x)
	{
		GameObject go = GameObject.Find(path);
		go.AddComponent<GUITexture>().pixelInset = new Rect(x, 60, 200, 200);
		return go.AddComponent<Joystick2>();
	}

	// An object with a renderer that shows the placeholder material.
	static GameObject Painted(string name, Transform parent, params Type[] components)
	{
		GameObject go = Obj(name, parent, typeof(MeshRenderer));
		go.renderer.sharedMaterial = s_mat;
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	static Texture2D Banner(string name) { Texture2D t = new Texture2D(1, 1); t.name = name; return t; }

	// A HUD object at (x, y) on the GUI camera's plane; a button has a collider to tap.
	static GameObject HudIcon(string name, Transform parent, float x, float y, bool button)
	{
		GameObject go = Obj(name, parent, button ? new[] { typeof(BoxCollider) } : new Type[0]);
		go.layer = HudLayer;
		go.transform.position = new Vector3(x, y, 5);
		return go;
	}

	static void HudNumber(string name, Transform parent, float x, float y)
	{
		HUDNumbers n = HudIcon(name, parent, x, y, false).AddComponent<HUDNumbers>();
		n.m_Material = s_mat;
		n.m_UVScale = new Vector2(0.1f, 1);
	}

	// A projectile prefab: the pool reads its mesh, glow mesh, collider and material.
	static Transform Shot(string name)
	{
		GameObject go = Painted(name, null, typeof(MeshFilter), typeof(SphereCollider), typeof(Trail));
		go.GetComponent<MeshFilter>().sharedMesh = s_quad;
		go.GetComponent<Trail>().m_GlowMesh = s_quad;
		return Engine.MakePrefab(go).transform;
	}

	// A live weapon with its projectile, fire rate, lifetime and damage.
	static Weapon Gun(string name, Transform trail, float rate, float ttl, int damage)
	{
		Weapon w = Obj(name, null, typeof(Weapon)).GetComponent<Weapon>();
		w.m_trail = trail; w.m_FireRate = rate; w.m_TTL = ttl; w.m_Damage = damage;
		return w;
	}

	// A unit prefab of type T with its health, score and weapons.
	static T UnitPrefab<T>(string name, int health, int score, params Weapon[] weapons) where T : Unit
	{
		GameObject go = Painted(name, null, typeof(Rigidbody), typeof(SphereCollider), typeof(AudioSource), typeof(T));
		T u = go.GetComponent<T>();
		u.iHealth = health; u.iScore = score; u.m_Weapons = weapons;
		int n = weapons.Length;
		u.m_WeaponsDir = new Vector3[n]; u.m_WeaponsOffset = new Vector3[n]; u.m_WeaponsDelay = new float[n]; u.m_WeaponsAngle = new float[n];
		u.m_WeaponsFireTime = new float[n]; u.m_WeaponsSalvoTime = new float[n]; u.m_WeaponsSalvoRepeatNum = new int[n];
		u.m_WeaponsCurrentAngle = new Quaternion[n];
		for (int i = 0; i < n; i++) { u.m_WeaponsDir[i] = Vector3.forward; u.m_WeaponsCurrentAngle[i] = Quaternion.identity; }
		Engine.MakePrefab(go);
		return u;
	}

	static Powerup Pickup(string name, Powerup_Type type, int val)
	{
		Powerup p = UnitPrefab<Powerup>(name, 1, 0);
		p.m_type = type; p.m_nVal = val; p.m_name = name;
		p.collider.isTrigger = true;
		return p;
	}

	// A spawn of count units of one prefab in a ring around the player; one of them may carry a
	// powerup of the phase.
	static GameObject Spawner(Unit prefab, int count, bool powerup)
	{
		GameObject go = Obj("Spawn " + prefab.name, null);
		Spawn s = go.AddComponent<Spawn>();
		s.m_pObjects = new[] { prefab.transform };
		s.m_nUnits = count; s.m_fDelay = 0.5f; s.m_fRangeStart = 15; s.m_fRangeEnd = 25;
		s.bRandomizeSpawnAngle = false; s.qAngularPos = Quaternion.identity; s.m_bSpawnPowerup = powerup; s.m_Weapons = new Weapon[0];
		return go;
	}

	// A wave: its spawns as children; the phase chains the waves.
	static WaveAttributes Wave(params GameObject[] spawns)
	{
		WaveAttributes w = Obj("Wave", null, typeof(WaveAttributes)).GetComponent<WaveAttributes>();
		foreach (GameObject s in spawns) s.transform.parent = w.transform;
		w.gameObject.SetActiveRecursively(false);
		return w;
	}

	// A phase under the scene server, with one Phase per mode it serves: its waves, each killed
	// wave starting the next, and "Finish" after the last. A side wave (phase 1's big rocks, phase
	// 2's supplies) comes with the second wave, outside that chain, and leaves with the phase.
	static void AddPhase(Transform root, Powerup[] powerups, WaveAttributes side, params WaveAttributes[] waves)
	{
		GameObject go = Obj("Phase" + (root.childCount + 1), root);
		GameObject finish = Obj("Finish", null, typeof(FinishLevel));
		finish.active = false;
		for (int i = 0; i < waves.Length; i++)
		{
			waves[i].transform.parent = go.transform;
			waves[i].m_ActivateOnKillAll = new[] { i + 1 < waves.Length ? waves[i + 1].gameObject : finish };
		}
		if (side)
		{
			side.transform.parent = go.transform;
			waves[0].m_ActivateOnKillAll = new[] { waves[1].gameObject, side.gameObject };
		}
		finish.transform.parent = go.transform;
		foreach (Game_Mode mode in new[] { Game_Mode.ArcadeHard, Game_Mode.Training, Game_Mode.HardCore })
		{
			Phase p = go.AddComponent<Phase>();
			p.m_GameMode = mode; p.m_FirstWave = waves[0].gameObject; p.m_Powerups = powerups;
			p.m_PowerupLimits = new[] { 1, 1, 1, 0 }; p.m_PowerupRatios = new[] { 0.4f, 0.3f, 0.3f, 0 };
		}
		go.active = false;
	}
}
