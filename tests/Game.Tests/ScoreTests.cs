/*
 * Runs the game against a local ScoreServer made for each test and checks what it uploads and what
 * the score pages show. Server starts one and fills it through its own upload page, Level loads a
 * saved game pointed at it, and Highscores walks the menu to the highscore page. The server is
 * stopped in a finally block or, in the last test, partway through.
 */
using System.Linq;
using System.Net.Http;
using UnityEngine;
using Xunit;

/// <summary>Through the score server stand-in: the upload, the ranking HUD and the highscore tables.</summary>
public class ScoreTests
{
	/// <summary>
	/// Blocks until the page's text arrives.
	/// </summary>
	static string Get(ScoreServer server, string page) { return new HttpClient().GetStringAsync(server.Url + "/" + page).Result; }

	// A server that holds the uploads "name|score|game|id".
	static ScoreServer Server(params string[] uploads)
	{
		ScoreServer server = new ScoreServer(0);
		// Each upload is split into name, score, game and id and sent to the upload page, the name
		// URL-escaped and crc fixed as x.
		foreach (string[] f in uploads.Select(u => u.Split('|')))
			Get(server, "upload_hiscore.php?playerName=" + WWW.EscapeURL(f[0]) + "&score=" + f[1] + "&crc=x&game=" + f[2] + "&id=" + f[3]);
		return server;
	}

	// A saved ArcadeHard game of "Ann B" on the desktop, loaded after the splash as the menu's
	// Start loads it, with the game pointed at the server.
	internal static string Level(ScoreServer server, int lives, int score, params string[] commands)
	{
		Run.Play(new[] { "--platform", "desktop", "--scores", server.Url }, "wait 0.1");
		// The prefs give game 0, the ArcadeHard of the menu's table, from phase 1 with the lives
		// and score asked for and three nukes.
		foreach (var p in new[] { ("gameMode", 0), ("startLevel", 1), ("gameActivePhase", 1), ("gameLifes", lives), ("gameNukes", 3), ("gameScore", score), ("gameMinigunLvl", -1), ("gameBouncerLvl", -1), ("gameCannonLvl", -1) })
			PlayerPrefs.SetInt(p.Item1, p.Item2);
		PlayerPrefs.SetString("playerName", "Ann B");
		Application.LoadLevel("Loading");
		return Run.Then(commands);
	}

	// The highscores page of the menu, after the splash and the title, with the game pointed at the server.
	static string Highscores(ScoreServer server, params string[] settings)
	{
		Run.Play(settings.Concat(new[] { "--scores", server.Url }).ToArray(), "wait 0.1");
		PlayerPrefs.SetInt("firstTimeStart", 0);
		// Clicking 480 320 at 5 s passes the title, then HIGHSCORES opens the page.
		return Run.Then("wait 4.9", "click 480 320", "wait 1", "click HIGHSCORES", "wait 1", "screen");
	}

	[Fact]
	public void APhaseEndUploadsTheScoreWithItsBonus()
	{
		ScoreServer server = Server();
		try
		{
			Assert.Contains("button Back \"CONTINUE\"", Level(server, 3, 0, "wait 4", "tap Jump", "wait 5", "tap Jump", "wait 10", "screen"));
			ScoreServer.Upload up = Assert.Single(server.Uploads);
			// The one upload carries the saved player name, the score the game saved, game 0 and
			// id "0".
			Assert.Equal(("Ann B", PlayerPrefs.GetInt("gameScore"), 0, "0"), (up.Name, up.Score, up.Game, up.Id));
			Assert.True(up.Score > 1500, "the score and the bonus");
		}
		finally { server.Stop(); }
	}

	[Fact]
	public void AGameOverUploadsTheScore()
	{
		ScoreServer server = Server();
		try
		{
			// With no lives left, the nuke clears the rocks and the cannon that comes next shoots the ship.
			string screen = Level(server, 0, 250, "wait 4.5", "tap Jump", "wait 20", "screen");
			Assert.Contains("text GameOverText: GAME OVER", screen);
			// The score shown on the game over page is the one that was uploaded.
			Assert.Contains("text ScoreVal: " + server.Uploads[0].Score + "\n", screen);
			Assert.Equal("Ann B", server.Uploads[0].Name);
			Assert.DoesNotContain("guiRankingPos", screen);
		}
		finally { server.Stop(); }
	}

	[Fact]
	public void TheRankingHudShowsTheRankOfTheCurrentScore()
	{
		// Eve's 900 is in game 4, so only the three game-0 scores rank: 250 falls below 300 and
		// above 200, at position 2.
		ScoreServer server = Server("Bob|100|0|b", "Cid|200|0|c", "Dee|300|0|d", "Eve|900|4|e");
		try
		{
			string screen = Level(server, 3, 250, "wait 21", "screen");
			Assert.Contains("number guiScore: 250", screen);
			Assert.Contains("number guiRankingPos: 2", screen);
		}
		finally { server.Stop(); }
	}

	[Fact]
	public void EachHighscoreButtonOpensItsTableFilledFromTheServer()
	{
		var modes = new[] { ("CASUAL", 3), ("ARCADE NORMAL", 4), ("ARCADE HARD", 0), ("HARDCORE", 2), ("SURVIVAL", 5) };
		// Each mode gets a leader Top n with 100n and Ann B with 50n; for ARCADE NORMAL, game 4,
		// these are 1004 and 504.
		ScoreServer server = Server(modes.SelectMany(m => new[] { "Top " + m.Item2 + "|100" + m.Item2 + "|" + m.Item2 + "|t", "Ann B|50" + m.Item2 + "|" + m.Item2 + "|0" }).ToArray());
		try
		{
			Highscores(server);
			foreach ((string button, int mode) in modes)
			{
				string table = Run.Then("click " + button, "wait 3", "screen");
				Assert.Contains("text Player: \tAnn B\n\t2\n\t50" + mode + "\n", table);
				Assert.Contains("text Names: Top " + mode + "\nAnn B\nPlayer\n", table);
				Assert.Contains("text Scores: 100" + mode + "\n50" + mode + "\n0\n", table);
				Run.Then("click Back", "wait 1");
			}
		}
		finally { server.Stop(); }
	}

	[Fact]
	public void WithTheServerStoppedThePageSaysSoAndShowsTheTableSavedLast()
	{
		ScoreServer server = Server("Bob|300|0|b", "Ann B|200|0|0");
		Highscores(server);
		Run.Then("click ARCADE HARD", "wait 3");
		server.Stop();
		// The second start reuses the first run's prefs folder, so the table saved on the first
		// visit is there once the server is gone.
		string table = Highscores(server, "--prefs", Run.Prefs) + Run.Then("click ARCADE HARD", "wait 3", "screen");
		Assert.Contains("text Message: Unable to connect\nto highscores server!", table);
		Assert.Contains("text Player: \tAnn B\n\t2\n\t200\n", table);
		Assert.Contains("text Names: Bob\nAnn B\nPlayer\n", table);
		Assert.Contains("text Scores: 300\n200\n0\n", table);
		table = Run.Then("click OK", "wait 1", "screen");
		Assert.DoesNotContain("Unable to connect", table);
		Assert.Contains("text Names: Bob\nAnn B\nPlayer\n", table);
	}
}
