using System.IO;
using Host;
using UnityEngine;
using Xunit;

// The engine is one per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	// Starts the game through the host's scene table and loop, with its own empty PlayerPrefs file.
	public static class TestGame
	{
		public static void Boot()
		{
			PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Guid.NewGuid().ToString("N") + ".json");
			Player.Boot();
		}
	}
}
