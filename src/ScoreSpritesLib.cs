using UnityEngine;

/// <summary>
/// The library of score-popup sprites that HUDText keeps a reference to; nothing in the game uses
/// it, so it holds nothing.
/// </summary>
public class ScoreSpritesLib {
}
