using UnityEngine;

/// <summary>
/// The library of score-popup sprites that HUDText keeps a reference to.
/// </summary>
public class ScoreSpritesLib {
}
