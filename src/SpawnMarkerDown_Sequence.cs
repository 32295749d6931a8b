/// <summary>
/// SpawnMarkerDown phase; it starts at Landing and one step later reaches Scale.
/// </summary>
public enum SpawnMarkerDown_Sequence {
	Landing = 0,
	Scale = 1
}
