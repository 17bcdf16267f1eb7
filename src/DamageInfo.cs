/*
 * Serializable damage record pairing an amount with a bullet, rocket or skill kind.
 */
using System;
using UnityEngine;

[Serializable]
public class DamageInfo {

	public float dmg;
	public enum Type {bullet, rocket, skill = 3};
	public Type _type;
}
