using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Playing a level: "Loading" loads it by startLevel; phases, HUD, score, menus.</summary>
public class LevelTests
{
	static readonly string[] Desktop = { "--platform", "desktop" };

	/// <summary>A saved ArcadeHard game (3 lives, 3 nukes) at a level and phase, loaded as the
	/// menu's Start and Continue load it: the splash, then "Loading".</summary>
	static string Play(string[] settings, int level, int phase, params string[] commands)
	{
		Run.Play(settings, "wait 0.1");
		foreach (var p in new[] { ("gameMode", 0), ("startLevel", level), ("gameActivePhase", phase), ("gameLifes", 3), ("gameNukes", 3), ("gameMinigunLvl", -1), ("gameBouncerLvl", -1), ("gameCannonLvl", -1) })
			PlayerPrefs.SetInt(p.Item1, p.Item2);
		Application.LoadLevel("Loading");
		return Run.Then(commands);
	}

	static PlayerSpaceship Ship { get { return (PlayerSpaceship)Object.FindObjectOfType(typeof(PlayerSpaceship)); } }
	static void NoErrors() { Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception") || l.Contains("Error")); }

	[Fact]
	public void AContinuedGameStartsAtItsSavedPhase()
	{
		string screen = Play(new string[0], 1, 2, "wait 1", "screen");
		Assert.Contains("texture guiStart Phase 2 alpha", screen);
		Assert.Contains("number guiLives: 3", screen);
		Assert.Contains("number guiNukes: 3", screen);
		NoErrors();
	}

	[Fact]
	public void TheBannerAndTheZoomInComeFirstThenTheShipFlies()
	{
		Play(Desktop, 1, 1, "wait 0.1", "axis Horizontal 1", "wait 1.5");
		Assert.False(Ship.IsControllable());
		Assert.Equal(new Vector3(0, 0, 25), Ship.transform.position);
		Assert.Contains("texture guiStart Phase 1", Run.Then("screen"));
		Run.Then("wait 3");
		Assert.True(Ship.IsControllable());
		Assert.DoesNotContain("texture guiStart", Run.Then("screen"));
		Assert.True((Ship.transform.position - new Vector3(0, 0, 25)).magnitude > 5, "the ship flew: " + Ship.transform.position);
	}

	[Fact]
	public void TheStickFliesTheShipRoundThePlanetAndTheCameraFollows()
	{
		Play(new string[0], 1, 1, "wait 2.5", "touch 1 200 160", "drag 1 300 160", "wait 3", "lift 1");
		Vector3 ship = Ship.transform.position, camera = Camera.main.transform.position;
		Assert.Equal(25, ship.magnitude, 1);
		Assert.True(ship.z < 20, "the ship went round");
		Assert.True(Vector3.Dot(ship.normalized, camera.normalized) > 0.98f, "the camera is over the ship");
	}
}
