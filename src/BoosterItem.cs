/*
 * Serializable record pairing a GameItems type with two integer prizes and an icon.
 */
using System;
using UnityEngine;

[Serializable]
public class BoosterItem
{
	public GameItems Type;
	public int OnePrize;
	public int TenPrize;
	public Sprite Icon;
}
