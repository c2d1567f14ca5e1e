/*
 * Tests the friend, heart, message and invite screens against a social file: Connect writes JSON
 * to a temp path, names it in KAKAO_FRIENDS_FILE and then enters the lobby, so the session is
 * built from that file's friends, messages and saved player data. Buttons are pressed with Host's
 * Player commands, and results are read from UI labels found by path, from
 * KakaoNativeExtension.SentMessages and from CAdvManager.m_RewardList. xUnit makes a new instance
 * for each test and disposes it afterwards, which clears the variable and the file before the next
 * test.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Friends, hearts and messages, for a player who connects through Kakao with the friends of a small social file: Ann and
	// Bob play, Eve plays but blocks messages, Cid and Dee can be invited. Ann scored 900 on level 1 and lends a rank-1 drill
	// in her first slot; Eve scored 800 there.
	public class SocialTests : IDisposable
	{
		/// <summary>
		/// The process id keeps concurrent test processes on separate files; within one process
		/// every test reuses this path and Connect overwrites it.
		/// </summary>
		static readonly string SocialFile = Path.Combine(Path.GetTempPath(), "social-tests-" + Environment.ProcessId + ".json");

		public void Dispose()
		{
			// Clearing the variable matters to tests such as the guest one, which never calls
			// Connect; File.Delete does not throw when the file is missing.
			Environment.SetEnvironmentVariable("KAKAO_FRIENDS_FILE", null);
			File.Delete(SocialFile);
		}

		static string Message(string id, string senderId, string sender, string message)
		{
			// Written with single quotes, which Connect turns into double ones, so ids and text
			// must hold no apostrophe of their own.
			return "{'messageId':'" + id + "','senderId':'" + senderId + "','senderNickName':'" + sender + "','message':'" + message + "','sentAt':0}";
		}

		// Connects through Kakao with the file's friends and these received messages, and runs until the lobby is open.
		static void Connect(params string[] messages)
		{
			// friends marks who plays (appRegistered) and who blocks messages; players holds saved
			// data by user id, and only Ann's entry carries a tool slot.
			File.WriteAllText(SocialFile, ("{'friends':["
				+ "{'userId':'200','nickName':'Ann','appRegistered':true},{'userId':'201','nickName':'Bob','appRegistered':true},"
				+ "{'userId':'202','nickName':'Eve','appRegistered':true,'messageBlocked':true},"
				+ "{'userId':'300','nickName':'Cid'},{'userId':'301','nickName':'Dee'}],"
				+ "'messages':[" + string.Join(",", messages) + "],"
				+ "'players':{'200':{'UserInfo':{'UserExp':100},'LevelInfo':{'lastComplete':1,'lastOpen':2,'Scores':{'1':{'Score':900}}},"
				+ "'SlotInfo':{'slot1':{'open':1,'ItemIndex':0,'ItemCode':1100,'ItemRank':1,'InUse':1}}},"
				+ "'202':{'LevelInfo':{'lastComplete':1,'lastOpen':2,'Scores':{'1':{'Score':800}}}}}}").Replace('\'', '"'));
			// Set only after the file is written and before the lobby is entered, so the
			// connection made on the way there can find it.
			Environment.SetEnvironmentVariable("KAKAO_FRIENDS_FILE", SocialFile);
			TestGame.ToLobby();
		}

		/// <summary>
		/// Rows hidden by the panels drop out of this list, as the inbox checks after a collect
		/// show, and the tests rely on its order.
		/// </summary>
		static T[] Rows<T>() where T : Component { return GameObject.Find("UI Root").GetComponentsInChildren<T>(); }
		static string Text(Component row, string path) { return row.transform.FindChild(path).GetComponent<UILabel>().text; }
		static string Text(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }
		static bool Shown(string path) { return GameObject.Find(path) != null; }
		/// <summary>
		/// activeInHierarchy also takes the parents into account, so a child that exists under a
		/// hidden row reads as not shown.
		/// </summary>
		static bool Shown(Component row, string path) { return row.transform.FindChild(path).gameObject.activeInHierarchy; }
		/// <summary>
		/// Gives the last sent message as template id and receiver id, or null when none was sent.
		/// </summary>
		static string Sent() { KakaoSentMessage m = KakaoNativeExtension.SentMessages.LastOrDefault(); return m == null ? null : m.templateId + " " + m.receiverId; }

		static void OpenInbox()
		{
			Player.Do("send LobbyMenu/MenuSlot1 OnClick");
			// One second lets the message list load before it is read.
			Player.RunSeconds(1f);
		}

		static string[] InboxNames() { return Rows<CMessageAreaPanel>().Select(r => Text(r, "NameLabel")).ToArray(); }

		//----------------------------------------------------------------------------------
		[Fact]
		public void TheInboxListsTheMessagesAHeartCollectedAddsOneAndARequestAnsweredSendsAHeartBack()
		{
			Connect(Message("m1", "200", "Ann", "send"), Message("m2", "201", "Bob", "req"));
			// Ann sent a heart and Bob asked for one; four hearts leave room under the maximum of
			// five that WithFullHeartsAReceivedHeartWaitsInTheInbox runs into.
			CUserInfo.Instance.HeartCount = 4;		// one spent on a level
			OpenInbox();
			Assert.Equal(new[] { "Ann", "Bob" }, InboxNames());
			// The menu badge counts the messages waiting.
			Assert.Equal("2", Text("LobbyMenu/MenuSlot1/icon/back/Label"));

			// Without a #n suffix the command reaches one row: Ann's here, and Bob's once hers has
			// gone.
			Player.Do("send MessageArea(Clone) OnClickedGetButton");
			Assert.Equal(5, CUserInfo.Instance.HeartCount);
			Assert.Contains("Heart", CAdvManager.m_RewardList);
			Assert.Equal(new[] { "Bob" }, InboxNames());

			Player.Do("send MessageArea(Clone) OnClickedGetButton");
			Player.Do("send YesNoPanel_Heart(Clone) OnYesButton");
			Assert.Equal("SendHeart 201", Sent());
			// The heart sent back carries the same "send" text as a heart received.
			Assert.Equal("send", KakaoNativeExtension.SentMessages.Last().args["message"]);
			Assert.Contains("HeartSend", CAdvManager.m_RewardList);
			Assert.Empty(InboxNames());

			// Both were accepted on Kakao: a reload finds none.
			Player.Do("send MessagePanel(Clone) OnCancel");
			OpenInbox();
			Assert.True(Shown("UI Root/MessagePanel(Clone)/NoMessageListArea"));
			Assert.False(Shown("LobbyMenu/MenuSlot1/icon/back"));
		}

		// A message from someone who is not a friend (one who left the game) is left out; the friends' rows show and work.
		[Fact]
		public void AMessageFromSomeoneNotAFriendIsLeftOutOfTheInbox()
		{
			Connect(Message("m1", "200", "Ann", "send"), Message("m2", "999", "Gone", "send"), Message("m3", "201", "Bob", "req"));
			CUserInfo.Instance.HeartCount = 4;
			OpenInbox();
			// Five seconds give the list time to settle, so a late row for the stranger would be
			// counted.
			Player.RunSeconds(5f);
			Assert.Equal(new[] { "Ann", "Bob" }, InboxNames());
			Player.Do("send MessageArea(Clone) OnClickedGetButton");
			Assert.Equal(5, CUserInfo.Instance.HeartCount);
			Assert.Equal(new[] { "Bob" }, InboxNames());
		}

		// A row hidden when the inbox grew shorter shows again when new messages come.
		[Fact]
		public void ARowHiddenWhenTheInboxShrankShowsAgainForANewMessage()
		{
			Connect(Message("m1", "200", "Ann", "send"), Message("m2", "201", "Bob", "req"));
			CUserInfo.Instance.HeartCount = 4;
			OpenInbox();
			Player.Do("send MessageArea(Clone) OnClickedGetButton");
			Assert.Equal(new[] { "Bob" }, InboxNames());
			Player.Do("send MessagePanel(Clone) OnCancel");

			// Ann sends another heart.
			File.WriteAllText(SocialFile, File.ReadAllText(SocialFile).Replace("\"m1\"", "\"m3\""));
			KakaoNativeExtension.Login(() => { }, (code, message) => { });
			OpenInbox();
			// Ann's row comes back even though her old row was hidden when the list shrank.
			Assert.Equal(new[] { "Ann", "Bob" }, InboxNames());
		}

		[Fact]
		public void WithFullHeartsAReceivedHeartWaitsInTheInbox()
		{
			Connect(Message("m1", "200", "Ann", "send"));
			OpenInbox();
			// With ToLobby's full five hearts the collect is refused with the HeartMaxTitle
			// notice, and nothing is rewarded.
			Player.Do("send MessageArea(Clone) OnClickedGetButton");
			Assert.Equal("HeartMaxTitle", Text("UI Root/OkPanel(Clone)/TitleLabel"));
			Player.Do("send OkPanel(Clone) OnOkButton");
			Assert.Equal(5, CUserInfo.Instance.HeartCount);
			Assert.Equal(new[] { "Ann" }, InboxNames());
			Assert.Empty(CAdvManager.m_RewardList);
		}

		// Declining keeps the request; a friend who blocks messages gets nothing and the request goes, with a notice.
		[Fact]
		public void ARequestDeclinedStaysAndOneFromAFriendWhoBlocksMessagesGoesWithANotice()
		{
			Connect(Message("m1", "202", "Eve", "req"));
			OpenInbox();
			Player.Do("send MessageArea(Clone) OnClickedGetButton");
			Player.Do("send YesNoPanel_Heart(Clone) OnNoButton");
			Assert.Equal(new[] { "Eve" }, InboxNames());

			Player.Do("send MessageArea(Clone) OnClickedGetButton");
			Player.Do("send YesNoPanel_Heart(Clone) OnYesButton");
			Assert.Equal("메시지 수신을\n차단한 유저입니다.", Text("UI Root/OkPanel(Clone)/MessageLabel"));
			Player.Do("send OkPanel(Clone) OnOkButton");
			Assert.Null(Sent());
			Assert.Empty(CAdvManager.m_RewardList);
			Assert.Empty(InboxNames());
		}

		//----------------------------------------------------------------------------------
		[Fact]
		public void AHeartSentFromTheLevelRankingHidesItsButtonWhileItCoolsDown()
		{
			Connect();
			TestGame.OpenLevel1Panel();
			CFriendLevelRankInfo[] rows = Rows<CFriendLevelRankInfo>();
			// Only friends with a level 1 score in players are ranked, so Bob, who has none, is
			// absent.
			Assert.Equal(new[] { "Ann 900", "Eve 800" }, rows.Select(r => Text(r, "IsActive/IDLabel") + " " + Text(r, "IsActive/ScoreLabel")));
			Assert.True(Shown(rows[0], "IsActive/Heart"));
			Assert.False(Shown(rows[1], "IsActive/Heart"));		// Eve blocks messages

			// Without a suffix this reaches Ann's row, the first.
			Player.Do("send FriendLevelRankInfo(Clone) OnClick_SendHeart");
			Player.Do("send YesNoPanel_Heart(Clone) OnYesButton");
			Assert.Equal("SendHeart 200", Sent());
			Assert.Contains("HeartSend", CAdvManager.m_RewardList);
			Assert.False(Shown(rows[0], "IsActive/Heart"));

			// The button stays hidden after the panel is closed and opened again, so the cooldown
			// outlives the panel.
			Player.Do("send OpenLevelPanel(Clone) OnCancel");
			TestGame.OpenLevel1Panel();
			Assert.False(Shown(Rows<CFriendLevelRankInfo>()[0], "IsActive/Heart"));
		}

		//----------------------------------------------------------------------------------
		[Fact]
		public void FriendsAskedForHeartsFromTheBuyHeartPanelEachWaitOutTheirCooldown()
		{
			Connect();
			Player.Do("send LobbyMenu/MenuSlot2 OnClick");
			Player.Do("send MarketPanel(Clone) OnHeartChargingClick");
			Player.Do("send BuyHeartPanel(Clone) OnReqFriendButton");
			CRequestHeartArea[] rows = Rows<CRequestHeartArea>();
			// Rows are matched by their name label rather than by position.
			Func<string, CRequestHeartArea> row = name => rows.First(r => Text(r, "RequestFriend/NameLabel") == name);
			Assert.True(Shown(row("Ann"), "RequestButton"));
			Assert.True(Shown(row("Eve"), "RequestButtonFalse"));		// blocks messages

			// #n picks the n-th row counting from 1, hence IndexOf plus one.
			Player.Do("send RequestHeartArea(Clone)#" + (Array.IndexOf(rows, row("Ann")) + 1) + " OnRequestButton");
			Player.Do("send YesNoPanel_Heart(Clone) OnYesButton");
			Assert.Equal("RequestHeart 200", Sent());
			Assert.Equal("req", KakaoNativeExtension.SentMessages.Last().args["message"]);
			Assert.Contains("HeartReq", CAdvManager.m_RewardList);
			// The cooldown is per friend: Ann's button turns to its disabled form while Bob's
			// stays active.
			Assert.True(Shown(row("Ann"), "RequestButtonFalse"));
			Assert.False(Shown(row("Ann"), "RequestButton"));
			Assert.True(Shown(row("Bob"), "RequestButton"));
		}

		//----------------------------------------------------------------------------------
		[Fact]
		public void FriendsInvitedTogetherEarnGoldForEachOne()
		{
			Connect();
			Player.Do("send LobbyMenu/MenuSlot5 OnClick");
			// The invite list holds Cid and Dee, the two friends not registered in the game, so
			// checking both lights the all-check mark.
			Player.Do("send InviteFriendArea(Clone) Check1");
			Player.Do("send InviteFriendArea(Clone) Check2");
			Assert.True(Shown("UI Root/InviteFriendsPanel(Clone)/AllCheckButton/Check"));
			Player.Do("send InviteFriendsPanel(Clone) SendButtonClicked");
			Player.RunSeconds(1f);
			Assert.Equal(new[] { "Invite 300", "Invite 301" }, KakaoNativeExtension.SentMessages.Select(m => m.templateId + " " + m.receiverId));
			Assert.Equal("+200G", Text("UI Root/ResultFriendInvitePanel(Clone)/FriendList/Message3"));
			// Gold rises from ToLobby's 1000 to 1200, matching the +200G on the result panel; the
			// lobby label groups thousands with a space.
			Assert.Equal(1200, CUserInfo.Instance.Gold);
			Assert.Equal("1 200", Text("UI Root/HudPanelLobby/GoldGauge/GoldLabel"));
		}

		// The friends sent to are unchecked after the send, so a friend checked next is in the next send.
		[Fact]
		public void AfterASendItsFriendsAreUncheckedAndTheNextCheckedGoInTheNextSend()
		{
			Connect();
			Player.Do("send LobbyMenu/MenuSlot5 OnClick");
			Player.Do("send InviteFriendArea(Clone) Check1");
			Player.Do("send InviteFriendsPanel(Clone) SendButtonClicked");
			Player.RunSeconds(1f);
			Player.Do("send ResultFriendInvitePanel(Clone) OnYesButton");
			Assert.False(Shown("UI Root/InviteFriendsPanel(Clone)/ScrollView/Grid/InviteFriendArea(Clone)/InviteFriend/CheckButton/Check"));

			Player.Do("send InviteFriendArea(Clone) Check1");
			Player.Do("send InviteFriendsPanel(Clone) SendButtonClicked");
			Player.RunSeconds(1f);
			// SentMessages keeps both sends of this test, each to Cid alone.
			Assert.Equal(new[] { "Invite 300", "Invite 300" }, KakaoNativeExtension.SentMessages.Select(m => m.templateId + " " + m.receiverId));
		}

		[Fact]
		public void InvitingWithNobodyCheckedSendsNothing()
		{
			Connect();
			Player.Do("send LobbyMenu/MenuSlot5 OnClick");
			Player.Do("send InviteFriendsPanel(Clone) SendButtonClicked");
			Player.RunSeconds(1f);
			Assert.Null(Sent());
			Assert.Equal(1000, CUserInfo.Instance.Gold);
		}

		//----------------------------------------------------------------------------------
		[Fact]
		public void ABestFriendInvitedEarnsDiamondsAndTheMenuHidesTheInvite()
		{
			Connect();
			Player.Do("send LobbyMenu/MenuSlot7 OnClick");
			// The best-friend offer names a reward of 10 diamonds, which the invite below adds to
			// ToLobby's 10.
			Assert.Equal("10 다이아", Text("UI Root/InviteBestFriendsPanel(Clone)/m_lbDiaCount"));
			Player.Do("send InviteBestFriendArea(Clone) OnclickBestFriendInvite");
			// The first invitable friend, Cid, is the one offered, and the invite goes out only
			// after the confirmation's Yes.
			Assert.Contains("Cid 베스트 프렌드님을", Text("UI Root/ResultFriendInvitePanel_kakao(Clone)/Message"));
			Player.Do("send ResultFriendInvitePanel_kakao(Clone) OnYesButton");
			Player.RunSeconds(1f);
			Assert.Equal("Invite 300", Sent());
			Assert.Equal(20, CUserInfo.Instance.Diamond);
			Assert.Contains("BFI", CAdvManager.m_RewardList);
			Assert.True(Shown("UI Root/CompleteInvitePanel(Clone)"));
			Assert.False(Shown("UI Root/InviteBestFriendsPanel(Clone)"));
			// After the reward the best-friend entry leaves the lobby menu.
			Assert.False(Shown("LobbyMenu/MenuSlot7"));
		}

		[Fact]
		public void ABestFriendInviteDeclinedSendsNothingAndGivesNothing()
		{
			Connect();
			Player.Do("send LobbyMenu/MenuSlot7 OnClick");
			Player.Do("send InviteBestFriendArea(Clone) OnclickBestFriendInvite");
			Player.Do("send ResultFriendInvitePanel_kakao(Clone) OnCancel");
			Assert.Null(Sent());
			Assert.Equal(10, CUserInfo.Instance.Diamond);
			Assert.True(Shown("UI Root/InviteBestFriendsPanel(Clone)"));
		}

		//----------------------------------------------------------------------------------
		static void OpenFriendTools()
		{
			// The friend slot's picker is reached through the Ready step of the level start panel.
			TestGame.OpenLevel1Panel();
			Player.Do("send OpenLevelPanel(Clone) OnReady");
			Player.Do("send FriendSelectSlot OnClick");
		}
		/// <summary>
		/// The friend slot inside the level start panel, used as the root of the paths below.
		/// </summary>
		const string Slot = "UI Root/OpenLevelPanel(Clone)/BG2/MissionView2/NormalMode/FriendSelectSlot";

		[Fact]
		public void AFriendsToolChosenOnTheLevelStartPanelShowsThereWithTheFriend()
		{
			Connect();
			OpenFriendTools();
			Assert.Equal("Ann", Text(Rows<CFriendToolAreaPanel>()[0], "NameLabel"));
			Player.Do("send FriendToolArea(Clone)/ToolSlot1 OnClick");
			Assert.False(Shown("UI Root/FriendToolSelectPanel(Clone)"));
			Assert.Equal("Ann", Text(Slot + "/IDLabel"));
			// Ann's slot holds item 1100 at rank 1, which shows as the icon_drill_h_1 sprite.
			Assert.Equal("icon_drill_h_1", GameObject.Find(Slot + "/FriendToolSlot/ToolIcon").GetComponent<UI2DSprite>().sprite2D.name);
			Assert.True(Shown(Slot + "/FriendToolSlot/CancelToolButton"));
			Assert.False(Shown(Slot + "/FriendToolSlot/AddToolButton"));
			// The choice is held in a static field of CFriendManager.
			Assert.Equal(1100, CFriendManager.m_SelectedFriendSlotInfo.ItemCode);
		}

		// An empty slot chooses nothing; while a friend is chosen the slot opens no picker, and its cancel clears the choice.
		[Fact]
		public void AnEmptyToolSlotChoosesNothingAndOnlyCancelLetsTheFriendSlotPickAgain()
		{
			Connect();
			OpenFriendTools();
			// Ann has only her first slot filled, so picking her second selects nothing and the
			// picker stays open.
			Player.Do("send FriendToolArea(Clone)/ToolSlot2 OnClick");
			Assert.True(Shown("UI Root/FriendToolSelectPanel(Clone)"));
			Assert.Null(CFriendManager.m_SelectedFriendInfoEx);

			Player.Do("send FriendToolArea(Clone)/ToolSlot1 OnClick");
			Player.Do("send FriendSelectSlot OnClick");
			Assert.False(Shown("UI Root/FriendToolSelectPanel(Clone)"));

			Player.Do("send FriendSelectSlot OnCancelToolButton");
			Assert.Null(CFriendManager.m_SelectedFriendInfoEx);
			Assert.False(Shown(Slot + "/IDLabel"));
			Assert.True(Shown(Slot + "/FriendToolSlot/AddToolButton"));
			Player.Do("send FriendSelectSlot OnClick");
			Assert.True(Shown("UI Root/FriendToolSelectPanel(Clone)"));
		}

		[Fact]
		public void AGuestSeesOnlyTheGamesOwnEntryInTheFriendToolList()
		{
			TestGame.ToStartScreen();
			// Starting without Connect gives a guest session with no social file, since Dispose
			// cleared the variable.
			Player.Do("send GameStartManager ReqGameStart");
			Assert.True(TestGame.RunUntil("LobbyManager"));
			Player.RunSeconds(1f);
			OpenFriendTools();
			// The guest's friend list holds one entry, the game's own, and the picker offers it
			// through the guest row.
			CFriendInfoEx own = Assert.Single(CFriendManager.m_mapFriendInfoEx.Values);
			Assert.True(Shown("UI Root/FriendToolSelectPanel(Clone)/UnConnectFacebookArea"));
			Assert.Equal(new[] { "FriendToolAreaPanel_Guest" }, Rows<CFriendToolAreaPanel>().Select(r => r.name));
			Assert.Equal(own.name, Text("UI Root/FriendToolSelectPanel(Clone)/FriendToolAreaPanel_Guest/NameLabel"));

			Player.Do("send FriendToolAreaPanel_Guest/ToolSlot1 OnClick");
			// Its tool can be chosen like a friend's, and the slot then shows its name.
			Assert.Equal(own.name, Text(Slot + "/IDLabel"));
		}
	}
}
