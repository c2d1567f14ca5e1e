// Stand-in for NGUI's UIScrollView: with no dragging, its content stays at the start.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragNotification();

	public OnDragNotification onDragFinished;

	// Puts the content back at its start: the panel's clip offset at zero.
	public void ResetPosition()
	{
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
			panel.clipOffset = Vector2.zero;
	}

	public void UpdateScrollbars(bool recalculateBounds)
	{
	}
}
