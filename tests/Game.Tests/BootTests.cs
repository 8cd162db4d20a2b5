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
		Assert.False(SingletonBehaviour<Match>.HasInstance);
		GameRun.AssertNoErrors();
	}
}
