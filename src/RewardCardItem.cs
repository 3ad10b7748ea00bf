/*
 * A reward card's button, icon, item type, name and quantity.
 */
using System;
using UnityEngine.UI;

[Serializable]
public struct RewardCardItem
{
	public Button Btn;
	public Image Icon;
	public GameItems Type;
	public string name;
	public int quantity;
}
