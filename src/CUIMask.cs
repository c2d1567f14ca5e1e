/*
 * Places a rectangular mask: a centre image sized w by h, with left and right pieces matched to
 * its height and set outside its edges. SetMask shows or hides the whole object. Child references
 * are looked up only once, on the first show.
 */
using UnityEngine;

public class CUIMask : MonoBehaviour {
	
	UI2DSprite m_MaskImage;

	UI2DSprite m_MaskL;
	UI2DSprite m_MaskR;
	UI2DSprite m_MaskT;
	UI2DSprite m_MaskB;

	bool bLinked = false;

	private void LinkComponents()
	{
		// The bLinked guard makes the child lookups run only on the first call that shows the
		// mask.
		if(bLinked)
			return;

		bLinked = true;

		m_MaskImage = transform.FindChild("MaskImage").GetComponent<UI2DSprite>();

		m_MaskL = transform.FindChild("MaskL").GetComponent<UI2DSprite>();
		m_MaskR = transform.FindChild("MaskR").GetComponent<UI2DSprite>();
		m_MaskT = transform.FindChild("MaskT").GetComponent<UI2DSprite>();
		m_MaskB = transform.FindChild("MaskB").GetComponent<UI2DSprite>();

	}

	public void SetMask(bool bSet, Vector3 pos, int w, int h)
	{
		if(bSet)
		{
			LinkComponents();
			transform.localPosition = pos;
			m_MaskImage.width = w;
			m_MaskImage.height = h;
			
			m_MaskL.height = h;
			m_MaskR.height = h;

			// For w=200 the left piece goes to x=-356 and the right piece to x=356, each 256
			// beyond the mask's half-width; the top and bottom pieces are not moved or resized
			// here.
			pos.x = -256.0f-(w*0.5f);
			pos.y = 0;
			m_MaskL.transform.localPosition = pos;
			
			pos.x = 256.0f+(w*0.5f);
			pos.y = 0;
			m_MaskR.transform.localPosition = pos;
			
			if(!gameObject.activeSelf)
				gameObject.SetActive(true);

		}
		else
		{
			// Hiding never calls LinkComponents, so a mask that has never been shown has no linked
			// children.
			if(gameObject.activeSelf)
				gameObject.SetActive(false);
		}
	}

}
