// The start: the Unity player's part for the game's first scene, 'logo', and no more.
using UnityEngine;

static class Program
{
	static void Main()
	{
		bool ended = false;
		EngineHost.SceneBuilder = name =>
		{
			// Scenes are Unity assets and are not here: the player builds only 'logo', whose one object
			// holds the splash sound and LogoMain. Any other scene is logged by the engine and ends the run.
			if (name != "logo")
			{
				ended = true;
				return false;
			}
			GameObject logo = new GameObject("LogoMain");
			logo.AddComponent<AudioSource>();
			logo.AddComponent<LogoMain>();
			return true;
		};
		Application.LoadLevel("logo");
		while (!ended && !EngineHost.QuitRequested)
			EngineHost.Step(1f / 60f);
	}
}
