/*
 * Serializable reward entry holding a GameItems type, a quantity and an image.
 */
using System;
using UnityEngine;

[Serializable]
public class DailyReardItem
{
	public GameItems type;
	public int quantity;
	public Sprite Image;
}
