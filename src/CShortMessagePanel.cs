/*
 * Toast-style message panel. ShowMessage sets localized text and starts a coroutine that drops the
 * panel from y 800 to 0, waits, and slides it back up. Start stretches the background to the
 * screen's width in a 1024-high layout.
 */
using UnityEngine;
using System.Collections;

public class CShortMessagePanel : MonoBehaviour
{
	UILabel		m_lbMessage;

	public string Message
	{
		set
		{
			// The value is a localization key, not display text.
			m_lbMessage.text = Localization.Get(value);
		}
	}
	
	void	Awake()
	{

	}

	void OnEnable()
	{
		// The label is looked up on each enable, so Message can be set only once the panel has
		// been enabled.
		m_lbMessage = transform.FindChild("MessageLabel").GetComponent<UILabel>();
	}
	
	void Start ()
	{
        // 즉시 위치를 갱신한다.
        UpdateControlPositions();
	}
    
    void	UpdateControlPositions()
    {
        UIWidget panel = transform.FindChild("BG").transform.GetComponent<UIWidget>();
        
        // The screen width is scaled to a 1024-unit height. For example, 1920×1080 gives 1820.44,
        // which rounds to 1820, so the panel is 1822 wide.
        float width = NGUITools.screenSize.x *(1024f / NGUITools.screenSize.y);
        int w = Mathf.RoundToInt(width);
        int panelWidth = w + 2;
        panel.width=panelWidth;
    }
	
	public void	ShowMessage(string strMessage, float fTime = 3f)
	{
		Message = strMessage;
		// An earlier message still on screen must not slide this one out early.
		StopAllCoroutines();
		StartCoroutine(CoShowMessage(fTime));
	}
		
	IEnumerator	CoShowMessage(float fTime)
	{
        gameObject.transform.localPosition=new Vector3(0, 800, 0);
        NGUITools.BringForward(gameObject);
        LeanTween.moveLocalY(gameObject, 0f, 0.5f).setEase(LeanTweenType.easeOutBack);
        // The wait is shortened by 0.7 s. With the default 3 s it waits 2.3 s after starting a 0.5
        // s drop-in, then slides out over 0.4 s.
        yield return new WaitForSeconds(fTime - 0.7f);
        LeanTween.moveLocalY(gameObject, 800f, 0.4f).setEase(LeanTweenType.easeInBack);
	}

}
