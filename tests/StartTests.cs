/*
 * These tests use the Host helpers to boot the game, advance simulated seconds, send messages or
 * keys to objects by name, and read the UI by hierarchy path. They then check the sign-in and
 * profile state in KiiUser, CUserInfo, PlayerPrefs and the Kakao classes. Tests that need a
 * finished start screen or lobby begin from TestGame.ToStartScreen or TestGame.ToLobby.
 */
using System.Collections.Generic;
using Host;
using KiiCorp.Cloud.Storage;
using UnityEngine;
using Xunit;

namespace Tests
{
	// The start screen: guest sign-in, data version, bundles, profile; the terms; connecting through Kakao; the quit panel.
	public class StartTests
	{
		/// <summary>
		/// Text assumes the path exists: for a missing object Find returns null and the
		/// GetComponent call throws.
		/// </summary>
		static GameObject Find(string path) { return GameObject.Find(path); }
		static string Text(string path) { return Find(path).GetComponent<UILabel>().text; }

		[Fact]
		public void BootSignsInANewGuestLoadsEachBundleAndTheProfileThenShowsConnect()
		{
			TestGame.Boot();
			HashSet<string> labels = new HashSet<string>();
			// This polls in 0.1 second steps for at most 100 steps, about 10 simulated seconds,
			// and stops as soon as GameConnect appears.
			for (int i = 0; i < 100 && Find("UI Root/GameConnect") == null; i++)
			{
				Player.RunSeconds(0.1f);
				// The label is sampled at every step because the bar is gone once loading ends.
				if (Find("UI Root/DataLoadingBar/Label") != null) labels.Add(Text("UI Root/DataLoadingBar/Label"));
			}
			Assert.NotNull(Find("UI Root/GameConnect"));
			// Each bundle name must have shown on the bar at some sampled step.
			foreach (string file in new[] { "Android", "lobbydata", "costumedata", "itemdata", "gamedata" })
				Assert.Contains("NowLoading: " + file, labels);
			Assert.Null(Find("UI Root/DataLoadingBar"));
			Assert.Null(Find("UI Root/LoadingBar"));

			// A guest sign-in leaves a non-empty token under UUID.
			Assert.False(string.IsNullOrEmpty(PlayerPrefs.GetString("UUID")));
			Assert.Equal(KiiUser.CurrentUser.ID, CUserInfo.Instance.UserId);
			Assert.True(CUserInfo.Instance.Initialized);
			// These are the starting values of a new profile.
			Assert.Equal(1000, CUserInfo.Instance.Gold);
			Assert.Equal(10, CUserInfo.Instance.Diamond);
			Assert.Equal(5, CUserInfo.Instance.HeartCount);
			Assert.Equal(1, CUserInfo.Instance.UserRank);
		}

		[Fact]
		public void TheNextRunSignsInWithTheKeptToken()
		{
			TestGame.ToStartScreen();
			string token = PlayerPrefs.GetString("UUID");
			string id = CUserInfo.Instance.UserId;

			TestGame.Boot();
			// The token is written after Boot but before any time runs, so the sign-in that
			// follows finds it.
			PlayerPrefs.SetString("UUID", token);
			Assert.True(TestGame.RunUntil("UI Root/GameConnect"));
			// The same user id shows that the kept token was used and no new guest was made.
			Assert.Equal(id, CUserInfo.Instance.UserId);
			Assert.Equal(token, PlayerPrefs.GetString("UUID"));
		}

		[Fact]
		public void AKeptTokenTheServerDoesNotKnowMakesANewGuest()
		{
			TestGame.Boot();
			PlayerPrefs.SetString("UUID", "unknown-token");
			Assert.True(TestGame.RunUntil("UI Root/GameConnect"));
			// A token the server does not know is replaced by a new guest's token.
			Assert.NotEqual("unknown-token", PlayerPrefs.GetString("UUID"));
			Assert.Equal(KiiUser.CurrentUser.ID, CUserInfo.Instance.UserId);
			Assert.True(CUserInfo.Instance.Initialized);
		}

		// After a connect, Kakao keeps its token: the next run signs in to the server by the Kakao id and makes no guest.
		[Fact]
		public void TheNextRunAfterAKakaoConnectSignsInByTheKakaoId()
		{
			TestGame.ToLobby();
			TestGame.Boot();
			// The do-nothing callbacks ignore the result; the login only has to run before time
			// advances.
			KakaoNativeExtension.Login(() => { }, (code, message) => { });
			Assert.True(TestGame.RunUntil("UI Root/GameConnect"));
			Assert.Equal(KakaoLocalUser.Instance.userId, KiiUser.CurrentUser.Username);
			// An empty UUID shows that no guest token was stored on this run.
			Assert.Equal("", PlayerPrefs.GetString("UUID"));
			Assert.True(CUserInfo.Instance.Initialized);
		}

		[Fact]
		public void EachTermOpensItsYesNoPanelWhereYesChecksAndNoClears()
		{
			TestGame.ToStartScreen();
			// Messages go to objects by name; the panel is a cloned prefab, hence the (Clone)
			// suffix.
			Player.Do("send GameStartManager CheckButton1Click");
			Assert.Equal("게임 약관 동의", Text("UI Root/YesNoPanel_provision(Clone)/TitleLabel"));
			Player.Do("send YesNoPanel_provision(Clone) OnYesButton");
			Assert.Null(Find("UI Root/YesNoPanel_provision(Clone)"));
			// Yes closes the panel and shows the Check child under the button.
			Assert.NotNull(Find("UI Root/GameConnect/CheckButton1/Check"));

			Player.Do("send GameStartManager CheckButton2Click");
			Assert.Equal("개인정보 이용동의", Text("UI Root/YesNoPanel_provision(Clone)/TitleLabel"));
			Player.Do("send YesNoPanel_provision(Clone) OnYesButton");
			Assert.NotNull(Find("UI Root/GameConnect/CheckButton2/Check"));

			// Reopening term 1 and answering No clears term 1 only, so term 2 stays checked.
			Player.Do("send GameStartManager CheckButton1Click");
			Player.Do("send YesNoPanel_provision(Clone) OnNoButton");
			Assert.Null(Find("UI Root/GameConnect/CheckButton1/Check"));
			Assert.NotNull(Find("UI Root/GameConnect/CheckButton2/Check"));
		}

		[Fact]
		public void ConnectWithBothTermsSignsInThroughKakaoReadsFriendsAndOpensLobbyOne()
		{
			TestGame.ToLobby();
			Assert.Equal("GameLobby", Player.Scene);
			Assert.Equal(CUserInfo.eLoginMode.Kakao, CUserInfo.Instance.LoginMode);
			Assert.Equal(KakaoLocalUser.Instance.userId, CUserInfo.Instance.KakaoID);
			Assert.True(CFriendManager.m_bFriendsInfoPrepared);
			Assert.Equal(1, CLevelManager.Instance.m_iOpenLobbyId);
			Assert.True(CLevelManager.Instance.m_LobbyData.levelCount > 0);
		}

		[Fact]
		public void ConnectWithATermUncheckedOnlyAsksForAgreement()
		{
			TestGame.ToStartScreen();
			Player.Do("send GameStartManager CheckButton1Click");
			Player.Do("send YesNoPanel_provision(Clone) OnYesButton");
			// Only term 1 is checked when connect is pressed.
			Player.Do("send GameStartManager DoKakaoButton");
			Assert.Equal("약관 동의", Text("UI Root/OkPanel(Clone)/TitleLabel"));
			Player.Do("send OkPanel(Clone) OnOkButton");
			// The 2 seconds give any scene change time to happen; the test requires that none
			// does.
			Player.RunSeconds(2f);
			Assert.Null(Find("UI Root/OkPanel(Clone)"));
			Assert.Equal("GameStart", Player.Scene);
			Assert.NotNull(Find("UI Root/GameConnect"));
			// No Kakao token is cached and the mode stays Guest, so refusing the connect left the
			// sign-in unchanged.
			Assert.False(KakaoNativeExtension.hasValidTokenCache());
			Assert.Equal(CUserInfo.eLoginMode.Guest, CUserInfo.Instance.LoginMode);
		}

		[Fact]
		public void EscapeShowsTheQuitPanelAndItsCancelClosesIt()
		{
			TestGame.ToStartScreen();
			// Escape opens the quit panel; Cancel must close it without setting Player.Quit.
			Player.Do("key Escape");
			Assert.NotNull(Find("UI Root/QuitGamePanel(Clone)"));
			Player.Do("send QuitGamePanel(Clone) OnCancel");
			Assert.Null(Find("UI Root/QuitGamePanel(Clone)"));
			Assert.False(Player.Quit);
		}
	}
}
