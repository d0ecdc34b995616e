/*
 * Checks the start-up path: loading "logo" creates the plugins callback, and only after about two
 * seconds of engine time does the host get asked for "title".
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void LogoInstallsThePluginsAndAsksForTheTitleAfterTwoSeconds()
	{
		TestHost.Reset();
		List<string> asked = new List<string>();
		EngineHost.SceneBuilder = name => { asked.Add(name); return Player.BuildScene(name); };
		Application.LoadLevel("logo");
		TestHost.Run(1.9f);
		Assert.True(PluginsCallback.IsCreated());
		Assert.Equal(new[] { "logo" }, asked);
		TestHost.Run(0.2f);
		Assert.Equal(new[] { "logo", "title" }, asked);
	}
}
