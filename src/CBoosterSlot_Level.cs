/*
 * Drives one booster slot in the level UI. It reads the owned count from the inventory and shows
 * an add button, the count, or a selected mark. It also mirrors the selection into the inventory's
 * bonus flags. Clicking an empty slot opens the booster market panel, and clicking a stocked slot
 * toggles selection. Every change to HasCount or Selected redraws the slot, and each click also
 * asks the retry panel to show this booster's message. Awake must find the child objects before
 * any property is set.
 */
using UnityEngine;
using PathologicalGames;

public class CBoosterSlot_Level : MonoBehaviour
{
    private UI2DSprite m_spSlotBase;
    private Transform m_HasCount;
    private UILabel m_lbHasCount;
    private Transform m_AddButton;
    private Transform m_Selected;

    private int m_iHasCount;

    public CBoardManager.eItemId BoosterId;
    
    public bool m_bSelected;

    public bool Selected
    {
        get
        {
            return m_bSelected;
        }
        set
        {
            m_bSelected = value;
            UpdateSlot();
        }
    }

    public int HasCount
    {
        get
        {
            return m_iHasCount;
        }
        set
        {
            m_iHasCount = value;

            // Negative counts are clamped to zero, so zero is the lowest count the slot can hold.
            if (0 > m_iHasCount)
            {
                m_iHasCount = 0;
            }

            UpdateSlot();
        }
    }

    public void LoadSlotInfo()
    {
        CBoosterItem boosterItem = CInventory.Instance.GetBoosterItem(BoosterId);

        if (boosterItem != null)
        {
            HasCount = boosterItem.piece;
        }
        else
        {
            HasCount = 0;
        }
    }

    private void UpdateSlot()
    {
        // An empty slot is drawn unselected with the add button, but m_bSelected and the inventory
        // flag are left as they were.
        if (m_iHasCount == 0)
        {
            m_HasCount.gameObject.SetActive(false);
            m_AddButton.gameObject.SetActive(true);
            m_Selected.gameObject.SetActive(false);
            m_spSlotBase.sprite2D = CGameManager.THIS.spBoosterSlotNormal;
        }
        else
        {
            m_AddButton.gameObject.SetActive(false);

            if (Selected)
            {
                m_spSlotBase.sprite2D = CGameManager.THIS.spBoosterSlotSelected;
                m_HasCount.gameObject.SetActive(false);
                m_Selected.gameObject.SetActive(true);
            }
            else
            {
                m_spSlotBase.sprite2D = CGameManager.THIS.spBoosterSlotNormal;
                m_HasCount.gameObject.SetActive(true);
                m_Selected.gameObject.SetActive(false);

                m_lbHasCount.text = m_iHasCount.ToString();
            }

            // The inventory bonus flag follows Selected only while the slot holds at least one
            // booster; other ids set no flag.
            switch (BoosterId)
            {
                case CBoardManager.eItemId.eBoosterTime:
                    CInventory.Instance.HasBonusTime = Selected;

                    break;
                case CBoardManager.eItemId.eBoosterMove:
                    CInventory.Instance.HasBonusMoves = Selected;

                    break;
                case CBoardManager.eItemId.eBoosterScore:
                    CInventory.Instance.HasBonusScore = Selected;

                    break;
                case CBoardManager.eItemId.eBoosterMana:
                    CInventory.Instance.HasBonusMana = Selected;

                    break;
                case CBoardManager.eItemId.eBoosterRandom:
                    CInventory.Instance.HasBonusRandomItem = Selected;

                    break;
            }
        }
    }

    void Awake()
    {
        m_spSlotBase = this.GetComponent<UI2DSprite>();
        m_HasCount = this.transform.FindChild("number");
        m_lbHasCount = m_HasCount.FindChild("Label").GetComponent<UILabel>();
        m_AddButton = this.transform.FindChild("AddButton");
        m_Selected = this.transform.FindChild("Selected");
    }

    /// <summary>
    /// The count is loaded in Start, after Awake has found the child widgets that UpdateSlot writes
    /// to.
    /// </summary>
    void Start()
    {
        LoadSlotInfo();
    }

    void OnClick()
    {
        // UpdateSlot redraws the empty state before the market panel is opened.
        if (m_iHasCount == 0)
        {
            UpdateSlot();
            CGameManager.THIS.ReqShowPanel(CGameManager.THIS.IBoosterMarketPanel.gameObject, true, false);
        }
        else
        {
            Selected = !Selected;
        }

        CGameManager.THIS.IRetryLevelPanel.ShowBoosterMessage(BoosterId);
    }
}
