using UnityEngine;

public class CLoadingProgressBG : MonoBehaviour {
    UILabel m_lbMessage;
 
    public string Message
    {
        set
        {
            m_lbMessage.text = value;
        }
    }

    void OnEnable()
    {
        m_lbMessage = transform.FindChild("Message").GetComponent<UILabel>();
    }

    void Start()
    {
        UpdateControlPositions();
    }
   
    /// <summary>
    /// Stretches the background to the screen width at a 1024-unit height; e.g. a 1920x1080 screen
    /// gives round(1920*1024/1080)=1820, plus 2 gives 1822.
    /// </summary>
    void UpdateControlPositions()
    {
        UIWidget uiWidget = transform.FindChild("BG").GetComponent<UIWidget>();

        //기준해상도 1024 x 768(기기랑 동일)로 했을때
        float originWidth = NGUITools.screenSize.x * (1024.0f / NGUITools.screenSize.y);
        int iOriginWidth = Mathf.RoundToInt(originWidth);

        int iWidth = iOriginWidth + 2;

        uiWidget.width = iWidth;
    }
}
