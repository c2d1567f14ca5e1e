// Stand-in for Spine's Attachment base class.
namespace Spine
{
	public abstract class Attachment
	{
	}
}
