using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
	// The markets: gold and hearts for diamonds, boosters in the lobby and in a level, costumes, treasure boxes and diamonds
	// from the store. A new player has 1000 gold, 10 diamonds and 5 hearts; the prices are data/gpt_config's and gpt_costume's.
	public class MarketTests
	{
		static CUserInfo User { get { return CUserInfo.Instance; } }
		static bool Shown(string name) { return GameObject.Find("UI Root/" + name) != null; }
		static string Text(string path) { return GameObject.Find("UI Root/" + path).GetComponent<UILabel>().text; }

		// The bottom menu's market, then one of its markets.
		static void Market(string click)
		{
			Player.Do("send LobbyMenu OnMenuSlotClicked 2");
			Player.Do("send MarketPanel(Clone) " + click);
		}

		// A buy button (or a panel's buy handler), then yes on the confirm panel.
		static void Buy(string send)
		{
			Player.Do("send " + send);
			Player.Do("send BuyNowPanel(Clone) OnYesButton");
			Player.RunSeconds(2f);
		}

		// The costume market on a tab, with the costume's slot tapped.
		static void TryOn(string tab, int iId)
		{
			Player.Do("send LobbyMenu OnMenuSlotClicked 0");
			Player.Do("send CostumeMarketPanel(Clone) " + tab);
			foreach (CCostumeSlot slot in GameObject.Find("UI Root/CostumeMarketPanel(Clone)").GetComponentsInChildren<CCostumeSlot>())
				if (slot.CostumeInfo.id == iId) slot.SendMessage("OnClick");
			Player.RunSeconds(0.5f);
		}

		//----------------------------------------------------------------------------------
		[Fact]
		public void APackOfGoldCostsADiamond()
		{
			TestGame.ToLobby();
			Market("OnGoldClick");
			Buy("Gold1 OnClick");
			Assert.True(Shown("ResultBuyGoldPanel(Clone)/TitleLabel_Success"));
			Assert.Equal(2000, User.Gold);
			Assert.Equal(9, User.Diamond);
			Assert.Equal("2 000", Text("HudPanelLobby/GoldGauge/GoldLabel"));
		}

		// 20 packs want 20 diamonds: nothing is bought and the notice's market button swaps it for the diamond market.
		[Fact]
		public void GoldShortOfDiamondsLeadsToTheDiamondMarket()
		{
			TestGame.ToLobby();
			Market("OnGoldClick");
			Buy("Gold20 OnClick");
			Assert.True(Shown("NotEnoughDiamondPanel(Clone)"));
			Assert.Equal(1000, User.Gold);
			Player.Do("send NotEnoughDiamondPanel(Clone) OnMarket");
			Assert.False(Shown("NotEnoughDiamondPanel(Clone)"));
			Assert.True(Shown("DiamondMarketPanel(Clone)"));
		}

		// A level start takes a heart; back in the lobby the heart panel fills all five for Heart_Price (5) diamonds.
		[Fact]
		public void AFullSetOfHeartsCostsFiveDiamonds()
		{
			TestGame.ToLobby();
			TestGame.PlayLevel1();
			Player.Do("key Escape");
			Player.Do("send QuitLevelPanel(Clone) OnQuitButton");
			Assert.True(TestGame.RunUntil("LobbyManager"));
			Player.RunSeconds(1f);
			Assert.Equal(4, User.HeartCount);

			Market("OnHeartChargingClick");
			Buy("BuyHeartPanel(Clone) OnDiaPurchaseButton");
			Assert.True(Shown("ResultAddHeartPanel(Clone)/TitleLabel_Success"));
			Assert.Equal(5, User.HeartCount);
			Assert.Equal(5, User.Diamond);
			Assert.Equal("5", Text("HudPanelLobby/HeartSystem/HeartPoint"));
		}

		[Fact]
		public void FullHeartsAreNotBought()
		{
			TestGame.ToLobby();
			Market("OnHeartChargingClick");
			Buy("BuyHeartPanel(Clone) OnDiaPurchaseButton");
			Assert.Equal("HeartisalreadyFULL", Text("OkPanel(Clone)/MessageLabel"));
			Player.Do("send OkPanel(Clone) OnOkButton");
			Assert.False(Shown("BuyHeartPanel(Clone)"));
			Assert.Equal(10, User.Diamond);
		}

		// An empty booster slot of the level-start panel opens the booster market; the bought one shows on the slot.
		[Fact]
		public void ABoosterBoughtBeforeALevelShowsOnItsSlot()
		{
			TestGame.ToLobby();
			TestGame.OpenLevel1Panel();
			Player.Do("send OpenLevelPanel(Clone) OnReady");
			Player.Do("send BoosterSlot1 OnClick");
			Buy("Time_Gold OnClick");
			Player.Do("send OkPanel(Clone) OnOkButton");
			Assert.False(Shown("BoosterMarketPanel(Clone)"));
			Assert.Equal(500, User.Gold);
			Assert.Equal("1", Text("OpenLevelPanel(Clone)/BG2/MissionView2/NormalMode/BoosterArea/BoosterSlot1/number/Label"));
			// The bag's boosters as the server's last answer gave them, each once.
			Assert.Equal(1, Assert.Single(CInventory.Instance.m_UserItemData.BoosterData, b => b.itemName == "Time").piece);
		}

		// With the diamonds spent on an old box, a bomb for diamonds in the level is refused on the spot.
		[Fact]
		public void AToolShortOfDiamondsInALevelShowsTheNotice()
		{
			TestGame.ToLobby();
			Market("OnTreasureBoxClick");
			Buy("TreasureBoxMarketPanel(Clone) OnBuyTreasureBox_Diamod");
			foreach (string panel in new[] { "ResultBuyTreasureBoxPanel(Clone)", "TreasureBoxMarketPanel(Clone)", "MarketPanel(Clone)" })
				Player.Do("send " + panel + " OnCancel");
			TestGame.PlayLevel1();
			Player.Do("send ToolSlot4 OnClick");
			Player.Do("send Bomb_Diamond OnClick");
			Assert.True(Shown("NotEnoughDiamondPanel(Clone)"));
			Assert.True(Shown("ToolBox/ToolSlot4/AddButton"));
			Assert.Equal(0, User.Diamond);
		}

		// Bag 3001 costs 2000 gold: a tap tries it on, and once bought it is worn, by the panel's hero and the lobby's.
		[Fact]
		public void ACostumeTriedOnAndBoughtWithGoldIsWorn()
		{
			TestGame.ToLobby();
			Market("OnGoldClick");
			Buy("Gold1 OnClick");
			Player.Do("send ResultBuyGoldPanel(Clone) OnContinueButton");

			TryOn("OnBagTabButton", 3001);
			Assert.Equal("bag_1_front", GameObject.Find("UI Root/CostumeMarketPanel(Clone)/Hero_Front/Bag").GetComponent<UI2DSprite>().sprite2D.name);
			Assert.True(Shown("CostumeMarketPanel(Clone)/InfoArea/ItemStatus/BuyButton"));
			Buy("CostumeMarketPanel(Clone) OnBuyButton");
			Assert.Equal("CostumePurchaseSuccess", Text("OkPanel(Clone)/MessageLabel"));
			Assert.Equal(0, User.Gold);
			Assert.Equal(3001, CCostumeManager.Instance.m_CharacterCostume.Bag.inUsed);
			Assert.Equal(1, User.m_CustomSkinInfo.BagId);
			Player.Do("send OkPanel(Clone) OnOkButton");
			Assert.True(Shown("CostumeMarketPanel(Clone)/InfoArea/ItemStatus/InUse"));
		}

		// Body 2001 costs 4000 gold; it is worn at once, and the server hears of that only when the game quits: the next run wears it.
		[Fact]
		public void ACostumePutOnJustBeforeQuittingIsWornInTheNextRun()
		{
			TestGame.ToLobby();
			Market("OnGoldClick");
			Buy("Gold5 OnClick");
			Player.Do("send ResultBuyGoldPanel(Clone) OnContinueButton");
			TryOn("OnBodyTabButton", 2001);
			Buy("CostumeMarketPanel(Clone) OnBuyButton");
			Player.Do("send OkPanel(Clone) OnOkButton");
			Player.Do("key Escape");
			Player.Do("send QuitGamePanel(Clone) OnQuitButton");
			Assert.True(Player.Quit);

			string token = PlayerPrefs.GetString("UUID");
			TestGame.Boot();
			PlayerPrefs.SetString("UUID", token);
			Assert.True(TestGame.RunUntil("UI Root/GameConnect"));
			Assert.Equal(2001, CCostumeManager.Instance.m_CharacterCostume.Body.inUsed);
		}

		// The store sells 10 diamonds once a test has set it paid; bag 3003 (100015) then costs 15 of them and no gold.
		[Fact]
		public void ACostumePricedAbove100000IsPaidInDiamonds()
		{
			TestGame.ToLobby();
			InAppStore.SetPaid("dia.10");
			Market("OnDiamondClick");
			Buy("Diamond10 OnClick");
			Assert.True(Shown("ResultBuyDiamondPanel(Clone)/TitleLabel_Success"));
			Assert.Equal(20, User.Diamond);
			Player.Do("send ResultBuyDiamondPanel(Clone) OnContinueButton");

			TryOn("OnBagTabButton", 3003);
			Buy("CostumeMarketPanel(Clone) OnBuyButton");
			Assert.Equal(5, User.Diamond);
			Assert.Equal(1000, User.Gold);
			Assert.Contains(3003, CCostumeManager.Instance.m_CharacterCostume.Bag.has);
		}

		// Body 2002 costs 6000 gold; the notice's market button opens the gold market.
		[Fact]
		public void ACostumeShortOfGoldLeadsToTheGoldMarket()
		{
			TestGame.ToLobby();
			TryOn("OnBodyTabButton", 2002);
			Buy("CostumeMarketPanel(Clone) OnBuyButton");
			Assert.True(Shown("NotEnoughGoldPanel(Clone)"));
			Assert.DoesNotContain(2002, CCostumeManager.Instance.m_CharacterCostume.Body.has);
			Player.Do("send NotEnoughGoldPanel(Clone) OnMarket");
			Assert.True(Shown("GoldMarketPanel(Clone)"));
		}

		// The worn costume is the client's to say: it goes with the next call, so that call's answer keeps it worn.
		[Fact]
		public void TheCostumeWornAfterABuyStaysWornThroughTheNextServerAnswer()
		{
			TestGame.ToLobby();
			Market("OnGoldClick");
			Buy("Gold1 OnClick");
			Player.Do("send ResultBuyGoldPanel(Clone) OnContinueButton");
			TryOn("OnBagTabButton", 3001);
			Buy("CostumeMarketPanel(Clone) OnBuyButton");
			Player.Do("send OkPanel(Clone) OnOkButton");
			Player.Do("send CostumeMarketPanel(Clone) OnCancel");
			Buy("Gold1 OnClick");
			Assert.Equal(1000, User.Gold);
			Assert.Equal(3001, CCostumeManager.Instance.m_CharacterCostume.Bag.inUsed);
		}

		// A box for 500 gold: the result, then its opening, then the tool it held, now in the bag.
		[Fact]
		public void ATreasureBoxBoughtWithGoldOpensToATool()
		{
			TestGame.ToLobby();
			Market("OnTreasureBoxClick");
			Assert.Equal(" 500", Text("TreasureBoxMarketPanel(Clone)/TreasureBoxPanel/button/Label"));
			Buy("TreasureBoxMarketPanel(Clone) OnBuyTreasureBox_Gold");
			Assert.True(Shown("ResultBuyTreasureBoxPanel(Clone)/TitleLabel_Success"));
			Assert.Equal(500, User.Gold);
			CUserItem item = Assert.Single(CInventory.Instance.m_UserItemData.Data);

			Player.Do("send ResultBuyTreasureBoxPanel(Clone) OnContinueButton");
			Player.RunSeconds(1.5f);
			Assert.True(Shown("OpenTreasurePanel(Clone)/ToolIcon"));
			Player.RunSeconds(3f);
			Assert.False(Shown("ResultBuyTreasureBoxPanel(Clone)"));
			Assert.Equal(string.Format("item{0}_n", item.itemId), Text("ToolInfoPanel(Clone)/ItemName"));
		}

		// The old box is the one for diamonds (10): its own art, and the old box's opening.
		[Fact]
		public void AnOldTreasureBoxIsBoughtWithDiamondsAndOpensAsTheOldOne()
		{
			TestGame.ToLobby();
			Market("OnTreasureBoxClick");
			Buy("TreasureBoxMarketPanel(Clone) OnBuyTreasureBox_Diamod");
			Assert.Equal(0, User.Diamond);
			Assert.Equal(1000, User.Gold);
			Assert.Equal("Old treasurebox", GameObject.Find("UI Root/ResultBuyTreasureBoxPanel(Clone)/TreasureBoxSprite").GetComponent<UI2DSprite>().sprite2D.name);
			Player.Do("send ResultBuyTreasureBoxPanel(Clone) OnContinueButton");
			Player.RunSeconds(1.5f);
			Assert.True(Shown("OpenOldTreasurePanel(Clone)"));
			Assert.False(Shown("OpenTreasurePanel(Clone)"));
		}

		// Sixty tools in the bag: the buy is refused before any charge.
		[Fact]
		public void AFullBagRefusesATreasureBox()
		{
			TestGame.ToLobby();
			for (int i = 0; i < 60; i++) CInventory.Instance.m_UserItemData.Data.Add(new CUserItem { itemIndex = i, itemId = 1001, itemRank = 1 });
			Market("OnTreasureBoxClick");
			Buy("TreasureBoxMarketPanel(Clone) OnBuyTreasureBox_Gold");
			Assert.Equal("BAGISFULL", Text("ContinuePanel(Clone)/TitleLabel"));
			Assert.False(Shown("ResultBuyTreasureBoxPanel(Clone)"));
			Assert.Equal(1000, User.Gold);
		}

		// The store stand-in answers unpaid: the failure panel, and no diamonds.
		[Fact]
		public void UnpaidDiamondsShowTheFailurePanelAndAddNothing()
		{
			TestGame.ToLobby();
			Market("OnDiamondClick");
			Buy("Diamond10 OnClick");
			Assert.True(Shown("ResultBuyDiamondPanel(Clone)/TitleLabel_Faild"));
			Assert.False(Shown("ResultBuyDiamondPanel(Clone)/TitleLabel_Success"));
			Assert.False(Shown("LoadingProgress(Clone)"));
			Assert.Equal(10, User.Diamond);
			Assert.Equal(" 10", Text("HudPanelLobby/DiamondGauge/DiamondLabel"));
		}
	}
}
