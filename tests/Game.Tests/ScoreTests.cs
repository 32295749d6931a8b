using System.Net.Http;
using UnityEngine;
using Xunit;

/// <summary>Issue 7: the score server stand-in, the upload, the ranking HUD and the highscore tables.</summary>
public class ScoreTests
{
	static string Get(ScoreServer server, string page) { return new HttpClient().GetStringAsync(server.Url + "/" + page).Result; }

	[Fact]
	public void TheServerRanksEachIdsBestAndHashesItsAnswer()
	{
		ScoreServer server = new ScoreServer(0);
		try
		{
			foreach (string up in new[] { "Ann B|500|a", "Cid|700|c", "Ann B|900|a", "Dee|900|d", "Eve|50|e" })
			{
				string[] f = up.Split('|');
				Get(server, "upload_hiscore.php?playerName=" + WWW.EscapeURL(f[0]) + "&score=" + f[1] + "&crc=x&game=" + (f[2] == "e" ? 2 : 1) + "&id=" + f[2]);
			}
			Assert.Equal("3", Get(server, "rankingpos1.php?score=800&game=1"));
			string[] answer = Get(server, "hiscore1.php?playerName=Cid&score=0&crc=x&game=1&id=c").Split('\n', 2);
			Assert.Equal("Cid\n3\n700\n3\nAnn B\n900\nDee\n900\nCid\n700", answer[1]);
			Assert.Equal(System.Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.ASCII.GetBytes(answer[1]))), answer[0]);
			Assert.StartsWith("Zed\n4\n0\n", Get(server, "hiscore1.php?playerName=Zed&score=0&crc=x&game=1&id=z").Split('\n', 2)[1]);
		}
		finally { server.Stop(); }
	}
}
