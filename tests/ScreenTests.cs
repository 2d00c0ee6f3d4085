/*
 * Tests click scene buttons through UICamera, then check the recorded notifications, the ad
 * bridge's lists, the loaded level and the example program's command parsing; a second class
 * checks NotificationCenter routing by type.
 */
using UnityEngine;
using Xunit;

public class ScreenTests : SceneTest
{
	[Fact]
	public void PlayAgainGoesThroughAReadyAdOnMobileAndReturnToMenuIsPosted()
	{
		Listen(NotificationType.OnPressedPlayAgain);
		Listen(NotificationType.OnVideoShown);
		Listen(NotificationType.OnPressedReturnToMenu);
		// The three PlayAgain clicks cover a non-mobile platform, Android with no ready ad, and
		// Android with one; the expected list allows only one play-again and one video
		// notification across them.
		UICamera.Click(GameObject.Find("PlayAgain"));
		Application.platform = RuntimePlatform.Android;
		UICamera.Click(GameObject.Find("PlayAgain"));
		LabCave.Bridge.ready.Add("continue-free");
		UICamera.Click(GameObject.Find("PlayAgain"));
		UICamera.Click(GameObject.Find("ReturnToMenu"));
		Assert.Equal(new[] { "OnPressedPlayAgain", "OnVideoShown False", "OnPressedReturnToMenu" }, posted);
		Assert.Equal(new[] { "continue-free" }, LabCave.Bridge.shown);
		// Showing the ad also removes it from the ready list.
		Assert.Empty(LabCave.Bridge.ready);
	}

	[Fact]
	public void AnyClickOnHowToPlayPlaysTheSoundAndLoadsGamePlayWithoutFadeIn()
	{
		Scenes.Load("HowToPlay");
		GameObject screen = GameObject.Find("HowToPlay");
		UICamera.Click(screen);
		Assert.True(screen.GetComponent<AudioSource>().isPlaying);
		Assert.False(SingletonPlayerPref.Instance.ShouldFadeIn);
		Assert.Equal("GamePlay", Application.loadedLevelName);
	}

	[Fact]
	public void TheExampleRefusesUnknownCommandsAndBadArguments()
	{
		// An unknown verb, a non-numeric argument and a zero argument fail, while a bare "spawn"
		// succeeds.
		Assert.False(Program.Run("fly"));
		Assert.False(Program.Run("step x"));
		Assert.False(Program.Run("hit 0"));
		Assert.True(Program.Run("spawn"));
	}
}

public class NotificationCenterTests
{
	int calls;

	void Count(Notification note)
	{
		calls++;
	}

	[Fact]
	public void APostReachesOnlyItsTypesListenersUntilTheyAreRemoved()
	{
		NotificationCenter.defaultCenter.addListener(new OnNotificationDelegate(Count), NotificationType.OnSpeedUp);
		NotificationCenter.defaultCenter.postNotification(new Notification(NotificationType.OnSpawnEnemy));
		NotificationCenter.defaultCenter.postNotification(new Notification(NotificationType.OnSpeedUp));
		// A new delegate for the same method and target compares equal, so removal works; the
		// count of 1 excludes the OnSpawnEnemy post and the post after removal.
		NotificationCenter.defaultCenter.removeListener(new OnNotificationDelegate(Count), NotificationType.OnSpeedUp);
		NotificationCenter.defaultCenter.postNotification(new Notification(NotificationType.OnSpeedUp));
		Assert.Equal(1, calls);
	}
}
