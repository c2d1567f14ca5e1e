/*
 * Checks by simulated time that the splash animation plays and then gives way to the start scene.
 */
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class SplashTest
	{
		[Fact]
		public void SplashLoadsTheStartSceneAfterItsAnimation()
		{
			TestGame.Boot();
			Assert.Equal("Splash", Player.Scene);
			Player.RunSeconds(1f);
			Assert.True(GameObject.Find("SplashAnimation").GetComponent<Animation>().isPlaying);
			Player.RunSeconds(0.5f);
			Assert.Equal("Splash", Player.Scene);
			// The scene switch must fall between 1.5 and 2 seconds after boot.
			Player.RunSeconds(0.5f);
			Assert.Equal("GameStart", Player.Scene);
			Assert.Contains("GameStartManager", Player.Show());
		}
	}
}
