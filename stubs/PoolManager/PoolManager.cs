// Stand-in for PathologicalGames.PoolManager: the table of spawn pools by name. A pool that is asked for and absent is made then.
namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
	}
}
