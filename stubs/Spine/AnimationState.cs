// Stand-in for Spine's AnimationState: the animation playing on each track and those queued after it. With no animation data every
// animation lasts no time, so a queued one starts once its delay has passed.
using System.Collections.Generic;

namespace Spine
{
	public class AnimationState
	{
		public class TrackEntry
		{
			public string animationName;
			public bool loop;
			public float delay;
		}

		Dictionary<int, TrackEntry> m_mapCurrent = new Dictionary<int, TrackEntry>();
		Dictionary<int, List<TrackEntry>> m_mapQueue = new Dictionary<int, List<TrackEntry>>();

		public TrackEntry GetCurrent(int trackIndex)
		{
			TrackEntry entry;
			m_mapCurrent.TryGetValue(trackIndex, out entry);
			return entry;
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			TrackEntry entry = new TrackEntry { animationName = animationName, loop = loop };
			m_mapCurrent[trackIndex] = entry;
			m_mapQueue.Remove(trackIndex);
			return entry;
		}

		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			TrackEntry entry = new TrackEntry { animationName = animationName, loop = loop, delay = delay };
			if (!m_mapCurrent.ContainsKey(trackIndex))
			{
				m_mapCurrent[trackIndex] = entry;
				return entry;
			}
			List<TrackEntry> queue;
			if (!m_mapQueue.TryGetValue(trackIndex, out queue))
			{
				queue = new List<TrackEntry>();
				m_mapQueue[trackIndex] = queue;
			}
			queue.Add(entry);
			return entry;
		}

		public void ClearTracks()
		{
			m_mapCurrent.Clear();
			m_mapQueue.Clear();
		}

		public void Update(float delta)
		{
			foreach (KeyValuePair<int, List<TrackEntry>> pair in m_mapQueue)
			{
				List<TrackEntry> queue = pair.Value;
				if (0 == queue.Count)
				{
					continue;
				}
				queue[0].delay -= delta;
				if (queue[0].delay <= 0)
				{
					m_mapCurrent[pair.Key] = queue[0];
					queue.RemoveAt(0);
				}
			}
		}
	}
}
