using UnityEngine;

namespace Example
{
	/// <summary>
	/// The scenes and prefabs of the build, registered with the engine under their names.
	/// </summary>
	public static class Scenes
	{
		public static readonly string[] RaceScenes = { "GreenFields", "Hawaii", "RedRock3", "SandDunes" };

		public static void Register()
		{
			EngineHost.RegisterScene("Menu", MenuScene.Build);
			EngineHost.RegisterScene("LoadingScene", BuildLoadingScene);
			foreach (string map in RaceScenes)
			{
				string name = map;
				EngineHost.RegisterScene(name, delegate { RaceScene.Build(name); });
			}
			Prefabs.Register();
		}

		static void BuildLoadingScene()
		{
			Make.Add<LoadingScene>("LoadingScene", null);
			Make.Add<Camera>("MainCamera", null).tag = "MainCamera";
		}
	}
}
