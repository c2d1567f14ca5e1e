/*
 * Drives the level board as a player would, through Host's Player commands and TestGame's
 * OpenLevel, Tap, At and Cell, then reads the outcome from the board and game singletons and from
 * Player.Show's text dump of the screen. Each test opens its level afresh, acts, and runs
 * simulated seconds so that falls, shakes and obstacle turns finish before anything is checked.
 * The expected numbers rest on the fixed layouts of levels 1 to 4, while TapAnyGroup and Free pick
 * a move without knowing the layout.
 */
using Host;
using Xunit;
using static Tests.TestGame;

namespace Tests
{
	// The level board, played with the finger (host lines touch / mouse / release) on levels opened as Unity's editor can,
	// which lets any level be opened at once; LevelFlowTests go in by the lobby's door.
	public class BoardTests
	{
		/// <summary>
		/// Read on every use, so they reach the board and game of the level opened last.
		/// </summary>
		static CBoardManager Board { get { return CBoardManager.THIS; } }
		static CGameManager Game { get { return CGameManager.THIS; } }

		static CBlockPiece Block(int iCol, int iRow) { return Board.GetBlockPiece(iCol, iRow); }

		/// <summary>
		/// Half a second of hold stays well inside a drag's time limit, which
		/// ADragStopsByItselfWhenItsTimeRunsOut finds still running at 1.5 s; the two seconds after
		/// release let the match and fall settle.
		/// </summary>
		static void Drag(int iCol, int iRow, int iColTo, int iRowTo)
		{
			Player.Do("touch " + At(Cell(iCol, iRow)));
			Player.Do("mouse " + At(Cell(iColTo, iRowTo)));
			Player.RunSeconds(0.5f);
			Player.Do("release");
			Player.RunSeconds(2f);
		}

		[Fact]
		public void TheBoardIsBuiltFromTheLevelData()
		{
			OpenLevel(3);
			Assert.Equal(8, Board.m_iCols);
			Assert.Equal(10, Board.m_iRows);
			Assert.Equal(1, Block(0, 9).m_iBlockColor);
			Assert.Equal(CBoardManager.eItemId.eTreasure, Block(1, 9).m_eItemId);
			Assert.Equal(CBlockPiece.eBlockType.eSpider, Block(6, 8).BlockType);
			Assert.Equal(CBoardManager.eItemId.eObstacleGear_0, Block(2, 6).m_eItemId);
			Assert.Equal(2, Board.LeftTreasureCount);
			string screen = Player.Show();
			Assert.Contains("MovesLabel \"25\"", screen);
			Assert.Contains("MissionTarget \"/2\"", screen);
			Assert.Contains("BlockItem(Clone) [BlockItem_Treasure_01]", screen);
		}

		[Fact]
		public void TappingAGroupBreaksItScoresAndSpendsOneMove()
		{
			OpenLevel(1);
			// Kept to check the fall: after the tap it sits one row lower at (2,6), and the
			// column's top cell (2,9) is left empty.
			CBlockPiece above = Block(2, 7);
			Tap(2, 6);
			Assert.Equal(2, Game.LeftMoves);
			Assert.Equal(4, Game.ScorePointLevel);
			Assert.Same(above, Block(2, 6));
			Assert.Null(Block(2, 9));
			Assert.Contains("ScorePointLabel \"4\"", Player.Show());
		}

		[Fact]
		public void ALoneBlockOnlyShakes()
		{
			OpenLevel(1);
			CBlockPiece lone = Block(0, 5);
			// 0.1 s after a touch and release the block is still squeezed by its shake; by 2 s it
			// is back to full size, and no move was spent.
			Player.Do("touch " + At(Cell(0, 5)));
			Player.Release();
			Player.RunSeconds(0.1f);
			Assert.True(lone.m_CBlockBase.transform.localScale.x < 1f);
			Player.RunSeconds(2f);
			Assert.Equal(1f, lone.m_CBlockBase.transform.localScale.x);
			Assert.Same(lone, Block(0, 5));
			Assert.Equal(3, Game.LeftMoves);
			Assert.Equal(0, Game.ScorePointLevel);
		}

		[Fact]
		public void ADraggedBlockIsMatchedWhereItIsDropped()
		{
			OpenLevel(1);
			Drag(1, 5, 1, 6);
			Assert.Equal(2, Game.LeftMoves);
			Assert.Equal(9, Game.ScorePointLevel);
			Assert.Equal(3, Block(1, 5).m_iBlockColor);
		}

		[Fact]
		public void DiggingScrollsTheBoardDown()
		{
			OpenLevel(1);
			float y = Board.m_LevelBoard.transform.localPosition.y;
			Tap(0, 9);
			Assert.Equal(8, Board.ScreenRow_Top);
			Assert.Equal(1, Board.ScreenRow_Bottom);
			Assert.True(Board.m_LevelBoard.transform.localPosition.y > y);
			Assert.Contains("DepthLabel \"1\"", Player.Show());
		}

		[Fact]
		public void ObstaclesActBetweenMoves()
		{
			OpenLevel(3);
			CBlockPiece ring = Block(1, 6);
			CBlockPiece spider = Block(6, 8);
			// Each TapAnyGroup spends a move; the checks after the first, third and fourth moves
			// show which obstacle acts on which turn, and the three-second runs let those turns
			// finish.
			TapAnyGroup();
			Assert.Same(ring, Block(1, 7));
			Assert.True(0 < Block(4, 5).m_iFrozenLevel);
			Assert.Equal(2, spider.BlockNo);
			Assert.Contains("Bat\n      CountLabel \"2\"", Player.Show());
			TapAnyGroup();
			TapAnyGroup();
			Player.RunSeconds(3f);
			Assert.True(3 <= Polluted());
			Assert.Equal(3, Game.BatLeftCount);
			TapAnyGroup();
			Player.RunSeconds(3f);
			Assert.True(4 <= Board.m_iBlockCount_Dump);
			Assert.Equal(4, Game.QuakeLeftCount);
		}

		[Fact]
		public void BuyingMovesOnTheNoMovePanelLetsPlayGoOn()
		{
			OpenLevel(1);
			// The three taps spend all of level 1's moves, which brings up NoMovePanel.
			Tap(0, 8);
			Tap(2, 8);
			Tap(4, 8);
			int iDiamond = CUserInfo.Instance.Diamond;
			Player.Do("send NoMovePanel(Clone) OnDiaPurchaseButton");
			Player.Do("send BuyNowPanel(Clone) OnYesButton");
			Player.RunSeconds(2f);
			Assert.Equal(5, Game.LeftMoves);
			Assert.Equal(iDiamond - CConfigEx.ConfigInfo.Retry_Level_Price, CUserInfo.Instance.Diamond);
			Assert.DoesNotContain("NoMovePanel(Clone)", Player.Show());
			Tap(0, 9);
			Assert.Equal(4, Game.LeftMoves);
		}

		[Fact]
		public void AFullEnergyGaugePutsAToolOnABlockThatFiresWhenTapped()
		{
			OpenLevel(1);
			// A maximum of 10 lets one tap fill the gauge; the whole board is then scanned for the
			// item piece it placed.
			CUserInfo.Instance.EnergyPointMax = 10;
			Tap(0, 8);
			CBlockPiece item = null;
			for (int r = 0; r < Board.m_iRows; r++)
				for (int c = 0; c < Board.m_iCols; c++)
					if (Block(c, r) != null && Block(c, r).BlockType == CBlockPiece.eBlockType.eItem) item = Block(c, r);
			Assert.NotNull(item);
			Assert.Equal(CBoardManager.eItemId.eToolDrillV, item.m_eItemId);
			Tap(item.m_iCol, item.m_iRow);
			Player.RunSeconds(3f);
			Assert.Equal(1, Game.LeftMoves);
			Assert.Null(item.m_CBlockBase);
			Assert.True(Game.LevelCompleted);	// the drill's column takes the score past level 1's target
		}

		[Fact]
		public void FrozenBlocksNeitherMatchNorMove()
		{
			OpenLevel(3);
			TapAnyGroup();
			CBlockPiece frozen = Block(4, 5);
			Assert.True(0 < frozen.m_iFrozenLevel);
			Tap(4, 5);
			Drag(4, 5, 4, 6);
			// 24 of 25: only TapAnyGroup's move was spent, and the frozen block's tap and drag
			// took none.
			Assert.Equal(24, Game.LeftMoves);
			Assert.Same(frozen, Block(4, 5));
		}

		[Fact]
		public void ARefusedDragShakesTheBlockOnceAPress()
		{
			OpenLevel(3);
			CBlockPiece box = Block(5, 5);
			Assert.False(box.IsMoveable);
			Player.Do("touch " + At(Cell(5, 5)));
			Player.Do("mouse " + At(Cell(5, 6)));
			Player.RunSeconds(0.5f);
			// From 0.6 s to 2 s after the press the scale is 1 at each 0.1 s step, so no shake
			// runs while the finger stays down.
			for (int i = 0; i < 15; i++)
			{
				Player.RunSeconds(0.1f);
				Assert.Equal(1f, box.m_CBlockBase.transform.localScale.x);
			}
			Player.Do("release");
			Assert.Equal(25, Game.LeftMoves);
		}

		[Fact]
		public void ABlockThatSurvivesItsGroupsHitComesBackAndHoldsNothingUp()
		{
			OpenLevel(3);
			CBlockPiece treasure = Block(1, 9);
			treasure.m_iBlockLevel = 2;	// a treasure on a block of level two, as the level data may give
			Game.LeftMoves = 1;
			// With one move left the group is hit: the treasure loses a level yet stays, and the
			// move still ends in NoMovePanel.
			Tap(0, 9);
			Assert.Same(treasure, Block(1, 9));
			Assert.Equal(1, treasure.m_iBlockLevel);
			Assert.Equal(1f, treasure.m_CBlockBase.transform.localScale.x);
			Assert.Contains("NoMovePanel(Clone)", Player.Show());
		}

		[Fact]
		public void ADragStopsByItselfWhenItsTimeRunsOut()
		{
			OpenLevel(1);
			Player.Do("touch " + At(Cell(1, 5)));
			Player.Do("mouse " + At(Cell(1, 6)));
			Player.RunSeconds(1.5f);
			Assert.True(Board.IsOnDraggingBlock);
			Assert.True(Board.ShowDragLeftTimeProgress);
			// By 3 s the drag has ended on its own and scored the same 9 as Drag's early release.
			Player.RunSeconds(1.5f);
			Assert.False(Board.IsOnDraggingBlock);
			Assert.False(Board.ShowDragLeftTimeProgress);
			Assert.Equal(9, Game.ScorePointLevel);
			Player.Do("release");
		}

		[Fact]
		public void CollectingTheTreasuresMeetsTheTreasureMission()
		{
			OpenLevel(3);
			Tap(0, 9);
			Assert.Equal(1, Game.MissionCount);
			Tap(7, 4);
			Player.RunSeconds(10f);
			Assert.Equal(2, Game.MissionCount);
			Assert.Contains("LevelCompletePanel(Clone)", Player.Show());
		}

		[Fact]
		public void BringingTheMapPiecesDownMeetsTheSetMission()
		{
			OpenLevel(4);
			Tap(2, 0);
			Tap(5, 0);
			Player.RunSeconds(10f);
			Assert.Equal(2, Game.MissionCount);
			Assert.Contains("LevelCompletePanel(Clone)", Player.Show());
		}

		[Fact]
		public void ThePercentMissionCountsTheBlocksCleared()
		{
			OpenLevel(2);
			TapAnyGroup();
			// A whole percent, truncated: with 80 blocks at start and 3 cleared it would be 3 *
			// 100 / 80 = 3.
			int iCleared = Board.m_iBlockCount_Startup - Board.m_iBlockCount_Now;
			Assert.True(0 < iCleared);
			Assert.Equal(iCleared * 100 / Board.m_iBlockCount_Startup, Game.MissionCount);
		}

		// Taps the first pair of side-by-side plain stones of one colour in view, as a player looking for a move would.
		static void TapAnyGroup()
		{
			// c + 1 < m_iCols keeps the right neighbour on the board; with no pair found nothing
			// is tapped and no move is spent.
			for (int r = Board.ScreenRow_Top; r >= Board.ScreenRow_Bottom; r--)
				for (int c = 0; c + 1 < Board.m_iCols; c++)
					if (Free(Block(c, r)) && Free(Block(c + 1, r)) && Block(c, r).m_iBlockColor == Block(c + 1, r).m_iBlockColor)
					{
						Tap(c, r);
						return;
					}
		}
		static bool Free(CBlockPiece bp)
		{
			// The null test runs first so an empty cell's fields are never read.
			return bp != null && bp.BlockType == CBlockPiece.eBlockType.eStone && 0 < bp.m_iBlockColor && 0 == bp.m_iFrozenLevel && 0 == bp.m_iPollutionLevel;
		}
		static int Polluted()
		{
			int n = 0;
			for (int r = 0; r < Board.m_iRows; r++)
				for (int c = 0; c < Board.m_iCols; c++)
					if (Block(c, r) != null && 0 < Block(c, r).m_iPollutionLevel) n++;
			return n;
		}
	}
}
