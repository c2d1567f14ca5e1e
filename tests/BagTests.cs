using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
	// The bag: its rows of tools and the tool info, equipping a tool into a slot, upgrading a tool, opening the third and fourth slot.
	public class BagTests
	{
		const string Bag = "UI Root/InventoryPanel(Clone)";

		static GameObject Find(string path) { return GameObject.Find(path); }
		static string Text(string path) { return Find(path).GetComponent<UILabel>().text; }
		static CInventory Inventory { get { return CInventory.Instance; } }

		// Tools found in chests: a chest's reward reaches the server with the next call, here a DoUpdate.
		static void Give(params int[] ids)
		{
			foreach (int id in ids) CAdvManager.m_RewardList.Add("item:" + id);
			CServerManager.Instance.StartCoroutine(CServerManager.Instance.CoDoUpdate());
			Player.RunSeconds(1f);
		}

		// The lobby with these tools in the bag, and the bag open.
		static void OpenBag(params int[] ids)
		{
			TestGame.ToLobby();
			Give(ids);
			Player.Do("send LobbyManager OnInventoryButton");
		}

		// A cell of a grid of rows of four: the n-th item's.
		static Transform Cell(string panel, int n)
		{
			return Find(panel + "/ScrollView/Grid").transform.GetChild(n / 4).GetChild(n % 4);
		}
		static void Tap(Transform t, string method)
		{
			t.gameObject.SendMessage(method);
			Player.RunSeconds(Player.CommandSeconds);
		}

		// From the bag's tool slot (0 to 3) through the tool select panel: the n-th tool of the bag, then OK.
		static void Equip(int slot, int n)
		{
			Player.Do("send \"" + Bag + "/ToolSlot" + (slot + 1) + "\" AddTool");
			Tap(Cell("UI Root/ToolSelectPanel(Clone)", n), "OnInvenSlotClick");
			Player.Do("send OkPanel(Clone) OnOkButton");
		}

		// The upgrade panel of the n-th tool of the bag; whether it offers the upgrade.
		static bool OpenUpgrade(int n)
		{
			Tap(Cell(Bag, n), "OnInvenSlotClick");
			Player.Do("send ToolInfoPanel(Clone) OnUpgradeButtonClick");
			Assert.NotNull(Find("UI Root/UpgradePanel(Clone)"));
			return Find("UI Root/UpgradePanel(Clone)/BuildUpButton") != null;
		}
		static void Upgrade()
		{
			Player.Do("send UpgradePanel(Clone) OnUpgradeButton");
			Player.Do("send YesNoPanel(Clone) OnYesButton");
			Player.RunSeconds(6f);
		}

		[Fact]
		public void TheBagShowsItsToolsInRowsOfFourAndATapShowsTheToolInfo()
		{
			OpenBag(1001, 1100, 1200, 2100, 3100);

			Assert.Equal(Inventory.m_UserItemData.InventorySize, Find(Bag + "/ScrollView/Grid").transform.childCount);
			Transform first = Cell(Bag, 0), fifth = Cell(Bag, 4);
			Assert.Equal("icon_pickaxe_1", first.Find("ItemIcon").GetComponent<UI2DSprite>().sprite2D.name);
			Assert.Equal("1", first.Find("ItemRank").GetComponent<UILabel>().text);
			Assert.Equal("icon_bomb_1", fifth.Find("ItemIcon").GetComponent<UI2DSprite>().sprite2D.name);
			Assert.False(Cell(Bag, 5).Find("ItemIcon").gameObject.activeSelf);

			Tap(fifth, "OnInvenSlotClick");
			Assert.Equal(Localization.Get("item3100_n"), Text("UI Root/ToolInfoPanel(Clone)/ItemName"));
			Assert.Equal("Lv1", Text("UI Root/ToolInfoPanel(Clone)/ItemRank"));
			Assert.Equal("ENERGY : 10", Text("UI Root/ToolInfoPanel(Clone)/PowerLabel"));
			Assert.Equal("icon_bomb_1", Find("UI Root/ToolInfoPanel(Clone)/ToolSlot/ItemIcon").GetComponent<UI2DSprite>().sprite2D.name);
		}

		[Fact]
		public void ToolsGoIntoSlotsFromTheBagAndFromTheSlotSelectPanelAndTheServerKeepsThem()
		{
			OpenBag(1000, 1001);

			// The bag's empty first slot opens the tool select panel; the gold finger goes there.
			Player.Do("send \"" + Bag + "/ToolSlot1\" AddTool");
			Tap(Cell("UI Root/ToolSelectPanel(Clone)", 0), "OnInvenSlotClick");
			Assert.Equal(Localization.Get("EquipSuccess"), Text("UI Root/OkPanel(Clone)/TitleLabel"));
			Player.Do("send OkPanel(Clone) OnOkButton");

			// The pickaxe's info, its setting button, then the second slot of the slot select panel.
			Tap(Cell(Bag, 1), "OnInvenSlotClick");
			Player.Do("send ToolInfoPanel(Clone) OnSettingButtonClick");
			Player.Do("send SlotSelectPanel(Clone)/ToolSlot2 OnToolClick");
			Assert.Equal(Localization.Get("TheToolisEquiped"), Text("UI Root/OkPanel(Clone)/MessageLabel"));
			Player.Do("send OkPanel(Clone) OnOkButton");
			Player.RunSeconds(1f);

			// The slots as the server's last reply gave them.
			Assert.Empty(Inventory.m_UpdateToolSlotData);
			Assert.Equal(1000, Inventory.m_ToolSlotData.Data[0].itemId);
			Assert.Equal(1001, Inventory.m_ToolSlotData.Data[1].itemId);
			Assert.Equal(1, Inventory.GetUserItem(1).inUse);
			Assert.True(Cell(Bag, 1).Find("InUse").GetComponent<UISprite>().enabled);
		}

		[Fact]
		public void AToolIsUpgradedWithItsMaterialAndGold()
		{
			OpenBag(1001, 1000);

			Assert.True(OpenUpgrade(0));
			Upgrade();

			Assert.Equal(2, Inventory.GetUserItem(0).itemRank);
			Assert.Single(Inventory.m_UserItemData.Data);
			Assert.Equal(500, CUserInfo.Instance.Gold);
			Assert.Equal("Lv2", Text("UI Root/ToolInfoPanel(Clone)/ItemRank"));
		}

		[Fact]
		public void TheGoldFingerGoesOnlyIntoTheFirstSlotAndNoOtherToolGoesThere()
		{
			OpenBag(1000, 1001);

			Tap(Cell(Bag, 0), "OnInvenSlotClick");
			Player.Do("send ToolInfoPanel(Clone) OnSettingButtonClick");
			Player.Do("send SlotSelectPanel(Clone)/ToolSlot2 OnToolClick");
			Assert.Equal(Localization.Get("EquipFailed"), Text("UI Root/OkPanel(Clone)/TitleLabel"));
			Player.Do("send OkPanel(Clone) OnOkButton");

			Player.Do("send \"" + Bag + "/ToolSlot1\" AddTool");
			Tap(Cell("UI Root/ToolSelectPanel(Clone)", 1), "OnInvenSlotClick");
			Assert.Equal(Localization.Get("GoldFinger1stSlot"), Text("UI Root/OkPanel(Clone)/MessageLabel"));
			Player.Do("send OkPanel(Clone) OnOkButton");

			Assert.All(Inventory.m_ToolSlotData.Data, s => Assert.Equal(-1, s.itemIndex));
			Assert.Empty(Inventory.m_UpdateToolSlotData);
		}

		[Fact]
		public void AToolChosenForASlotTakesThePlaceOfTheOneThereAndLeavesItsOwnSlot()
		{
			OpenBag(1001, 1100);
			Player.Do("send \"" + Bag + "/ToolSlot3\" AddTool");
			Player.Do("send OpenSlotQuestionPanel(Clone) OnOpenSlot_DiaButton");
			Player.Do("send BuyNowPanel(Clone) OnYesButton");
			Player.Do("send OkPanel(Clone) OnOkButton");

			Equip(1, 0);
			Equip(1, 1);
			Assert.Equal(0, Inventory.GetUserItem(0).inUse);
			Equip(2, 1);
			Player.RunSeconds(1f);

			Assert.Equal(-1, Inventory.m_ToolSlotData.Data[1].itemIndex);
			Assert.Equal(1100, Inventory.m_ToolSlotData.Data[2].itemId);
			Assert.Equal(1, Inventory.GetUserItem(1).inUse);
		}

		[Fact]
		public void AnEquippedToolUpgradedWithAToolBeforeItInTheBagStaysInItsSlotAtItsNewRank()
		{
			OpenBag(1000, 1001);
			Equip(1, 1);

			Player.Do("send \"" + Bag + "/ToolSlot2\" OnToolClick");
			Player.Do("send ToolInfoPanel(Clone) OnUpgradeButtonClick");
			Upgrade();

			Assert.Equal("Lv2", Text("UI Root/ToolInfoPanel(Clone)/ItemRank"));
			Assert.Equal(2, Inventory.m_ToolSlotData.Data[1].itemRank);
			Assert.Equal("icon_pickaxe_2", Find(Bag + "/ToolSlot2/ToolIcon").GetComponent<UI2DSprite>().sprite2D.name);
		}

		[Fact]
		public void WithoutItsMaterialOrEnoughGoldTheUpgradeIsNotOfferedAndTheServerRefusesIt()
		{
			OpenBag(1001, 1000, 1100);

			// The horizontal drill upgrades with a vertical one, which the bag lacks.
			Assert.False(OpenUpgrade(2));
			Assert.NotNull(Find("UI Root/UpgradePanel(Clone)/Impossible"));
			Assert.NotNull(Find("UI Root/UpgradePanel(Clone)/Gold/Button"));
			// Asked all the same, the server refuses (a plain text for the profile) and the panel says so.
			Upgrade();
			Assert.False(CServerManager.Instance.OnItemUpgrade);
			Assert.Equal(Localization.Get("FailedtoUpgradeNotEnoughGoldDiamond"), Text("UI Root/OkPanel(Clone)/MessageLabel"));
			Player.Do("send OkPanel(Clone) OnOkButton");

			// Two boosters bought for gold leave none for the pickaxe.
			for (int i = 0; i < 2; i++)
			{
				CServerManager.Instance.StartCoroutine(CServerManager.Instance.CoPurchaseBooster("Time", "Gold"));
				Player.RunSeconds(1f);
			}
			Assert.Equal(0, CUserInfo.Instance.Gold);
			Assert.False(OpenUpgrade(0));
			Assert.Equal(3, Inventory.m_UserItemData.Data.Count);
			Assert.All(Inventory.m_UserItemData.Data, x => Assert.Equal(1, x.itemRank));
		}

		[Fact]
		public void TheThirdAndFourthSlotOpenEachAtItsOwnPrice()
		{
			OpenBag();

			Player.Do("send \"" + Bag + "/ToolSlot3\" AddTool");
			Assert.Equal(CConfigEx.ConfigInfo.OpenSlot_3_Price_Gold.ToString("# ##0"), Text("UI Root/OpenSlotQuestionPanel(Clone)/OpenSlot/GoldButton/Label"));
			Assert.Equal(CConfigEx.ConfigInfo.OpenSlot_3_Price_Diamond.ToString("# ##0"), Text("UI Root/OpenSlotQuestionPanel(Clone)/OpenSlot/DiaButton/Label"));
			Player.Do("send OpenSlotQuestionPanel(Clone) OnOpenSlot_DiaButton");
			Player.Do("send BuyNowPanel(Clone) OnYesButton");
			Player.RunSeconds(1f);
			Assert.Equal(Localization.Get("OpenSlotSucces"), Text("UI Root/OkPanel(Clone)/TitleLabel"));
			Player.Do("send OkPanel(Clone) OnOkButton");
			Assert.Equal(3, Inventory.m_iOpenSlotCount);
			Assert.Equal(10 - CConfigEx.ConfigInfo.OpenSlot_3_Price_Diamond, CUserInfo.Instance.Diamond);
			Assert.False(Find(Bag).transform.Find("ToolSlot3/Lock").gameObject.activeSelf);

			Player.Do("send \"" + Bag + "/ToolSlot4\" AddTool");
			Assert.Equal(CConfigEx.ConfigInfo.OpenSlot_4_Price_Gold.ToString("# ##0"), Text("UI Root/OpenSlotQuestionPanel(Clone)/OpenSlot/GoldButton/Label"));
			Player.Do("send OpenSlotQuestionPanel(Clone) OnOpenSlot_GoldButton");
			Player.Do("send BuyNowPanel(Clone) OnYesButton");
			Assert.NotNull(Find("UI Root/NotEnoughGoldPanel(Clone)"));
			Assert.Equal(3, Inventory.m_iOpenSlotCount);
			Assert.Equal(1000, CUserInfo.Instance.Gold);
		}
	}
}
