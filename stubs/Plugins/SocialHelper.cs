// Stand-in for the Play Games sign-in and achievements helper: the player is never signed in, so progress
// reports are dropped and the achievements UI answers false.
using System;

public class SocialHelper
{
	public enum AchievementID
	{
		gates10,
		gates100,
		gates300,
		pins10,
		pins100,
		pins500,
		rookie,
		amateur,
		pro,
		car1,
		car2,
		car3
	}

	private static SocialHelper instance;

	public static SocialHelper Instance
	{
		get
		{
			if (instance == null)
				instance = new SocialHelper();
			return instance;
		}
	}

	public void ReportAchievementProgress(AchievementID id, double progress)
	{
	}

	public void ShowAchievementsUI(Action<bool> result)
	{
		if (result != null)
			result(false);
	}
}
