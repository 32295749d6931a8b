/*
 * Checks single scripts on hand-built objects after Engine.Reset, with no scene loaded: the stats
 * page's counting, the on-screen stick's touch tracking, Perlin2 noise and MathFast's vector
 * helpers. The tests step the engine themselves, and those that run frames check Engine.Log for
 * exceptions.
 */
using UnityEngine;
using Xunit;

public class ScriptTests
{
	static readonly string[] Labels = { "PHASE SCORE", "LIVES 2 * 500", "NUKES 1 * 1000", "TIME 30 * 100", "RATIO 87% * 10000", "TOTAL SCORE" };

	static GameObject Line(string name, Transform parent)
	{
		GameObject line = new GameObject(name);
		line.AddComponent<TextMesh>();
		line.AddComponent<MeshRenderer>();
		line.transform.parent = parent;
		GameObject shadow = new GameObject(name + " shadow");
		shadow.AddComponent<TextMesh>();
		shadow.AddComponent<MeshRenderer>();
		shadow.transform.parent = line.transform;
		return line;
	}

	/// <summary>
	/// Every shadow must show the same text; a hidden line reads as null.
	/// </summary>
	static string Shown(GameObject line)
	{
		string text = line.GetComponent<TextMesh>().text;
		foreach (Transform child in line.transform) Assert.Equal(text, child.GetComponent<TextMesh>().text);
		return line.renderer.enabled ? text : null;
	}

	/// <summary>A stats page: six label and six value lines, each with a shadow; woken once filled in.</summary>
	static MenuStats Page(out GameObject[] labels, out GameObject[] values)
	{
		GameObject page = new GameObject("stats");
		// The page stays inactive while its lines and fields are filled in, so that it wakes with
		// them set.
		page.active = false;
		MenuStats stats = page.AddComponent<MenuStats>();
		labels = new GameObject[6];
		values = new GameObject[6];
		for (int i = 0; i < 6; i++)
		{
			labels[i] = Line("label" + i, page.transform);
			values[i] = Line("value" + i, page.transform);
		}
		stats.m_LayersText = labels;
		stats.m_LayersVal = values;
		page.active = true;
		return stats;
	}

	[Fact]
	public void MenuStatsCountsEachLineUpToItsValue()
	{
		Engine.Reset();
		SceneServer.m_GameMode = Game_Mode.ArcadeHard;
		GameObject[] labels, values;
		Page(out labels, out values);
		Assert.Null(Shown(values[0]));

		// The total is the 20000 plus the four bonuses, 1000 + 1000 + 3000 + 8700, giving 33700;
		// 0.876 shows as 87%.
		MenuStats.Setup(30, 5000, 2, 1, 0.876f, 20000);
		string[] expected = { "5000", "1000", "1000", "3000", "8700", "33700" };
		// Steps at most 2000 frames until the last line has counted up to its value.
		for (int frame = 0; frame < 2000 && Shown(values[5]) != expected[5]; frame++) Engine.Step();
		for (int i = 0; i < 6; i++)
		{
			Assert.Equal(Labels[i], Shown(labels[i]));
			Assert.Equal(expected[i], Shown(values[i]));
		}

		// Training: lives count 50 each and every line shows at once.
		Engine.Reset();
		SceneServer.m_GameMode = Game_Mode.Training;
		Page(out labels, out values);
		MenuStats.Setup(30, 5000, 2, 1, 0.876f, 20000);
		// One step shows every line: 20000 + 100 + 1000 + 3000 + 8700 = 32800.
		Engine.Step();
		Assert.Equal("LIVES 2 * 50", Shown(labels[1]));
		Assert.Equal("100", Shown(values[1]));
		Assert.Equal("32800", Shown(values[5]));
		// The mode is static, so it is set back for the tests after.
		SceneServer.m_GameMode = Game_Mode.ArcadeHard;
		Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Exception"));
	}

	[Fact]
	public void Joystick2FollowsTheFingerThatBeganOnItUntilItLifts()
	{
		Engine.Reset();
		GameObject go = new GameObject("stick");
		Joystick2 stick = go.AddComponent<Joystick2>();
		go.transform.position = new Vector3(0.25f, 0.25f, 0f);
		// The inset is 100 pixels wide around the point, so the stick's radius is 50 pixels.
		go.guiTexture.pixelInset = new Rect(-50f, -50f, 100f, 100f);
		Vector3 centre = new Vector3(0.25f * Screen.width, 0.25f * Screen.height, 0f);

		// A finger that begins off the stick never takes it, even when it slides over it.
		Input.Touch(1, centre + new Vector2(200f, 0f), iPhoneTouchPhase.Began);
		Engine.Step();
		Input.Touch(1, centre, iPhoneTouchPhase.Moved);
		Engine.Step();
		Assert.Equal(0, stick.tapCount);
		Assert.Equal(0f, stick.position.x);

		// 25 and -10 pixels from the centre over a 50 pixel radius give 0.5 and -0.2.
		Input.Touch(0, centre + new Vector2(25f, -10f), iPhoneTouchPhase.Began);
		Engine.Step();
		Assert.Equal(1, stick.tapCount);
		Assert.Equal(0.5f, stick.position.x, 4);
		Assert.Equal(-0.2f, stick.position.y, 4);

		// Beyond the edge the stick stays at length 1.
		Input.Touch(0, centre + new Vector2(300f, 300f), iPhoneTouchPhase.Moved);
		Engine.Step();
		// A pull of 300, 300 is scaled to length 1, 0.7071 on each axis.
		Assert.Equal(0.7071f, stick.position.x, 3);
		Assert.Equal(0.7071f, stick.position.y, 3);

		Input.Touch(0, centre, iPhoneTouchPhase.Ended);
		Engine.Step();
		Assert.Equal(0, stick.tapCount);
		Assert.Equal(0f, stick.position.x);
		Assert.Equal(0f, stick.position.y);
		Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Exception"));
	}

	[Fact]
	public void Perlin2IsZeroAtWholeNumbersWithinOneAndSmooth()
	{
		Engine.Reset();
		Perlin2 perlin = new Perlin2();
		float max = 0f;
		for (int i = 0; i < 20000; i++)
		{
			// x runs from -50 to about 224.2.
			float x = i * 0.01371f - 50f;
			float v = perlin.Noise(x);
			Assert.InRange(v, -1f, 1f);
			// The slope is at most 2 * (1 + 1.875), so a step of 0.001 moves it less than 0.006.
			Assert.True(Mathf.Abs(perlin.Noise(x + 0.001f) - v) < 0.006f);
			max = Mathf.Max(max, Mathf.Abs(v));
		}
		// The largest value seen must pass 0.5, so the noise is not flat.
		Assert.True(max > 0.5f);
		for (int n = -40; n <= 40; n++) Assert.Equal(0f, perlin.Noise(n));
	}

	static void Same(Vector3 expected, Vector3 actual)
	{
		// Vectors match when they are less than 1e-6 apart.
		Assert.True((expected - actual).magnitude < 1e-6f, expected + " != " + actual);
	}

	[Fact]
	public void MathFastMatchesVector3NormalizeAndCross()
	{
		Engine.Reset();
		// Includes the zero vector and very short ones, checked like the rest against
		// Vector3.Normalize.
		Vector3[] vs = { new Vector3(3f, -4f, 12f), new Vector3(0.001f, 0f, -0.002f), Vector3.zero, new Vector3(1e-6f, 0f, 0f), new Vector3(-7f, 2.5f, 0.3f) };
		foreach (Vector3 a in vs)
		{
			Vector3 expected = Vector3.Normalize(a);
			Same(expected, MathFast.Normalize(a));
			Vector3 v = a;
			Same(expected, MathFast.Normalize(ref v));
			Vector3 result;
			MathFast.Normalize(ref v, out result);
			Same(expected, result);
			// The out overload leaves its input as it was.
			Same(a, v);
			// The same variable as input and output must still give the normalized vector.
			MathFast.Normalize(ref v, out v);
			Same(expected, v);
			foreach (Vector3 b in vs)
			{
				Vector3 l = a, r = b;
				Same(Vector3.Cross(a, b), MathFast.Cross(ref l, ref r));
			}
		}
	}
}
