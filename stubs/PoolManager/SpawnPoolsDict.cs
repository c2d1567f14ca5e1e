// Stand-in for PathologicalGames.SpawnPoolsDict: pools by name; a missing or destroyed pool is made anew as a scene object "<name>Pool".
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public class SpawnPoolsDict
	{
		Dictionary<string, SpawnPool> m_mapPools = new Dictionary<string, SpawnPool>();

		public SpawnPool this[string poolName]
		{
			get
			{
				SpawnPool pool;
				if (!m_mapPools.TryGetValue(poolName, out pool) || pool == null)
				{
					pool = new GameObject(poolName + "Pool").AddComponent<SpawnPool>();
					m_mapPools[poolName] = pool;
				}
				return pool;
			}
		}
	}
}
