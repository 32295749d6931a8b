/*
 * Drives whole levels through LevelTests.Play and Run.Then and checks what play does to the ship,
 * the units, the HUD and the saved prefs. The helpers look objects up afresh on each call, read
 * the HUD as the names of a parent's active children, and reach private fields of the trail pool,
 * the ship and Unit by reflection. Saved starts a level, writes PlayerPrefs and only then loads
 * the Loading scene. Frame loops count 60 frames to a second, as ShotsFor does.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Play in a level: boost, nukes, powerups, enemies, fences, damage, game over, modes.</summary>
public class PlayTests
{
	static readonly string[] Phone = new string[0];
	/// <summary>
	/// Looked up on every use, so it follows the ship of whatever scene was loaded last.
	/// </summary>
	static PlayerSpaceship Ship { get { return (PlayerSpaceship)Object.FindObjectOfType(typeof(PlayerSpaceship)); } }
	static T[] All<T>() where T : Object { return Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
	// The active children of a HUD object whose names start with prefix.
	static string Shown(string parent, string prefix) { return string.Join(" ", GameObject.Find(parent).transform.Cast<Transform>().Where(t => t.gameObject.active && t.name.StartsWith(prefix)).Select(t => t.name)); }
	// The screen point of t as camera c shows it.
	static Vector3 At(Camera c, Transform t) { Vector3 p = c.WorldToScreenPoint(t.position); p.z = 0; return p; }
	// The saved ArcadeHard game of LevelTests.Play at level 1, phase 2, with these settings changed.
	static string Saved(string[] platform, (string, int)[] prefs, params string[] commands)
	{
		// The level is started before the prefs are written, and Loading is loaded after, so the
		// reload finds them in place.
		LevelTests.Play(platform, 1, 2, "wait 0.1");
		foreach (var p in prefs) PlayerPrefs.SetInt(p.Item1, p.Item2);
		Application.LoadLevel("Loading");
		return Run.Then(commands);
	}

	// How far c is from the ship.
	static float ToShip(Component c) { return (c.transform.position - Ship.transform.position).magnitude; }
	// The enemy shots of gun in flight, frame by frame for the given seconds.
	static int[] ShotsFor(string gun, float seconds) { return Enumerable.Range(0, (int)(seconds * 60)).Select(i => { Run.Then("frames 1"); return EnemyShots(gun); }).ToArray(); }
	// The enemy shots in flight in the trail pool (of one gun, if named).
	static int EnemyShots(string gun = null)
	{
		TrailPool pool = TrailPool.GetInstance();
		// Only the first m_nLast entries of the private m_Trails array are looked at; both fields
		// are read by reflection.
		int live = (int)typeof(TrailPool).GetField("m_nLast", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pool);
		// A shot counts when it is not the player's and its time to live is positive; with gun
		// null every such shot counts.
		return ((TrailLT[])typeof(TrailPool).GetField("m_Trails", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pool)).Take(live).Count(t => !t.m_bPlayerOwner && t.m_TTL > 0 && (gun == null || t.m_params.m_weapon.name == gun));
	}

	[Fact]
	public void Fire2OrTheBoostIconDashesRamsWhatItMeetsAndTheIconsRefill()
	{
		LevelTests.Play(LevelTests.Desktop, 1, 1, "wait 4.5", "tap Fire2", "wait 0.5");
		Assert.True(Ship.m_collider.isTrigger && Ship.rigidbody.velocity.magnitude > 60, "the dash");
		Assert.Equal("guiBoost_off", Shown("guiRStickBG", "guiBoost"));
		// The waits add up, so the icons are read 5.2, 6.0, 7.5, 9.0 and 10.5 s after the tap.
		string icons = string.Join(" ", new[] { 4.7f, 0.8f, 1.5f, 1.5f, 1.5f }.Select(s => { Run.Then("wait " + s); return Shown("guiRStickBG", "guiBoost"); }));
		Assert.Equal("guiBoost_1 guiBoost_2 guiBoost_3 guiBoost_4 guiBoost_on", icons);
		Assert.Contains("number guiScore: 200", Run.Then("screen"));
		Assert.True(Ship.m_bShieldActive, "rammed with no harm");
		Assert.True(Ship.rigidbody.velocity.magnitude < 1, "with the stick let go the ship comes to rest");
		// The same dash on the Phone settings, started by clicking the icon instead of tapping
		// Fire2.
		LevelTests.Play(Phone, 1, 1, "wait 4.5", "click guiBoost_on", "wait 0.5");
		Assert.True(Ship.m_collider.isTrigger && Ship.rigidbody.velocity.magnitude > 60, "the dash on the phone");
		LevelTests.NoErrors();
	}

	[Fact]
	public void WhatABoostingShipTouchesTakesItsDamageButNotTheShip()
	{
		LevelTests.Play(LevelTests.Desktop, 1, 1, "wait 4.5", "tap Fire2");
		UnitAsteroid rock = All<UnitAsteroid>()[0];
		// A hand-made collision holding the first asteroid is sent straight to the ship's
		// OnCollisionEnter, so no real contact is needed.
		Ship.SendMessage("OnCollisionEnter", new Collision { gameObject = rock.gameObject });
		Assert.True(rock.m_bDestroyed && Ship.m_bShieldActive);
		LevelTests.NoErrors();
	}

	[Fact]
	public void JumpOrTheNukeIconBlastsTheUnitsAroundAndClearsTheEnemyShots()
	{
		// One nuke is saved, so the first Jump spends it and the second has none to spend.
		Saved(LevelTests.Desktop, new[] { ("gameNukes", 1) }, "wait 3");
		// Steps at most 120 frames, stopping at the first frame with an enemy shot in flight, so
		// the nuke has shots to clear.
		for (int i = 0; i < 120 && EnemyShots() == 0; i++) Run.Then("frames 1");
		Assert.True(EnemyShots() > 0);
		string screen = Run.Then("tap Jump", "screen");
		Assert.Equal(0, EnemyShots());
		Assert.DoesNotContain("guiNuke", screen);
		Assert.Equal("guiNuke_off", Shown("guiLStickBG", "guiNuke_"));
		Run.Then("wait 0.5", "tap Jump");
		Assert.Equal(0, SceneServer.GetInstance().m_nNukes);
		Assert.DoesNotContain(All<Unit>(), u => u is UnitRaven2 || u is UnitSentinel);
		// On the Phone settings the icon does the same job: after the click the count reads 2.
		Assert.Contains("number guiNukes: 2", LevelTests.Play(Phone, 1, 2, "wait 4.6", "click guiNuke_on", "screen"));
		LevelTests.NoErrors();
	}

	[Fact]
	public void UnitsDropPowerupsLabelledOnTheScreenAndEachDoesItsJob()
	{
		LevelTests.Play(LevelTests.Desktop, 1, 2, "wait 4", "tap Jump", "wait 1.5");
		Powerup[] powerups = All<Powerup>();
		Assert.Equal(7, powerups.Length); // the raven's drop and the six supplies
		Camera gui = GameObject.Find("GUI Camera").camera;
		HUDText[] labels = All<HUDText>().Where(t => t.name == "text(Clone)").ToArray();
		// Each powerup needs a label within one pixel of it on screen, the label placed by the GUI
		// camera and the powerup by the main one.
		Assert.All(powerups, p => Assert.Contains(labels, l => (At(gui, l.transform) - At(Camera.main, p.transform)).sqrMagnitude < 1));
		string screen = Run.Then("axis Vertical 1", "wait 0.6", "screen");
		Assert.Contains("number guiScore: 1800", screen); // 800 for the raven and the sentinel, 1000 points
		Assert.Contains("number guiLives: 4", screen);
		Assert.Contains("number guiNukes: 3", screen);
		Assert.True(Ship.m_bShieldActive);
		Assert.Equal("Minigun2", Ship.m_Weapons[Ship.m_nCurrentWeapon].name);
		Assert.Equal(3, typeof(PlayerSpaceship).GetField("m_nPowerDmgMult", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Ship));
		Assert.Single(All<HUDText>(), t => t.name == "text(Clone)");
		LevelTests.NoErrors();
	}

	[Fact]
	public void AsteroidsDriftOnTheSphereAndBigOnesSplitWhenShot()
	{
		LevelTests.Play(LevelTests.Desktop, 1, 2, "wait 4", "tap Jump", "wait 3");
		UnitAsteroid[] big = All<UnitAsteroid>();
		Vector3[] from = big.Select(a => a.transform.position).ToArray();
		Run.Then("wait 0.5");
		Assert.All(big, a => Assert.Equal(25, a.transform.position.magnitude, 0));
		Assert.All(big, a => Assert.True((a.transform.position - from[System.Array.IndexOf(big, a)]).magnitude > 0.5f, "it drifts"));
		Run.Then("axis Vertical1 1", "wait 0.6");
		UnitAsteroid[] pieces = All<UnitAsteroid>().Where(a => a.name == "AsteroidSpr(Clone)").ToArray();
		// The two pieces are found by their clone name; each must be at scale 0.7 and moving
		// faster than 1.
		Assert.Equal(2, pieces.Length);
		Assert.All(pieces, a => Assert.Equal(0.7f, a.transform.localScale.x, 2));
		Assert.All(pieces, a => Assert.True(a.rigidbody.velocity.magnitude > 1, "the pieces fly off"));
		LevelTests.NoErrors();
	}

	[Fact]
	public void TheBomberLaysMinesThatCountDownAndBlowAndTheCannonFiresOnlyAheadAndTurns()
	{
		LevelTests.Play(LevelTests.Desktop, 1, 1, "wait 4.5", "tap Jump");
		Ship.m_bGodMode = true;
		Run.Then("wait 5.7");
		UnitBomber bomber = All<UnitBomber>().Single();
		UnitCannon cannon = All<UnitCannon>().Single();
		Vector3 at = bomber.transform.position;
		// The mine nearest the bomber's position is taken as the one it has just laid, so its
		// timer still reads between 3 and 4.
		UnitStaticExplosive mine = All<UnitStaticExplosive>().OrderBy(m => (m.transform.position - at).magnitude).First();
		Assert.InRange(mine.m_fDetonationTimer, 3, 4);
		Assert.True(ShotsFor("EnemyGun", 1.2f).Max() > 0, "the cannon fires");
		// The ship flies over the cannon that aims at it and holds a spot 6 units behind it.
		Vector3 behind = (cannon.transform.position * 2 - Ship.transform.position).normalized * 25;
		Camera cam = Camera.main;
		float lastShot = 0;
		// 240 frames, 4 s: the first 120 bring the ship behind the cannon, the last 120 check that
		// it holds fire.
		for (int i = 0; i < 240; i++)
		{
			if (i == 120)
			{
				// A dot product under -5 puts the ship more than 5 units behind the plane the
				// cannon faces out of.
				Assert.True(Vector3.Dot(cannon.transform.forward, Ship.transform.position - cannon.transform.position) < -5, "the ship is behind the cannon");
				lastShot = cannon.m_WeaponsFireTime[0];
			}
			Vector3 d = cam.WorldToScreenPoint(behind) - cam.WorldToScreenPoint(Ship.transform.position);
			// The stick is full at 5 units or more from the spot and scales down inside that, so
			// the ship settles: 2.5 units away gives 0.5.
			d.z = 0; d = d.normalized * Mathf.Min(1, (Ship.transform.position - behind).magnitude / 5);
			// Invariant formatting keeps the decimal point a dot; the three commands are joined
			// with | only to be split again.
			Run.Then(System.FormattableString.Invariant($"axis Horizontal {d.x}|axis Vertical {d.y}|frames 1").Split('|'));
		}
		Assert.Equal(lastShot, cannon.m_WeaponsFireTime[0]); // no shot for the last 2 s
		Quaternion aim = cannon.transform.rotation;
		Run.Then("axis Horizontal 0.2", "wait 2");
		Assert.True(Quaternion.Angle(aim, cannon.transform.rotation) > 5, "the cannon turns after the ship");
		Run.Then("wait 1");
		// Since the timer read 3 to 4, 8.2 s have passed (1.2, 4, 2 and 1), so the mine has blown;
		// a destroyed object tests false.
		Assert.False(mine, "the mine blew");
		Assert.Equal(0, TrailLT.m_nFired);
		Assert.True((bomber.transform.position - at).magnitude > 3, "the bomber flies on");
		Assert.True(All<UnitStaticExplosive>().Length > 1, "and lays more");
		LevelTests.NoErrors();
	}

	[Fact]
	public void TheSentinelChasesFiringSalvosAndTheRavenTurnsChargesAndFires()
	{
		// The debug menu's god mode keeps the ship alive while they fight it.
		LevelTests.Play(LevelTests.Desktop, 1, 2, "wait 0.5");
		Ship.m_bGodMode = true;
		Run.Then("wait 2.1");
		UnitSentinel sentinel = All<UnitSentinel>().Single();
		UnitRaven2 raven = All<UnitRaven2>().Single();
		float far = ToShip(sentinel);
		Vector3 heading = raven.transform.forward;
		Assert.InRange(Vector3.Dot(raven.transform.forward, raven.transform.position.normalized), -0.03f, 0.03f); // level over the surface
		int[] salvo = ShotsFor("SalvoGun", 2.6f);
		// More than 2 units closer, and moving within about 26 degrees of the ship's direction,
		// the angle whose cosine is 0.9.
		Assert.True(ToShip(sentinel) < far - 2 && Vector3.Dot(sentinel.rigidbody.velocity.normalized, (Ship.transform.position - sentinel.transform.position).normalized) > 0.9f, "the sentinel closes in");
		// Each frame becomes 1 with shots in flight or 0 without; the pattern needs a burst, a gap
		// and a second burst, as in 0011100110.
		Assert.Matches("1+0+1", string.Concat(salvo.Select(n => n > 0 ? 1 : 0)));
		Run.Then("wait 2");
		Assert.True(Vector3.Dot(heading, raven.transform.forward) < 0, "the raven turns to the ship");
		float speed = raven.rigidbody.velocity.magnitude;
		Assert.True(ShotsFor("EnemyGun", 2).Max() > 0, "the raven fires");
		Assert.True(raven.rigidbody.velocity.magnitude > speed + 1, "the raven charges");
		LevelTests.NoErrors();
	}

	[Fact]
	public void TheFenceDrawsItsBeamBetweenItsGeneratorsAndHoldsTheShipBack()
	{
		LevelTests.Play(LevelTests.Desktop, 1, 2, "wait 4", "tap Jump", "wait 2");
		// Exactly one generator has a next generator set; it is the start of the beam, and to is
		// its end.
		UnitGenerator from = All<UnitGenerator>().Single(g => g.m_NextGenerator), to = from.m_NextGeneratorUnit;
		Vector3[] beam = from.m_generatorMesh.mesh.vertices;
		// The beam's vertices are offsets from the first generator, so vertex 1 lies on it and the
		// last but one at the other generator, within 0.01.
		Assert.Equal(Vector3.zero, beam[1]);
		Assert.True((beam[beam.Length - 2] - (to.transform.position - from.transform.position)).magnitude < 0.01f, "the beam ends at the other generator");
		// The beam lies in the plane through the centre and both generators; their cross product
		// is its normal, so a dot product's sign tells the side.
		Vector3 across = Vector3.Cross(from.transform.position, to.transform.position).normalized;
		// side is +1 or -1 for the ship's starting side; past keeps the deepest point reached
		// beyond the plane, starting from 0.
		float side = System.Math.Sign(Vector3.Dot(Ship.transform.position, across)), past = 0;
		// Flown into the beam and let go there, the ship is pushed back to its side each time it
		// crosses, and it flies away from the fence.
		Run.Then("axis Horizontal 1", "wait 1.5", "axis Horizontal 0");
		for (int i = 0; i < 90; i++) { Run.Then("frames 1"); past = System.Math.Min(past, Vector3.Dot(Ship.transform.position, across) * side); }
		Assert.True(past > -0.3f, "the ship is back on its side");
		Run.Then("axis Horizontal -1", "wait 1");
		Assert.True(Vector3.Dot(Ship.transform.position, across) * side > 5, "the ship flies away");
		LevelTests.NoErrors();
		// Two generators half a degree apart, the beam mesh built as the editor builds it before
		// the first one starts, draw a beam of the two parts that they count.
		LevelTests.Play(LevelTests.Desktop, 1, 2, "wait 0.1");
		Transform wave = GameObject.Find("Asteroids").transform.Find("Phase2").Cast<Transform>().Single(w => w.Find("Generator0"));
		UnitGenerator[] fence = { wave.Find("Generator1").GetComponent<UnitGenerator>(), wave.Find("Generator0").GetComponent<UnitGenerator>() };
		for (int i = 0; i < 2; i++)
		{
			// Euler angles of 10 and 9.5 degrees put the generators half a degree apart, about
			// 0.22 units at radius 25.
			fence[i].qAngularPos = Quaternion.Euler(10 - i * 0.5f, -20, 0);
			fence[i].transform.position = fence[i].qAngularPos * Vector3.forward * 25;
			fence[i].gameObject.active = true;
		}
		fence[1].BuildGenerator();
		Run.Then("wait 1");
		Assert.Equal(9, fence[1].m_generatorMesh.mesh.vertices.Length);
		LevelTests.NoErrors();
	}

	[Fact]
	public void AHitTakesTheShieldThenALifeAndAGunLevelAndTheShipComesBack()
	{
		Saved(LevelTests.Desktop, new[] { ("gameMinigunLvl", 2) }, "wait 2.5", "tap Fire3");
		Assert.Equal("Minigun2", Ship.m_Weapons[Ship.m_nCurrentWeapon].name);
		SceneServer server = SceneServer.GetInstance();
		for (int i = 0; i < 1800 && Ship.m_bShieldActive; i++) Run.Then("frames 1");
		Assert.Equal(3, server.nLivesNum);
		// Then up to 1800 more frames until a life is lost; with it the gun drops to Minigun1.
		for (int i = 0; i < 1800 && server.nLivesNum == 3; i++) Run.Then("frames 1");
		Assert.Equal("Minigun1", Ship.m_Weapons[Ship.m_nCurrentWeapon].name);
		Assert.False(Ship.renderer.enabled || Ship.IsControllable());
		Assert.Contains("number guiLives: 2", Run.Then("wait 3.1", "screen"));
		Assert.True(Ship.renderer.enabled && Ship.IsControllable() && Ship.m_bShieldActive, "the ship is back with its shield");
		LevelTests.NoErrors();
	}

	[Fact]
	public void WithNoLivesLeftTheGameOverPageCountsTheScoreUpAndRestartPlaysAgain()
	{
		Saved(Phone, new[] { ("gameLifes", 0), ("gameScore", 2000) });
		string counted = "";
		for (int i = 0; i < 3600 && !counted.EndsWith(" 2800"); i++)
		{
			string screen = Run.Then("frames 1", "screen");
			int at = screen.IndexOf("text ScoreVal: ");
			// 15 is the length of "text ScoreVal: "; the value runs from there to the end of its
			// line.
			string val = at < 0 ? null : screen.Substring(at + 15, screen.IndexOf('\n', at) - at - 15);
			// A value is added only when it differs from the last one kept, so each step of the
			// count shows once.
			if (val != null && !counted.EndsWith(" " + val)) counted += " " + val;
		}
		// Each of the first three values is a quarter above the last: 280 × 1.25 is 350, and 437.5
		// shows as 437.
		Assert.Matches("^ 280 350 437 .* 2800$", counted); // 2000 saved and the raven and the sentinel
		Assert.Contains("text GameOverText: GAME OVER", Run.Then("screen"));
		string again = Run.Then("wait 1", "click RESTART", "wait 2", "screen");
		Assert.Contains("texture guiStart Phase 1", again);
		Assert.Contains("number guiLives: 3", again);
		Assert.Contains("number guiScore: 0", again);
		LevelTests.NoErrors();
	}

	[Fact]
	public void EachModeSetsItsUnitsItsGunsItsDowngradesAndItsPowerups()
	{
		// mode, survival loop: landing time, asteroid health and speed (of 100 and 1), laser at the start,
		// after an upgrade and a downgrade, and whether a powerup is asked for after 30 s
		var modes = new[] {
			(Game_Mode.ArcadeHard, 0, 1.25f, 100, 1f, "Laser1", "Laser1", true), (Game_Mode.Training, 0, 1.4f, 100, 1f, "Laser1", "Laser2", false),
			(Game_Mode.HardCore, 0, 1.25f, 100, 1f, "LaserHC", "LaserHC", false), (Game_Mode.Casual, 0, 1.5f, 50, 0.8f, "LaserHC", "LaserHC", false),
			(Game_Mode.ArcadeNormal, 0, 1.4f, 65, 0.85f, "Laser2", "Laser3", true), (Game_Mode.Survival, 2, 1.25f, 140, 1.1f, "Laser3", "Laser3", true) };
		FieldInfo target = typeof(Unit).GetField("fTargetSpeed", BindingFlags.Instance | BindingFlags.NonPublic);
		foreach (var m in modes)
		{
			Saved(LevelTests.Desktop, new[] { ("gameMode", (int)m.Item1), ("survivalLoop", m.Item2), ("gameActivePhase", 1), ("gameScore", 0) }, "wait 2");
			SceneServer server = SceneServer.GetInstance();
			Assert.Equal(m.Item3, Unit.m_fLandingTimeTotal);
			Assert.Equal(Enumerable.Repeat(m.Item4, 4), All<UnitAsteroid>().Select(a => a.iHealth));
			Assert.Equal(m.Item5, server.GetSpeedMultiplier(), 3);
			Assert.Equal(m.Item1 + " " + m.Item6, m.Item1 + " " + Ship.m_Weapons[0].name);
			// Speeds forced on a unit take the mode's multiplier once.
			UnitAsteroid rock = All<UnitAsteroid>()[0];
			rock.SetMinMaxSpeed(10, 10);
			// Ten times the multiplier, taken once: 8 in Casual, 11 in Survival rather than 12.1.
			Assert.Equal(10 * m.Item5, (float)target.GetValue(rock), 3);
			rock.SetMinMaxSpeed(new Vector2(10, 10));
			Assert.Equal(10 * m.Item5, (float)target.GetValue(rock), 3);
			// An upgrade then a downgrade of weapon 0; in Training and ArcadeNormal the gun ends
			// one laser up, so the two do not cancel there.
			server.UpgradeCannon();
			server.DowngradeWeapon(0);
			Assert.Equal(m.Item1 + " " + m.Item7, m.Item1 + " " + Ship.m_Weapons[0].name);
			Run.Then("wait 28.5");
			Assert.Equal(m.Item8, SceneServer.m_RequestedPowerup != null);
		}
		LevelTests.NoErrors();
	}

	[Fact]
	public void SurvivalLoopsBackToTheFirstPhaseWithTougherUnits()
	{
		Saved(LevelTests.Desktop, new[] { ("gameMode", (int)Game_Mode.Survival), ("survivalLoop", 0) }, "wait 4", "tap Jump", "wait 5", "tap Jump", "wait 10", "click Back", "wait 3");
		Assert.Equal(1, PlayerPrefs.GetInt("survivalLoop"));
		Assert.Equal(3, PlayerPrefs.GetInt("gameCannonLvl")); // the start's two levels up, saved at the phase end
		Assert.Contains("texture guiStart Phase 1", Run.Then("screen"));
		// Loop 1 gives health 120 and speed 1.05, between ArcadeHard's 100 and 1 and the 140 and
		// 1.1 the mode test expects at loop 2.
		Assert.Equal(new[] { 120, 120, 120, 120 }, All<UnitAsteroid>().Select(a => a.iHealth));
		Assert.Equal(1.05f, SceneServer.GetInstance().GetSpeedMultiplier(), 3);
		LevelTests.NoErrors();
	}
}
