/*
 * A map entry; its Id is the scene the loading scene loads.
 */
using System;

[Serializable]
public class MapInfo
{
	public string Id;
	public string Name;
	public string InfoTop;
	public int UnlockEvent;
}
