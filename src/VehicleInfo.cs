/*
 * A vehicle entry: its Id, texts, unlock price, paints and achievement.
 */
using System;

[Serializable]
public class VehicleInfo
{
	public string Id;
	public string Name;
	public string Description;
	public int UnlockPrice;
	public VehiclePaintInfo[] paints;
	public SocialHelper.AchievementID AchievementID;
}
