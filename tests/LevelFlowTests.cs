using System.Globalization;
using Host;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests
{
	// A level from the lobby's door to its end and back: the start panel, the loading scene, the tools, pause, continue, failure and completion.
	public class LevelFlowTests
	{
		readonly ITestOutputHelper m_out;
		public LevelFlowTests(ITestOutputHelper o) { m_out = o; }

		static CBoardManager Board { get { return CBoardManager.THIS; } }
		static CGameManager Game { get { return CGameManager.THIS; } }

		static string At(Vector3 p) { return string.Format(CultureInfo.InvariantCulture, "{0} {1}", p.x, p.y); }
		static Vector3 Cell(int iCol, int iRow) { return Board.m_LevelBoard.transform.TransformPoint(Board.GetGridPos(iCol, iRow)); }

		static void Tap(int iCol, int iRow)
		{
			Player.Do("touch " + At(Cell(iCol, iRow)));
			Player.Do("release");
			Player.RunSeconds(2f);
		}

		// From the lobby, the door of level 1 opens its start panel, whose ok goes through the loading scene to the level.
		static void StartLevel1()
		{
			Player.Do("mouse -360 -40");
			Player.Do("send Floor1 OnClick");
			Player.RunSeconds(3f);
			Player.Do("send OpenLevelPanel(Clone) OnOk");
			Player.RunSeconds(3f);
		}

		[Fact]
		public void Explore()
		{
			TestGame.ToLobby();
			StartLevel1();
			Player.Do("send TutorialPanel(Clone) OnOK");
			Player.RunSeconds(1f);
			Player.Do("send ToolSlot1 OnClick");
			m_out.WriteLine(Player.Show());
			foreach (string b in new[] { "Drill1_Gold", "Drill2_Gold", "Dynamite_Diamond", "Bomb_Diamond" })
			{
				m_out.WriteLine(Player.Do("send " + b + " OnClick"));
				m_out.WriteLine(Player.Do("send BuyNowPanel(Clone) OnYesButton"));
				Player.RunSeconds(1f);
				m_out.WriteLine(Player.Do("send OkPanel(Clone) OnOkButton"));
			}
			m_out.WriteLine(Player.Do("send InstantMarketPanel(Clone) OnCancel"));
			int[][] at = { new[] { 3, 7 }, new[] { 5, 6 }, new[] { 6, 8 }, new[] { 1, 5 } };
			int[] slot = { 1, 2, 4, 3 };
			for (int i = 0; i < 4; i++)
			{
				CBlockPiece[,] before = new CBlockPiece[8, 10];
				for (int r = 0; r < Board.m_iRows; r++) for (int c = 0; c < Board.m_iCols; c++) before[c, r] = Board.GetBlockPiece(c, r);
				m_out.WriteLine("score " + Game.ScorePointLevel + " moves " + Game.LeftMoves + " bottom " + Board.ScreenRow_Bottom + " top " + Board.ScreenRow_Top);
				m_out.WriteLine(Player.Do("send ToolSlot" + slot[i] + " OnClick"));
				m_out.WriteLine("toolmode " + Game.IsToolMode + " " + Game.SelectedToolId + " colour " + Board.GetBlockPiece(at[i][0], at[i][1]).m_iBlockColor);
				Tap(at[i][0], at[i][1]);
				Player.RunSeconds(3f);
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				for (int r = Board.m_iRows - 1; r >= 0; r--) { for (int c = 0; c < Board.m_iCols; c++) sb.Append(before[c, r] == null ? '.' : before[c, r].m_CBlockBase == null ? 'X' : (char)('0' + before[c, r].m_iBlockColor)); sb.Append('\n'); }
				m_out.WriteLine(sb.ToString());
				m_out.WriteLine("count " + Game.m_CToolBox.m_ToolSlots[slot[i] - 1].HasCount + " toolmode " + Game.IsToolMode);
			}
			m_out.WriteLine(Player.Show());
		}
	}
}
