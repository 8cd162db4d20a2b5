using System.Linq;
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void FirstLaunchPlaysTheTutorialAndALaterLaunchOpensTheMainMenu()
	{
		GameRun.Launch(tutorialDone: false);
		Assert.True(SingletonBehaviour<Match>.Instance.IsTutorial);
		GameRun.AssertNoErrors();

		GameRun.Launch();
		Assert.True(MainMenuUI.HasInstance);
		// Each behaviour hears the resume as it starts: the ads' and Facebook's, beside Start's own activation.
		Assert.Contains("Supersonic: resume", GameRun.Logs);
		Assert.Equal(2, GameRun.Logs.Count(l => l.StartsWith("DeepLinkCallback")));
		Assert.False(SingletonBehaviour<Match>.HasInstance);
		GameRun.AssertNoErrors();
	}
}
