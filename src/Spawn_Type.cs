/// <summary>
/// How a Spawn places its units: Circle, at the spawn Point, along a Line, or stepped (Line2).
/// </summary>
public enum Spawn_Type {
	Circle,
	Point,
	Line,
	Line2
}
