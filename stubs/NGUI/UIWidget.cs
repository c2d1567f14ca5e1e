// Stand-in for NGUI's UIWidget: a rectangle with a colour, a size and a depth. Nothing is drawn.
using UnityEngine;

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;
	public int depth;

	public override float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	// The widget's pivot is taken at (x, y).
	public void SetRect(float x, float y, float width, float height)
	{
		Vector3 pos = transform.localPosition;
		pos.x = x;
		pos.y = y;
		transform.localPosition = pos;
		this.width = Mathf.RoundToInt(width);
		this.height = Mathf.RoundToInt(height);
	}

	public virtual void MakePixelPerfect()
	{
	}

	// Nothing is drawn, so there is nothing to refresh.
	public void Update()
	{
	}
}
