// Stand-in for the game's score server (the real one is not here). It listens on 127.0.0.1 and
// answers the three pages the game asks for, from the uploads it keeps in memory; it checks no crc.
//   upload_hiscore.php?playerName=&score=&game=&id=   keeps the upload
//   rankingpos1.php?score=&game=                       the rank that score takes in the game
//   hiscore1.php?playerName=&score=&game=&id=          the MD5 of the rest, then the player's name,
//       rank and best score, the count of rows, and the top 100 as name and score lines
// A game's table holds each id's best upload (the first one on a tie), highest first.
// Start: dotnet run --project stubs/ScoreServer -- PORT
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;

public sealed class ScoreServer
{
	public sealed class Upload { public string Name, Id; public int Score, Game; }

	readonly HttpListener m_listener = new HttpListener();
	readonly List<Upload> m_uploads = new List<Upload>();
	public readonly int Port;

	/// <summary>Starts listening on 127.0.0.1:port; port 0 takes a free one.</summary>
	public ScoreServer(int port)
	{
		if (port == 0)
		{
			var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		Port = port;
		m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		m_listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	public string Url { get { return "http://127.0.0.1:" + Port; } }

	public Upload[] Uploads { get { lock (m_uploads) return m_uploads.ToArray(); } }

	public void Stop() { m_listener.Close(); }

	static void Main(string[] args)
	{
		ScoreServer server = new ScoreServer(args.Length > 0 ? int.Parse(args[0]) : 8080);
		Console.WriteLine("score server on " + server.Url + " (start the game with --scores " + server.Url + ")");
		Thread.Sleep(Timeout.Infinite);
	}

	void Serve()
	{
		while (true)
		{
			HttpListenerContext context;
			try { context = m_listener.GetContext(); }
			catch (Exception) { return; }
			int status = 200;
			string body;
			try { body = Answer(context.Request.Url.AbsolutePath, HttpUtility.ParseQueryString(context.Request.Url.Query)); }
			catch (Exception e) when (e is FormatException || e is ArgumentNullException) { status = 400; body = e.Message; }
			if (body == null) { status = 404; body = "not found"; }
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			context.Response.StatusCode = status;
			context.Response.ContentType = "text/plain; charset=utf-8";
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}

	string Answer(string page, NameValueCollection q)
	{
		if (page != "/upload_hiscore.php" && page != "/rankingpos1.php" && page != "/hiscore1.php") return null;
		int game = int.Parse(q["game"]), score = int.Parse(q["score"]);
		lock (m_uploads)
		{
			switch (page)
			{
				case "/upload_hiscore.php":
					m_uploads.Add(new Upload { Name = q["playerName"].Replace('\n', ' ').Replace('\r', ' '), Score = score, Game = game, Id = q["id"] });
					return "ok";
				case "/hiscore1.php":
					List<Upload> table = Table(game);
					Upload mine = table.Find(u => u.Id == q["id"]) ?? new Upload { Name = q["playerName"], Score = score };
					StringBuilder rest = new StringBuilder();
					rest.Append(mine.Name + "\n" + Rank(table, mine.Score) + "\n" + mine.Score + "\n" + Math.Min(table.Count, 100));
					for (int i = 0; i < table.Count && i < 100; i++) rest.Append("\n" + table[i].Name + "\n" + table[i].Score);
					return Md5(rest.ToString()) + "\n" + rest;
				default: // rankingpos1.php
					return Rank(Table(game), score).ToString();
			}
		}
	}

	// Each id's best upload in the game, highest first, the earlier first on a tie.
	List<Upload> Table(int game)
	{
		return m_uploads.Where(u => u.Game == game).GroupBy(u => u.Id).Select(g => g.OrderByDescending(u => u.Score).First())
			.OrderByDescending(u => u.Score).ThenBy(u => m_uploads.IndexOf(u)).ToList();
	}

	// 1 + the count of ids whose best is higher.
	static int Rank(List<Upload> table, int score) { return 1 + table.FindAll(u => u.Score > score).Count; }

	// As the game hashes: lower-case hex MD5 of the text's ASCII bytes.
	static string Md5(string text)
	{
		StringBuilder sb = new StringBuilder();
		foreach (byte b in MD5.HashData(Encoding.ASCII.GetBytes(text))) sb.Append(b.ToString("x2"));
		return sb.ToString();
	}
}
