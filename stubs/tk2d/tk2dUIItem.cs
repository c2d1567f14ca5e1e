// Stand-in for 2D Toolkit's tk2dUIItem: a touchable item whose OnClick handlers run on SimpleClick (the host's tap).
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	[field: System.NonSerialized]
	public event System.Action OnClick;

	public void SimpleClick()
	{
		if (OnClick != null)
		{
			OnClick();
		}
	}
}
