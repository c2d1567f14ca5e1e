/*
 * Plays a treasure-box opening sequence and then shows the icon of the reward. Awake caches the
 * named child transforms. OnEnable puts the closed box back on screen and hides the open box, the
 * light and the icon. The SetItem setter picks the icon sprite, and it writes to the cached icon,
 * so it needs Awake to have run first. OnContinueButton starts the coroutine that shakes, opens
 * and reveals the box, and it clears OnShow after the reveal has stayed up for two seconds.
 */
using UnityEngine;
using System.Collections;


public class COpenTreasurePanel : MonoBehaviour
{
    private UILabel m_lbTitle;

    private Transform m_Box;
    private Transform m_OpenBox;
    private TweenAlpha m_tweenAlfLight;
    private Transform m_Light;
    private Transform m_ToolIcon;
    public GameObject m_fxOpenTreasureBox;

    [HideInInspector]
    public GameObject m_goOwner;

    public AudioClip m_acShakeTreasureBox;
    public AudioClip m_acTreasureBoxOpen;
    public AudioClip m_acTakeTreasure;

    private CUserItem m_SetItem;
    /// <summary>
    /// In this class OnShow is only ever set, to false, at the end of CoShowShakeBox.
    /// </summary>
    public bool OnShow = false;

    /// <summary>
    /// A null item is stored but leaves the current sprite unchanged. Gold and diamond use fixed
    /// sprite names. Any other id is looked up with its rank in the inventory, and if no info comes
    /// back the sprite is also left as it was.
    /// </summary>
    public CUserItem SetItem
    {
        set
        {
            m_SetItem = value;
            if (m_SetItem == null)
            {
                return;
            }

            string sprName;
            switch (m_SetItem.itemId)
            {
                case ITEM_ID.GOLD:
                    sprName = "gold";
                    m_ToolIcon.GetComponent<SpriteRenderer>().sprite = CAssetBundleManager.GetSprite(sprName);
                    break;

                case ITEM_ID.DIA:
                    sprName = "diamond";
                    m_ToolIcon.GetComponent<SpriteRenderer>().sprite = CAssetBundleManager.GetSprite(sprName);
                    break;

                default:
                    // The lookup takes both id and rank, so two ranks of the same item can have
                    // different icons.
                    CItemInfo myItemInfo = CInventory.Instance.GetItemInfo(m_SetItem.itemId, m_SetItem.itemRank);
                    if (myItemInfo != null)
                    {
                        sprName = myItemInfo.sprName;
                        m_ToolIcon.GetComponent<SpriteRenderer>().sprite = CAssetBundleManager.GetSprite(sprName);
                    }
                    break;
            }
        }
    }

    void Awake()
    {
        m_lbTitle = transform.FindChild("TitleLabel").GetComponent<UILabel>();

        m_Box = transform.FindChild("Box").transform;
        m_OpenBox = transform.FindChild("OpenBox").transform;
        m_Light = transform.FindChild("Light").transform;
        m_ToolIcon = transform.FindChild("ToolIcon").transform;
    }

    /// <summary>
    /// Runs each time the panel is shown, so a second opening starts from the closed box rather
    /// than from the revealed state.
    /// </summary>
    void OnEnable()
    {
        m_Box.gameObject.SetActive(true);
        // Zeroing Z undoes the tilt the last shake leaves behind, since the shake loop ends on a
        // +5 degree swing.
        m_Box.gameObject.transform.localEulerAngles = new Vector3(m_Box.gameObject.transform.localEulerAngles.x,
                                                                  m_Box.gameObject.transform.localEulerAngles.y,
                                                                  0);
        m_OpenBox.gameObject.SetActive(false);
        m_ToolIcon.gameObject.SetActive(false);
        m_Light.gameObject.SetActive(false);
    }

    public void OnContinueButton()
    {
        StartCoroutine(CoShowShakeBox());
    }

    public void OnCancel()
    {
    }

    private IEnumerator CoShowShakeBox()
    {
        NGUITools.PlaySound(m_acShakeTreasureBox);

        // Three swings to -5 and +5 degrees of 0.1 s each, 0.6 s in all. Each wait equals its
        // tween's length, so each swing starts as the previous one ends.
        for (int i = 0; i < 3; ++i)
        {
            LeanTween.rotateZ(m_Box.gameObject, -5f, 0.1f);
            yield return new WaitForSeconds(0.1f);
            LeanTween.rotateZ(m_Box.gameObject, 5f, 0.1f);
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(0.4f);

        m_Box.gameObject.SetActive(false);
        NGUITools.PlaySound(m_acTreasureBoxOpen);
        m_OpenBox.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.2f);

        NGUITools.PlaySound(m_acTakeTreasure);

        m_Light.gameObject.SetActive(true);
        // The light turns once over 10 s, well past the 2 s this coroutine still waits, so it
        // keeps spinning after OnShow is cleared.
        LeanTween.rotateZ(m_Light.gameObject, 360f, 10f);


        // The effect is taken from the pool named "Effect" and placed at the panel's own position.
        PathologicalGames.PoolManager.Pools["Effect"].Spawn(m_fxOpenTreasureBox, transform.position, Quaternion.identity);

        m_ToolIcon.gameObject.SetActive(true);

        yield return new WaitForSeconds(2f);

        OnShow = false;
    }
}
