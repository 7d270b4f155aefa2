using UnityEngine;
using Xunit;

// Start-up: from the scene to the app's default state.
public class StartupTests : PlayerTest
{
	[Fact]
	public void StartReachesTheConfiguredDefaultState()
	{
		ApplicationManager app = StartApp();
		Assert.Equal(ApplicationManager.ApplicationState.Menu, app.State);
		Assert.Equal("1.0", ConfigurationManager.CurrentIdentity.AppVersion);
		Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
		Assert.Equal(0, PlayerPrefs.GetInt("firstRun", 1));
		Assert.Equal("English", Localization.language);
	}
}
