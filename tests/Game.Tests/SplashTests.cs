/*
 * Starts the program from scratch through Run.Play and checks the splash fade, the prefs a first
 * run writes, the move on to the menu, and that a large display is taken as a tablet.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SplashTests
{
	[Fact]
	public void SplashFadesWritesFirstRunPrefsAndAsksForTheMenu()
	{
		string early = Run.Play("wait 0.5", "screen");
		// Alpha 0.50 at 0.5 s and 0.25 at 3.75 s.
		Assert.Contains("texture Splash alpha 0.50", early);
		Assert.Contains("texture Splash alpha 0.25", Run.Then("wait 3.25", "screen"));
		string prefs = Run.PrefsFile();
		Assert.Contains("f\toptionCameraZoom\t100", prefs);
		Assert.Contains("i\toptionGuiMode\t0", prefs);
		Assert.Contains("i\tgameVersion\t2", prefs);
		Assert.Contains("i\toptionAutopause\t0", prefs);
		Assert.Contains("scene Splash", Run.Then("screen"));
		Assert.Contains("scene Menu_LT", Run.Then("wait 0.3", "screen"));
	}

	[Fact]
	public void ALargeDisplayCountsAsATablet()
	{
		Run.Play(new[] { "--display", "2048x1536@132" }, "wait 0.1");
		Assert.Contains("i\toptionGuiMode\t1", Run.PrefsFile());
	}
}
