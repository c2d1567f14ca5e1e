/*
 * Plays levels through the lobby's door: TestGame's ToLobby, OpenLevel1 and PlayLevel1 set the
 * scene, then Host's Player presses panels with "send object method" commands and runs simulated
 * seconds so that scenes and animations can finish. Outcomes are read from the scene name, the
 * screen dump and the shared singletons CUserInfo, CInventory, CConfigEx and the board and game
 * managers. The expected sums start from ToLobby's stock of 5 hearts, 1000 gold and 10 diamonds,
 * and starting or retrying a level spends a heart, so each test's numbers follow from the steps
 * before them in that test.
 */
using System.Collections.Generic;
using Host;
using Xunit;
using static Tests.TestGame;

namespace Tests
{
	// A level from the lobby's door to its end and back: the start panel, the loading scene, the tools, pause, continue,
	// failure and completion.
	public class LevelFlowTests
	{
		static CBoardManager Board { get { return CBoardManager.THIS; } }
		static CGameManager Game { get { return CGameManager.THIS; } }
		/// <summary>
		/// Calls Player.Show afresh on each read, so a test that checks several things on one frame
		/// keeps the result in a local.
		/// </summary>
		static string Screen { get { return Player.Show(); } }

		// Level 1's three moves spent on pairs that score too little to meet its mission.
		static void SpendAllMoves()
		{
			Tap(0, 8);
			Tap(2, 8);
			Tap(4, 8);
		}

		[Fact]
		public void StartingLevelOneFromItsDoorSpendsAHeartAndOpensTheBoard()
		{
			TestGame.ToLobby();
			Assert.Equal(5, CUserInfo.Instance.HeartCount);
			OpenLevel1();
			Assert.Equal("GameLevel", Player.Scene);
			Assert.Equal(4, CUserInfo.Instance.HeartCount);
			Assert.Equal(1, CLevelManager.Instance.m_LevelData.level);
			Assert.Equal(80, Board.m_iBlockCount_Now);
			string screen = Screen;
			Assert.Contains("MovesLabel \"3\"", screen);
			Assert.Contains("ScoreLabel \"60\"", screen);
			Assert.Contains("TutorialPanel(Clone)", screen);
		}

		[Fact]
		public void WithNoHeartLeftTheLevelDoesNotStartAndTheLobbyOffersHearts()
		{
			TestGame.ToLobby();
			// Each round opens level 1 and quits it by Escape, spending a heart: five rounds take
			// the stock from 5 to 0.
			for (int i = 0; i < 5; i++)
			{
				OpenLevel1();
				Player.Do("key Escape");
				Player.Do("send QuitLevelPanel(Clone) OnQuitButton");
				Player.RunSeconds(2f);
			}
			Assert.Equal(0, CUserInfo.Instance.HeartCount);
			OpenLevel1();
			// Without a heart the game stays in the loading scene behind an OkPanel, and the heart
			// count is not touched.
			Assert.Equal("GameLoading", Player.Scene);
			Assert.Contains("OkPanel(Clone)", Screen);
			Player.Do("send OkPanel(Clone) OnOkButton");
			Player.RunSeconds(2f);
			Assert.Equal("GameLobby", Player.Scene);
			Assert.Contains("BuyHeartAlarmPanel(Clone)", Screen);
			Assert.Equal(0, CUserInfo.Instance.HeartCount);
		}

		[Fact]
		public void EachToolSpendsOneAndBreaksItsBlocks()
		{
			TestGame.ToLobby();
			PlayLevel1();
			Player.Do("send ToolSlot1 OnClick");
			Assert.Contains("InstantMarketPanel(Clone)", Screen);
			foreach (string b in new[] { "Drill1_Gold", "Drill2_Gold", "Dynamite_Diamond", "Bomb_Diamond" })
			{
				Player.Do("send " + b + " OnClick");
				Player.Do("send OkPanel(Clone) OnOkButton");
			}
			Player.Do("send InstantMarketPanel(Clone) OnCancel");
			// Two gold drills and two diamond tools cost 600 gold and 6 diamonds, and each
			// purchase is closed by its OkPanel.
			Assert.Equal(1000 - 600, CUserInfo.Instance.Gold);
			Assert.Equal(10 - 6, CUserInfo.Instance.Diamond);

			// Each tool meets level 1's mission by itself: the level is replayed for the next one. The drills break 8 blocks
			// on their way, the dynamite 10 of the tapped block's colour, the bomb the 3x3 around the tapped one.
			int[][] use = { new[] { 1, 3, 7, 8 }, new[] { 2, 5, 6, 8 }, new[] { 3, 1, 5, 10 }, new[] { 4, 6, 8, 9 } };
			foreach (int[] u in use)
			{
				// u holds the slot number, column, row and count of pieces expected gone; slots
				// are named from 1 but indexed from 0.
				CToolSlot slot = Game.m_CToolBox.m_ToolSlots[u[0] - 1];
				Assert.Equal(1, slot.HasCount);
				List<CBlockPiece> before = new List<CBlockPiece>();
				// Every piece is listed before the tool fires, so afterwards the ones whose block
				// object went null are the ones it broke.
				for (int r = 0; r < Board.m_iRows; r++) for (int c = 0; c < Board.m_iCols; c++) before.Add(Board.GetBlockPiece(c, r));
				Player.Do("send ToolSlot" + u[0] + " OnClick");
				Tap(u[1], u[2]);
				Assert.Equal(0, slot.HasCount);
				Assert.Equal(u[3], before.FindAll(b => b.m_CBlockBase == null).Count);
				Player.RunSeconds(8f);
				// Replay gives the next tool a fresh board; the remaining tools stay in their
				// slots across it.
				Player.Do("send LevelCompletePanel(Clone) OnReplay");
				Player.RunSeconds(3f);
			}
			Assert.Equal(0, CInventory.Instance.GetBoosterItem(CBoardManager.eItemId.eToolBomb).piece);
		}

		[Fact]
		public void TheHorizontalDrillTakesTheBlocksOfTheRowItWasAimedAt()
		{
			OpenLevel(3);
			Player.Do("send ToolSlot1 OnClick");
			Player.Do("send Drill1_Gold OnClick");
			Player.Do("send OkPanel(Clone) OnOkButton");
			Player.Do("send InstantMarketPanel(Clone) OnCancel");

			// The row that reads 3 4 2 2 3 3 4 4: the blocks above it must not fall into it while the drill crosses.
			List<CBlockPiece> row = new List<CBlockPiece>();
			// Row 7 is taken by piece, so the check holds whatever falls into those cells
			// afterwards.
			for (int c = 0; c < Board.m_iCols; c++) row.Add(Board.GetBlockPiece(c, 7));
			Assert.Equal(new[] { 3, 4, 2, 2, 3, 3, 4, 4 }, row.ConvertAll(b => b.m_iBlockColor).ToArray());
			Player.Do("send ToolSlot1 OnClick");
			Tap(2, 7);
			Player.RunSeconds(1f);
			Assert.All(row, b => Assert.Null(b.m_CBlockBase));
			Assert.Equal(64, Game.ScorePointLevel);
		}

		[Fact]
		public void PauseTogglesSoundAndQuitReturnsToTheLobby()
		{
			TestGame.ToLobby();
			PlayLevel1();
			Player.Do("send HudPanel OnGamePauseButtonClick");
			Assert.Contains("OptionPanel(Clone)", Screen);
			Player.Do("send OptionPanel(Clone) OnSoundEffectButton");
			Player.Do("send OptionPanel(Clone) OnBGMButton");
			// Both toggles land in the config and on the board's audio sources at once; after the
			// quit the lobby's effects are muted too, and the spent heart is not returned.
			Assert.False(CConfigEx.Instance.SoundEffect);
			Assert.False(CConfigEx.Instance.BGM);
			Assert.True(Board.m_asSoundEffect.mute);
			Assert.False(Board.m_asBGM.isPlaying);
			Player.Do("send OptionPanel(Clone) OnQuitButton");
			Player.RunSeconds(2f);
			Assert.Equal("GameLobby", Player.Scene);
			Assert.DoesNotContain("OptionPanel(Clone)", Screen);
			Assert.True(CLobbyManager.THIS.m_asSoundEffect.mute);
			Assert.Equal(4, CUserInfo.Instance.HeartCount);
		}

		[Fact]
		public void ContinueFromTheHudBuysFiveMovesForDiamonds()
		{
			TestGame.ToLobby();
			PlayLevel1();
			Assert.Contains("AddMoveButton", Screen);
			Player.Do("send HudPanel OnAddMoveButtonClick");
			Player.Do("send BuyNowPanel(Clone) OnYesButton");
			Player.RunSeconds(1f);
			// Continue costs 3 diamonds and adds five moves to the three unspent.
			Assert.Equal(3 + 5, Game.LeftMoves);
			Assert.Contains("MovesLabel \"8\"", Screen);
			Assert.Equal(10 - 3, CUserInfo.Instance.Diamond);
		}

		[Fact]
		public void OutOfMovesTheLevelFailsAndRetriesWithABoosterChosen()
		{
			TestGame.ToLobby();
			PlayLevel1();
			SpendAllMoves();
			// Cancelling the offer to buy moves is what leads to the failed panel.
			Player.Do("send NoMovePanel(Clone) OnCancel");
			Assert.Contains("LevelFailedPanel(Clone)", Screen);
			Player.Do("send LevelFailedPanel(Clone) OnReadyButton");
			Player.Do("send BoosterSlot2 OnClick");
			Player.Do("send Move_Gold OnClick");
			Player.Do("send BuyNowPanel(Clone) OnYesButton");
			Player.Do("send OkPanel(Clone) OnOkButton");
			Player.Do("send BoosterSlot2 OnClick");
			Assert.True(CInventory.Instance.HasBonusMoves);
			Player.Do("send RetryLevelPanel(Clone) OnOk");
			Player.RunSeconds(3f);
			Assert.Equal("GameLevel", Player.Scene);
			// The retry spends another heart, from 4 to 3, and uses up the booster for its three
			// extra moves.
			Assert.Equal(3, CUserInfo.Instance.HeartCount);
			Assert.Equal(3 + 3, Game.LeftMoves);
			Assert.Contains("MovesLabel \"6\"", Screen);
			Assert.Equal(0, CInventory.Instance.GetBoosterItem(CBoardManager.eItemId.eBoosterMove).piece);
		}

		[Fact]
		public void CompletingLevelOneRecordsItAndNextStartsLevelTwo()
		{
			TestGame.ToLobby();
			PlayLevel1();
			// This single tap on level 1 meets its mission; eight seconds let the complete panel
			// open with 64 points and a 20 gold reward.
			Tap(0, 9);
			Player.RunSeconds(8f);
			string screen = Screen;
			Assert.Contains("LevelCompletePanel(Clone)", screen);
			Assert.Contains("score \" 64\"", screen);
			Assert.Contains("score \" 20G\"", screen);
			Assert.Equal(1, CUserInfo.Instance.LastCompleteLevelNo);
			Assert.Equal(1, CUserInfo.Instance.GetLevelStarCount(1));
			Assert.Equal(1000 + 20, CUserInfo.Instance.Gold);
			// Continue returns to the lobby with level 2's start panel already open, and its OK
			// loads that level.
			Player.Do("send LevelCompletePanel(Clone) OnContinue");
			Player.RunSeconds(2f);
			Assert.Equal("GameLobby", Player.Scene);
			Assert.Contains("LevelNo \"2\"", Screen);
			Player.Do("send OpenLevelPanel(Clone) OnOk");
			Player.RunSeconds(3f);
			Assert.Equal("GameLevel", Player.Scene);
			Assert.Equal(2, CLevelManager.Instance.m_LevelData.level);
		}

		// Rules and branches the jobs rest on.

		[Fact]
		public void PauseOpensOnlyWhileTheLevelIsPlayed()
		{
			TestGame.ToLobby();
			OpenLevel1();
			// Pause is refused while the tutorial panel is up and again once the level is
			// completed.
			Player.Do("send HudPanel OnGamePauseButtonClick");
			Assert.DoesNotContain("OptionPanel(Clone)", Screen);
			Player.Do("send TutorialPanel(Clone) OnOK");
			Tap(0, 9);
			Player.RunSeconds(8f);
			Assert.True(Game.LevelCompleted);
			Player.Do("send HudPanel OnGamePauseButtonClick");
			Assert.DoesNotContain("OptionPanel(Clone)", Screen);
		}

		[Fact]
		public void TappingTheSelectedToolAgainPutsItAwayUnspent()
		{
			TestGame.ToLobby();
			PlayLevel1();
			Player.Do("send ToolSlot1 OnClick");
			Player.Do("send Drill1_Gold OnClick");
			Player.Do("send OkPanel(Clone) OnOkButton");
			Player.Do("send InstantMarketPanel(Clone) OnCancel");
			Player.Do("send ToolSlot1 OnClick");
			// The first click selects the bought drill and the second puts it away, so the next
			// tap is a plain move and the drill stays in its slot and in the inventory.
			Assert.True(Game.IsToolMode);
			Player.Do("send ToolSlot1 OnClick");
			Assert.False(Game.IsToolMode);
			Tap(0, 8);
			Assert.Equal(2, Game.LeftMoves);
			Assert.Equal(1, Game.m_CToolBox.m_ToolSlots[0].HasCount);
			Assert.Equal(1, CInventory.Instance.GetBoosterItem(CBoardManager.eItemId.eToolDrillH).piece);
		}

		[Fact]
		public void ContinueWithTooFewDiamondsOffersTheDiamondMarketInstead()
		{
			TestGame.ToLobby();
			PlayLevel1();
			Player.Do("send ToolSlot3 OnClick");
			// Each diamond tool costs 3, so three buys leave 10 - 9 = 1 diamond, short of the 3
			// that a continue costs.
			foreach (string b in new[] { "Dynamite_Diamond", "Bomb_Diamond", "Dynamite_Diamond" })
			{
				Player.Do("send " + b + " OnClick");
				Player.Do("send OkPanel(Clone) OnOkButton");
			}
			Player.Do("send InstantMarketPanel(Clone) OnCancel");
			Assert.Equal(1, CUserInfo.Instance.Diamond);
			Player.Do("send HudPanel OnAddMoveButtonClick");
			Player.Do("send BuyNowPanel(Clone) OnYesButton");
			Assert.Contains("NotEnoughDiamondPanel(Clone)", Screen);
			// The refused purchase changes neither moves nor diamonds.
			Assert.Equal(3, Game.LeftMoves);
			Assert.Equal(1, CUserInfo.Instance.Diamond);
			Player.Do("send NotEnoughDiamondPanel(Clone) OnMarket");
			string screen = Screen;
			Assert.DoesNotContain("NotEnoughDiamondPanel(Clone)", screen);
			Assert.Contains("DiamondMarketPanel(Clone)", screen);
		}

		[Fact]
		public void TheFailedAndRetryPanelsCancelToTheLobby()
		{
			TestGame.ToLobby();
			PlayLevel1();
			SpendAllMoves();
			Player.Do("send NoMovePanel(Clone) OnCancel");
			// Cancelling the failed panel returns to the lobby without opening a level's start
			// panel.
			Player.Do("send LevelFailedPanel(Clone) OnCancel");
			Player.RunSeconds(2f);
			Assert.Equal("GameLobby", Player.Scene);
			Assert.DoesNotContain("OpenLevelPanel(Clone)", Screen);

			PlayLevel1();
			SpendAllMoves();
			Player.Do("send NoMovePanel(Clone) OnCancel");
			Player.Do("send LevelFailedPanel(Clone) OnReadyButton");
			// Ready and then cancel on the retry panel also return to the lobby, and no heart is
			// spent on a retry.
			Player.Do("send RetryLevelPanel(Clone) OnCancel");
			Player.RunSeconds(2f);
			Assert.Equal("GameLobby", Player.Scene);
			// Hearts fall 5, 4, 3 over the two plays, and the failures record no completed level.
			Assert.Equal(3, CUserInfo.Instance.HeartCount);
			Assert.Equal(0, CUserInfo.Instance.LastCompleteLevelNo);
		}

		[Fact]
		public void LeavingTheCompletePanelForTheLobbyOpensNoLevelPanel()
		{
			TestGame.ToLobby();
			PlayLevel1();
			Tap(0, 9);
			Player.RunSeconds(8f);
			Player.Do("send LevelCompletePanel(Clone) OnCancel");
			Player.RunSeconds(2f);
			Assert.Equal("GameLobby", Player.Scene);
			Assert.DoesNotContain("OpenLevelPanel(Clone)", Screen);
			Assert.Equal(CConfigEx.eGameStauts.Lobby, CConfigEx.Instance.GameStatusNext);
		}
	}
}
