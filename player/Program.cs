// The start: the Unity player's part for the game's first scene, 'logo', and no more.
using UnityEngine;

public static class Player
{
	static void Main()
	{
		bool ended = false;
		EngineHost.SceneBuilder = name =>
		{
			if (BuildScene(name))
				return true;
			ended = true;
			return false;
		};
		Application.LoadLevel("logo");
		while (!ended && !EngineHost.QuitRequested)
			EngineHost.Step(1f / 60f);
	}

	// Scenes are Unity assets and are not here: the player builds only 'logo', whose one object holds the
	// splash sound and LogoMain. For any other scene it answers false; the engine logs it and the run ends.
	public static bool BuildScene(string name)
	{
		if (name != "logo")
			return false;
		GameObject logo = new GameObject("LogoMain");
		logo.AddComponent<AudioSource>();
		logo.AddComponent<LogoMain>();
		return true;
	}
}
