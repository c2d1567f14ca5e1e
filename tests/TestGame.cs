using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Host;
using KiiCorp.Cloud.Storage;
using UnityEngine;
using Xunit;

// The engine is one per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	// Starts the game through the host's scene table and loop, from a clean state: an empty PlayerPrefs file, nobody signed in
	// to the Kii and Kakao stand-ins, and no game singleton or bundle state left from an earlier test.
	public static class TestGame
	{
		public static void Boot()
		{
			PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId + ".json");
			File.Delete(PlayerPrefs.FilePath);
			KiiUser.LogOut();
			KakaoNativeExtension.Unregister(() => { }, (code, message) => { });
			KakaoNativeExtension.SentMessages.Clear();
			foreach (Type t in typeof(CUserInfo).Assembly.GetTypes())
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
					if (f.FieldType == t && !f.IsInitOnly && !f.IsLiteral) f.SetValue(null, null);
			CAssetBundleManager.IsOnAssetBundleWork = CAssetBundleManager.IsInitManager = CAssetBundleManager.IsInitialized = false;
			CAssetBundleManager.m_DownloadingWWWs.Clear();
			CAssetBundleManager.m_DownloadingErrors.Clear();
			CFriendManager.m_bFriendsInfoPrepared = false;
			CFriendManager.m_mapFriendInfoEx.Clear();
			CFriendManager.m_lstFriendsRank.Clear();
			CFriendManager.m_lstInvitableFriendInfo.Clear();
			CFriendManager.m_SelectedFriendInfoEx = null;
			CFriendManager.m_SelectedFriendSlotInfo = null;
			CAdvManager.m_RewardList.Clear();
			CAdvManager.m_mapBonusInfo.Clear();
			CPopupManager.ClearAll();
			Player.Boot();
		}

		// Runs until the object at the path is active (or the seconds run out); true if it is.
		public static bool RunUntil(string path, float seconds = 30f)
		{
			for (float t = 0; t < seconds && GameObject.Find(path) == null; t += 0.1f) Player.RunSeconds(0.1f);
			return GameObject.Find(path) != null;
		}

		// Boots and runs until the start screen shows its connect button.
		public static void ToStartScreen()
		{
			Boot();
			Assert.True(RunUntil("UI Root/GameConnect"), "no connect button");
		}

		// Then agrees to both terms and connects, and runs until the lobby is open.
		public static void ToLobby()
		{
			ToStartScreen();
			foreach (string check in new[] { "CheckButton1Click", "CheckButton2Click" })
			{
				Player.Do("send GameStartManager " + check);
				Player.Do("send YesNoPanel_provision(Clone) OnYesButton");
			}
			Player.Do("send GameStartManager DoKakaoButton");
			Assert.True(RunUntil("LobbyManager"), "no lobby");
			Player.RunSeconds(1f);
		}

		// A level opened as Unity's editor can, once the start screen has signed in, with its tutorial closed.
		public static void OpenLevel(int iLevelNo)
		{
			ToStartScreen();
			Player.Do("scene GameLevel " + iLevelNo);
			Player.RunSeconds(3f);
			Player.Do("send TutorialPanel(Clone) OnOK");
			Player.RunSeconds(1f);
		}

		// From the lobby, the door of level 1 opens its start panel.
		public static void OpenLevel1Panel()
		{
			Player.Do("mouse -360 -40");
			Player.Do("send Floor1 OnClick");
			Player.RunSeconds(3f);
		}

		// Then its ok goes through the loading scene.
		public static void OpenLevel1()
		{
			OpenLevel1Panel();
			Player.Do("send OpenLevelPanel(Clone) OnOk");
			Player.RunSeconds(3f);
		}

		// Then closes the level's tutorial, and play begins.
		public static void PlayLevel1()
		{
			OpenLevel1();
			Assert.Equal("GameLevel", Player.Scene);
			Player.Do("send TutorialPanel(Clone) OnOK");
			Player.RunSeconds(1f);
		}

		// A board cell's place on the screen, as the host's touch line takes it, and a tap there.
		public static string At(Vector3 p) { return string.Format(CultureInfo.InvariantCulture, "{0} {1}", p.x, p.y); }
		public static Vector3 Cell(int iCol, int iRow) { return CBoardManager.THIS.m_LevelBoard.transform.TransformPoint(CBoardManager.THIS.GetGridPos(iCol, iRow)); }

		public static void Tap(int iCol, int iRow)
		{
			Player.Do("touch " + At(Cell(iCol, iRow)));
			Player.Do("release");
			Player.RunSeconds(2f);
		}
	}
}
