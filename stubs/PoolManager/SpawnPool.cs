// Stand-in for PathologicalGames.SpawnPool: spawns clones of a prefab (Object.Instantiate), and on despawn deactivates them
// under the pool's object to be reused by the next spawn of the same prefab.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public class SpawnPool : MonoBehaviour
	{
		Dictionary<Transform, Transform> m_mapSpawnedPrefab = new Dictionary<Transform, Transform>();
		Dictionary<Transform, List<Transform>> m_mapDespawned = new Dictionary<Transform, List<Transform>>();

		public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot, Transform parent)
		{
			Transform inst = Take(prefab, pos, rot);
			inst.SetParent(parent != null ? parent : transform, true);
			inst.gameObject.SetActive(true);
			return inst;
		}

		public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
		{
			return Spawn(prefab, pos, rot, null);
		}

		public Transform Spawn(Transform prefab, Transform parent)
		{
			Transform inst = Take(prefab, prefab.position, prefab.rotation);
			inst.SetParent(parent, false);
			inst.localPosition = prefab.localPosition;
			inst.localRotation = prefab.localRotation;
			inst.gameObject.SetActive(true);
			return inst;
		}

		public Transform Spawn(GameObject prefab, Vector3 pos, Quaternion rot)
		{
			return Spawn(prefab.transform, pos, rot, null);
		}

		public void Despawn(Transform inst)
		{
			Transform prefab;
			if (!m_mapSpawnedPrefab.TryGetValue(inst, out prefab))
			{
				Debug.LogError("SpawnPool " + name + ": " + inst.name + " was not spawned by this pool");
				return;
			}
			m_mapSpawnedPrefab.Remove(inst);
			inst.gameObject.SetActive(false);
			inst.SetParent(transform);
			m_mapDespawned[prefab].Add(inst);
		}

		// A reused clone is placed at pos and rot; a new one is made there.
		Transform Take(Transform prefab, Vector3 pos, Quaternion rot)
		{
			List<Transform> despawned;
			if (!m_mapDespawned.TryGetValue(prefab, out despawned))
			{
				despawned = new List<Transform>();
				m_mapDespawned[prefab] = despawned;
			}
			despawned.RemoveAll(t => t == null);

			Transform inst;
			if (0 < despawned.Count)
			{
				inst = despawned[0];
				despawned.RemoveAt(0);
				inst.position = pos;
				inst.rotation = rot;
			}
			else
			{
				inst = (Transform)Object.Instantiate(prefab, pos, rot);
			}
			m_mapSpawnedPrefab[inst] = prefab;
			return inst;
		}
	}
}
