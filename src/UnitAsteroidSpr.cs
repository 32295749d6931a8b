/*
 * Subclass of UnitAsteroid that adds no members, so it behaves exactly like it.
 */
using UnityEngine;

public class UnitAsteroidSpr : UnitAsteroid
{
}
