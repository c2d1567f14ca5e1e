using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CEffectMessage : MonoBehaviour {

	CGameManager m_gm;
	UI2DSprite m_spThis;

    void OnEnable()
    {
		m_spThis = gameObject.GetComponent<UI2DSprite>();
    }

	void Awake()
	{
		m_gm = GameObject.Find("GameManager").GetComponent<CGameManager>();
	}

	/// <summary>
	/// Rises 50 units over 0.5 s, fades for 0.2 s, then hides. The object must be re-enabled and
	/// repositioned for reuse; the fade starts again from its beginning on each show.
	/// </summary>
	IEnumerator CoTweenMessage()
	{		
		transform.GetComponent<TweenAlpha>().ResetToBeginning();
		LeanTween.moveLocalY( gameObject,  50 , 0.5f );		
		
		yield return new WaitForSeconds ( 0.5f );

		transform.GetComponent<TweenAlpha>().enabled = true;
		transform.GetComponent<TweenAlpha>().PlayForward();

		yield return new WaitForSeconds ( 0.2f );

		transform.GetComponent<TweenAlpha>().enabled = false;
		gameObject.SetActive(false);
	}

	public void ShowMessage( int iCount )
	{
        // The coroutine starts before the sprite is picked. Both take effect before the next frame
        // is drawn.
        StartCoroutine(CoTweenMessage());

        // Praise tiers by count: below 13 Good, 13–14 Great, 15–17 Excellent, 18–20 Perfect, 21
        // and up Fantastic.
        if ( 13 > iCount )
        {
			m_spThis.sprite2D = m_gm.spFont_Good;
        }
        else if (15 > iCount)
        {
			m_spThis.sprite2D = m_gm.spFont_Great;
        }
        else if (18 > iCount)
        {
			m_spThis.sprite2D = m_gm.spFont_Exellent;
        }
        else if (21 > iCount)
        {
			m_spThis.sprite2D = m_gm.spFont_Perfect;
        }
        else
        {
			m_spThis.sprite2D = m_gm.spFont_Fantastic;
        }
        
		m_spThis.MakePixelPerfect();
	}

}
