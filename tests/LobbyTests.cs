using System;
using System.Collections.Generic;
using System.IO;
using Host;
using JsonOrg;
using KiiCorp.Cloud.Storage;
using UnityEngine;
using Xunit;

namespace Tests
{
	// The lobby: the HUD, the hero walking the tower, pots and chests, the mini-map, the bottom menu and its options, the
	// quit panel. A new player's tower has floor 1 open (levels 1-4); the board starts scrolled so that floor 1's walking
	// line is at screen y 0 and its level 1 door at x -360.
	public class LobbyTests
	{
		static CLobbyManager Lobby { get { return CLobbyManager.THIS; } }
		static CHeroLobby Hero { get { return CLobbyManager.THIS.m_CHero; } }
		static bool Shown(string path) { return GameObject.Find(path) != null; }
		static string Text(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }

		// A tap at a screen point on a floor.
		static void Tap(int iFloorNo, int x, int y)
		{
			Player.Do("mouse " + x + " " + y);
			Player.Do("send Floor" + iFloorNo + " OnClick");
		}

		// The lobby built again for a player who has cleared levels up to iLevelNo.
		static void ReopenLobby(int iLastComplete)
		{
			CUserInfo.Instance.LastCompleteLevelNo = iLastComplete;
			Player.Do("scene GameLobby");
			Player.RunSeconds(1f);
		}

		//----------------------------------------------------------------------------------
		[Fact]
		public void TheLobbyOpensWithTheHudShowingRankGoldDiamondsHeartsAndRefillTime()
		{
			TestGame.ToLobby();
			Assert.Equal("GameLobby", Player.Scene);
			Assert.Equal("1", Text("UI Root/HudPanelLobby/RankGauge/UserRank"));
			Assert.Equal("1 000", Text("UI Root/HudPanelLobby/GoldGauge/GoldLabel"));
			Assert.Equal(" 10", Text("UI Root/HudPanelLobby/DiamondGauge/DiamondLabel"));
			Assert.Equal("5", Text("UI Root/HudPanelLobby/HeartSystem/HeartPoint"));
			Assert.Equal("Full", Text("UI Root/HudPanelLobby/HeartSystem/HeartWaitingTime"));
		}

		// Three hearts and 35 minutes since the last change: one heart comes back and the wait for the next is what is
		// left of its 30 minutes, counting on from there. After 100 minutes the hearts stop at five.
		[Fact]
		public void AHeartRefilledByTheClockLeavesTheRestOfThePeriodOnTheHud()
		{
			TestGame.ToLobby();
			CUserInfo.Instance.HeartCount = 3;
			CUserInfo.Instance.HeartFinalChangeTime = CUserInfo.getTime() - 35 * 60 * 1000;
			Player.RunSeconds(3f);
			Assert.Equal("4", Text("UI Root/HudPanelLobby/HeartSystem/HeartPoint"));
			Assert.Matches("^2[45]:[0-5][0-9]$", Text("UI Root/HudPanelLobby/HeartSystem/HeartWaitingTime"));

			CUserInfo.Instance.HeartCount = 3;
			CUserInfo.Instance.HeartFinalChangeTime = CUserInfo.getTime() - 100 * 60 * 1000;
			Player.RunSeconds(3f);
			Assert.Equal(5, CUserInfo.Instance.HeartCount);
			Assert.Equal("Full", Text("UI Root/HudPanelLobby/HeartSystem/HeartWaitingTime"));
		}

		//----------------------------------------------------------------------------------
		[Fact]
		public void TappingTheFloorWalksTheHeroAReachedDoorOpensItsLevelAndALockedFloorShowsTheNotice()
		{
			TestGame.ToLobby();
			Tap(1, 360, 0);			// level 4's door: not reached yet, the hero only walks there
			Player.RunSeconds(3f);
			Assert.Equal(new Vector3(360, 40, 0), Hero.transform.localPosition);
			Assert.False(Shown("UI Root/OpenLevelPanel(Clone)"));

			Tap(1, -340, 0);		// near level 1's door
			Player.RunSeconds(3f);
			Assert.Equal(new Vector3(-360, 40, 0), Hero.transform.localPosition);
			Assert.Equal("1", Text("UI Root/OpenLevelPanel(Clone)/TitleBar/LevelNo"));
			Player.Do("send OpenLevelPanel(Clone) OnCancel");
			Assert.False(Shown("UI Root/OpenLevelPanel(Clone)"));

			Tap(2, 0, 320);
			Assert.Equal("공사 중", Text("UI Root/ContinuePanel(Clone)/TitleLabel"));
			Assert.Equal(1, Hero.CurrentLobbyFloor.FloorNo);
		}

		// With floor 2 open the hero starts at level 5's door on it; going down it takes floor 1's ladder, going up the
		// same ladder; a reached door whose level has no data shows the notice instead of the panel.
		[Fact]
		public void TheHeroClimbsTheLadderBetweenOpenFloorsBothWays()
		{
			TestGame.ToLobby();
			ReopenLobby(4);
			Assert.Equal(2, Hero.CurrentLobbyFloor.FloorNo);
			Assert.Equal(new Vector3(360, 360, 0), Hero.transform.localPosition);

			Tap(1, -360, -360);
			bool bOnLadder = false;
			for (int i = 0; i < 60; i++)
			{
				Player.RunSeconds(0.1f);
				Vector3 p = Hero.transform.localPosition;
				bOnLadder |= p.x == 520 && 40 < p.y && p.y < 360;
			}
			Assert.True(bOnLadder);
			Assert.Equal(1, Hero.CurrentLobbyFloor.FloorNo);
			Assert.Equal(new Vector3(-360, 40, 0), Hero.transform.localPosition);
			Assert.Equal("1", Text("UI Root/OpenLevelPanel(Clone)/TitleBar/LevelNo"));
			Player.Do("send OpenLevelPanel(Clone) OnCancel");

			Tap(2, 360, -40);
			Player.RunSeconds(6f);
			Assert.Equal(2, Hero.CurrentLobbyFloor.FloorNo);
			Assert.Equal(new Vector3(360, 360, 0), Hero.transform.localPosition);
			Assert.False(Shown("UI Root/OpenLevelPanel(Clone)"));
			Assert.Equal("NewLevelswill", Text("UI Root/ContinuePanel(Clone)/MessageLabel"));
		}

		//----------------------------------------------------------------------------------
		[Fact]
		public void BreakingAPotAndOpeningAChestAddTheRewardsAndRecordThemForTheNextSave()
		{
			TestGame.ToLobby();
			Player.Do("send Pot1 OnClick");
			Player.RunSeconds(3f);
			Assert.Equal(1010, CUserInfo.Instance.Gold);
			Assert.Equal("1 010", Text("UI Root/HudPanelLobby/GoldGauge/GoldLabel"));

			int iItems = CInventory.Instance.m_UserItemData.Data.Count;
			Player.Do("send TreasureBox1 OnClick");
			Player.RunSeconds(3f);
			Assert.True(Shown("UI Root/OpenTreasurePanel(Clone)"));
			Player.RunSeconds(4f);
			Assert.False(Shown("UI Root/OpenTreasurePanel(Clone)"));
			Assert.Equal(iItems + 1, CInventory.Instance.m_UserItemData.Data.Count);
			Assert.Equal(1001, CInventory.Instance.m_UserItemData.Data[iItems].itemId);

			JsonObject jo = new JsonObject();
			CServerManager.Instance.AppendServerUpdateData(ref jo);
			Assert.Equal("[\"Pot\",\"item:1001\"]", jo.GetString("rewardInfo"));
			Assert.Equal(1, jo.GetInt("RewardFloorNo"));
		}

		// Taps on a closed floor's pot or chest show the notice and give nothing; a broken pot and an opened chest are gone
		// when the lobby is built again; a full bag keeps the chest shut.
		[Fact]
		public void PotsAndChestsGiveOnlyOnceOnlyOnOpenFloorsAndOnlyIntoABagWithRoom()
		{
			TestGame.ToLobby();
			Player.Do("send Pot2 OnClick");
			Player.RunSeconds(3f);
			Assert.True(Shown("UI Root/ContinuePanel(Clone)"));
			Player.Do("send ContinuePanel(Clone) OnOkButton");
			Player.Do("send TreasureBox3 OnClick");
			Player.RunSeconds(3f);
			Assert.Equal(1000, CUserInfo.Instance.Gold);
			Assert.Empty(CAdvManager.m_RewardList);

			List<CUserItem> bag = CInventory.Instance.m_UserItemData.Data;
			while (bag.Count < 60) bag.Add(new CUserItem { itemIndex = bag.Count, itemId = 1100, itemRank = 1 });
			Player.Do("send ContinuePanel(Clone) OnOkButton");
			Player.Do("send TreasureBox1 OnClick");
			Player.RunSeconds(5f);
			Assert.Equal("BAGISFULL", Text("UI Root/ContinuePanel(Clone)/TitleLabel"));
			Assert.Equal(60, bag.Count);
			bag.RemoveRange(40, 20);

			Player.Do("send ContinuePanel(Clone) OnOkButton");
			Player.Do("send Pot1 OnClick");
			Player.RunSeconds(3f);
			Player.Do("send TreasureBox1 OnClick");
			Player.RunSeconds(8f);
			Player.Do("send Pot1 OnClick");
			Player.RunSeconds(3f);
			Assert.Equal(new[] { "Pot", "item:1001" }, CAdvManager.m_RewardList);
			Assert.Equal(1010, CUserInfo.Instance.Gold);

			ReopenLobby(0);
			Assert.False(Shown("UI Root/LobbyBoard/Floor1/Pot1"));
			Assert.False(Shown("UI Root/LobbyBoard/Floor1/TreasureBox1"));
			Assert.True(Shown("UI Root/LobbyBoard/Floor3/TreasureBox3"));
		}

		// With a heart spent on a level, a pot whose roll is 0 or 1 gives a heart instead of gold, recorded for the next save.
		[Fact]
		public void APotBrokenWhileHeartsAreMissingCanGiveAHeart()
		{
			TestGame.ToLobby();
			TestGame.OpenLevel1();
			Player.Do("key Escape");
			Player.Do("send QuitLevelPanel(Clone) OnQuitButton");
			Player.RunSeconds(2f);
			Assert.Equal(4, CUserInfo.Instance.HeartCount);
			UnityEngine.Random.InitState(14);	// the pot's roll is 0
			Player.Do("send Pot1 OnClick");
			Player.RunSeconds(3f);
			Assert.Equal(new[] { "Heart" }, CAdvManager.m_RewardList);
			Assert.Equal(1000, CUserInfo.Instance.Gold);
		}

		//----------------------------------------------------------------------------------
		[Fact]
		public void TheMiniMapShowsProgressAndMovesTheTowerToTheChosenLevel()
		{
			TestGame.ToLobby();
			Player.Do("send MiniMap OnOpenMiniMap");
			Assert.True(Shown("UI Root/MiniMap/ScrollView"));
			Assert.Equal(0f, GameObject.Find("UI Root/MiniMap/ScrollView/MiniMapTower(Clone)/Road").GetComponent<UI2DSprite>().fillAmount);
			Assert.Equal("LV 10", Text("UI Root/MiniMap/ScrollView/MiniMapWP(Clone)/Label"));

			Player.Do("send MiniMapWP(Clone) OnClick");
			Assert.False(Shown("UI Root/MiniMap/ScrollView"));
			Assert.Equal(-680f, Lobby.m_LobbyBoard.transform.localPosition.y);	// floor 3, where level 10 is

			// Opened again, it shows the player's marker once.
			Player.Do("send MiniMap OnOpenMiniMap");
			Assert.Single(GameObject.Find("UI Root/MiniMap/ScrollView").GetComponentsInChildren<CMiniMapFriend>());
		}

		// A tap on the map's tower picks the level at that height; one above the tower's last levels gives the last one.
		[Fact]
		public void ATapOnTheMiniMapTowerPicksTheLevelAtThatHeight()
		{
			TestGame.ToLobby();
			ReopenLobby(3);
			Player.Do("send MiniMap OnOpenMiniMap");
			Assert.Equal(0.1f, GameObject.Find("UI Root/MiniMap/ScrollView/MiniMapTower(Clone)/Road").GetComponent<UI2DSprite>().fillAmount);
			Player.Do("mouse 0 -358");
			Player.Do("send MiniMapTower(Clone) OnClick");
			Assert.Equal(-680f, Lobby.m_LobbyBoard.transform.localPosition.y);

			Player.Do("send MiniMap OnOpenMiniMap");
			Player.Do("mouse 0 -20");
			Player.Do("send MiniMapTower(Clone) OnClick");
			Assert.Equal(-1320f, Lobby.m_LobbyBoard.transform.localPosition.y);	// level 19, floor 5
		}

		//----------------------------------------------------------------------------------
		[Fact]
		public void TheBottomMenuOpensItsPanels()
		{
			TestGame.ToLobby();
			foreach (KeyValuePair<int, string> slot in new Dictionary<int, string> {
				{ 0, "CostumeMarketPanel" }, { 1, "MessagePanel" }, { 2, "MarketPanel" }, { 4, "OptionPanel" }, { 7, "InviteBestFriendsPanel" } })
			{
				Player.Do("send MenuSlot" + slot.Key + " OnClick");
				Assert.True(Shown("UI Root/" + slot.Value + "(Clone)"), slot.Value);
			}
		}

		[Fact]
		public void TheOptionTogglesAreKeptInTheConfig()
		{
			TestGame.ToLobby();
			Player.Do("send MenuSlot4 OnClick");
			foreach (string button in new[] { "OnBGMButton", "OnSoundEffectButton", "OnPushAlarmButton" })
				Player.Do("send OptionPanel(Clone) " + button);
			Assert.False(CConfigEx.Instance.BGM);
			Assert.False(CConfigEx.Instance.SoundEffect);
			Assert.False(CConfigEx.Instance.PushAlarm);
			Assert.Equal(0, PlayerPrefs.GetInt("BGM", 1));
			Assert.True(Shown("UI Root/OptionPanel(Clone)/BGM/Button/Off"));
			Assert.True(Lobby.m_asSoundEffect.mute);

			Player.Do("send OptionPanel(Clone) OnBGMButton");
			Assert.True(CConfigEx.Instance.BGM);
			Assert.Equal(1, PlayerPrefs.GetInt("BGM", 0));
		}

		// The options opened in a new lobby show what the config holds, and a tap turns that over.
		[Fact]
		public void TheOptionsOpenedInANewLobbyShowTheKeptSettings()
		{
			TestGame.ToLobby();
			Player.Do("send MenuSlot4 OnClick");
			Player.Do("send OptionPanel(Clone) OnBGMButton");
			ReopenLobby(0);
			Player.Do("send MenuSlot4 OnClick");
			Assert.True(Shown("UI Root/OptionPanel(Clone)/BGM/Button/Off"));
			Player.Do("send OptionPanel(Clone) OnBGMButton");
			Assert.True(CConfigEx.Instance.BGM);
		}

		// The server knows the codes of the coupons file that GAME_COUPONS names: a good one gives its gift once, an unknown one
		// nothing.
		[Fact]
		public void ACouponGivesItsGiftOnceAndAnUnknownCodeIsNotFound()
		{
			string file = Path.Combine(Path.GetTempPath(), "game-tests-coupons.json");
			File.WriteAllText(file, "{\"GOLD5000\": {\"Gold\": 5000}}");
			Environment.SetEnvironmentVariable("GAME_COUPONS", file);
			TestGame.ToLobby();
			string[][] tries = { new[] { "GOLD5000", "선물이 지급되었습니다." }, new[] { "GOLD5000", "이미 쿠폰을 사용하셨습니다." },
				new[] { "NOSUCHCODE", "잘못되었거나 만료된 쿠폰입니다." } };
			foreach (string[] t in tries)
			{
				Player.Do("send MenuSlot4 OnClick");
				Player.Do("send OptionPanel(Clone) OnCoupon");
				Player.Do("type CouponInput " + t[0]);
				Player.Do("send CouponPanel(Clone) OnOkButton");
				Player.RunSeconds(1f);
				Assert.False(Shown("UI Root/CouponPanel(Clone)"));
				Assert.Equal(t[1], Text("UI Root/OkPanel(Clone)/MessageLabel"));
				Assert.Equal("6 000", Text("UI Root/HudPanelLobby/GoldGauge/GoldLabel"));
				Player.Do("send OkPanel(Clone) OnOkButton");
			}
		}

		// A code of four characters or fewer is refused without asking the server; a cancelled entry does nothing.
		[Fact]
		public void AShortCouponCodeIsRefusedHereAndACancelledOneDoesNothing()
		{
			TestGame.ToLobby();
			Player.Do("send Pot1 OnClick");
			Player.RunSeconds(3f);
			Player.Do("send MenuSlot4 OnClick");
			Player.Do("send OptionPanel(Clone) OnCoupon");
			Player.Do("type CouponInput ABCD");
			Player.Do("send CouponPanel(Clone) OnOkButton");
			Assert.Equal("잘못된 쿠폰번호입니다.", Text("UI Root/OkPanel(Clone)/MessageLabel"));
			Assert.Equal(new[] { "Pot" }, CAdvManager.m_RewardList);	// still pending: nothing went to the server
			Player.Do("send OkPanel(Clone) OnOkButton");

			Player.Do("send OptionPanel(Clone) OnCoupon");
			Player.Do("type CouponInput NOSUCHCODE");
			Player.Do("send CouponPanel(Clone) OnCancel");
			Assert.False(Shown("UI Root/CouponPanel(Clone)"));
			Assert.False(Shown("UI Root/OkPanel(Clone)"));
			Assert.Equal(new[] { "Pot" }, CAdvManager.m_RewardList);
		}

		[Fact]
		public void SigningOutGoesBackToTheStartScreen()
		{
			TestGame.ToLobby();
			Player.Do("send MenuSlot4 OnClick");
			Player.Do("send OptionPanel(Clone) OnKaKaoLogoutButton");
			Assert.Equal("로그아웃 확인", Text("UI Root/YesNoPanel(Clone)/TitleLabel"));
			Player.Do("send YesNoPanel(Clone) OnYesButton");
			Assert.True(TestGame.RunUntil("UI Root/GameConnect"));
			Assert.Equal("GameStart", Player.Scene);
			Assert.True(CLobbyManager.THIS == null);
		}

		// The panels left open at the sign-out are gone with the lobby: in the next lobby, closing a panel ends menu mode
		// (which the level board reads to lock the touch).
		[Fact]
		public void PanelsLeftOpenAtTheSignOutDoNotHoldTheNextLobbyInMenuMode()
		{
			TestGame.ToLobby();
			Player.Do("send MenuSlot4 OnClick");
			Player.Do("send OptionPanel(Clone) OnKaKaoLogoutButton");
			Player.Do("send YesNoPanel(Clone) OnYesButton");
			Assert.True(TestGame.RunUntil("UI Root/GameConnect"));
			foreach (string check in new[] { "CheckButton1Click", "CheckButton2Click" })
			{
				Player.Do("send GameStartManager " + check);
				Player.Do("send YesNoPanel_provision(Clone) OnYesButton");
			}
			Player.Do("send GameStartManager DoKakaoButton");
			Assert.True(TestGame.RunUntil("LobbyManager"));
			Player.RunSeconds(1f);

			Player.Do("key Escape");
			Player.Do("send QuitGamePanel(Clone) OnCancel");
			Assert.False(Lobby.MenuMode);
		}

		//----------------------------------------------------------------------------------
		[Fact]
		public void EscapeInTheLobbyShowsTheQuitPanel()
		{
			TestGame.ToLobby();
			Player.Do("key Escape");
			Assert.True(Shown("UI Root/QuitGamePanel(Clone)"));
			Assert.True(Lobby.MenuMode);

			Player.Do("send QuitGamePanel(Clone) OnCancel");
			Assert.False(Shown("UI Root/QuitGamePanel(Clone)"));
			Assert.False(Lobby.MenuMode);

			Player.Do("key Escape");
			Player.Do("send QuitGamePanel(Clone) OnQuitButton");
			Assert.True(Player.Quit);
		}
	}
}
