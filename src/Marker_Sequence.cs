/// <summary>
/// SpawnMarker stage; the value indexes its per-stage arrays, and End stops the marker.
/// </summary>
public enum Marker_Sequence {
	Start = 0,
	FadeIn = 1,
	End = 2
}
