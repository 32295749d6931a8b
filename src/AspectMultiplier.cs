/*
 * Serializable pair of floats, an aspect and a multiplier, which Unity can store in inspector
 * fields.
 */
using System;
using UnityEngine;

[Serializable]
public class AspectMultiplier
{
	public float aspect;
	public float multiplier;
}
