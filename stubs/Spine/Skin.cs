// Stand-in for Spine's Skin: attachments by slot index and name.
using System.Collections.Generic;

namespace Spine
{
	public class Skin
	{
		Dictionary<KeyValuePair<int, string>, Attachment> m_mapAttachments = new Dictionary<KeyValuePair<int, string>, Attachment>();

		public Attachment GetAttachment(int slotIndex, string name)
		{
			Attachment attachment;
			m_mapAttachments.TryGetValue(new KeyValuePair<int, string>(slotIndex, name), out attachment);
			return attachment;
		}
	}
}
