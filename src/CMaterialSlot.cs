/*
 * Shows one material requirement as a tool icon with an owned/needed count, and restyles itself
 * whenever Count is set. OnEnable looks up its children and resets to a pickaxe needing 2 with 0
 * owned. TargetCount must be set before Count, because Count's styling compares against it.
 */
using UnityEngine;

public class CMaterialSlot : MonoBehaviour {

	UILabel m_lbCount;
	UILabel m_lbCountTarget;
	UI2DSprite m_spMaterialTool;
	UI2DSprite m_spEmptySlot;
	UI2DSprite m_spCheck;
	UI2DSprite m_spMark;
	UI2DSprite m_spOpenBoxButton;

	int m_iTargetCount; 
	int m_iCount;

	string m_strMaterialToolName;

	public string MaterialToolName 
	{
		get
		{
			return m_strMaterialToolName;
		}
		set
		{
			m_strMaterialToolName = value;
			
			m_spMaterialTool.sprite2D = CAssetBundleManager.GetSprite(m_strMaterialToolName);
		}
	}

	public int TargetCount
	{
		get
		{
			return m_iTargetCount;
		}
		set
		{
			m_iTargetCount = value;
			m_lbCountTarget.text = "/ " + m_iTargetCount.ToString();
		}
	}

	public int Count
	{
		get
		{
			return m_iCount;
		}
		set
		{
			m_iCount = value;
			m_lbCount.text = m_iCount.ToString();
			
			// Below the target, the count turns red and the open-box button shows. With some owned
			// (target 2, count 1), the mark shows; with none, the empty slot shows and the icon
			// drops to half alpha (128).
			if(m_iCount < m_iTargetCount)
			{
				m_lbCount.color = new Color32(255, 0, 0, 255);

				m_spOpenBoxButton.gameObject.SetActive(true);
				m_spCheck.gameObject.SetActive(false);

				if(m_iCount > 0)
				{
					m_spMark.gameObject.SetActive(true);
					m_spEmptySlot.gameObject.SetActive(false);
					m_spMaterialTool.color = new Color32(255, 255, 255, 255);
				}
				else
				{
					m_spMark.gameObject.SetActive(false);
					m_spEmptySlot.gameObject.SetActive(true);
					m_spMaterialTool.color = new Color32(255, 255, 255, 128);
				}
			}
			else
			{
				// At or above the target, the count is cream-colored, the check shows and the icon
				// is fully opaque.
				m_lbCount.color = new Color32(247, 235, 208, 255);

				m_spOpenBoxButton.gameObject.SetActive(false);
				m_spCheck.gameObject.SetActive(true);

				m_spMark.gameObject.SetActive(false);
				m_spEmptySlot.gameObject.SetActive(false);
				m_spMaterialTool.color = new Color32(255, 255, 255, 255);
			}
		}
	}

	void OnEnable()
	{
		// Children are looked up again on every enable, before the setters below use them.
		m_lbCount = transform.FindChild("CountLabel").GetComponent<UILabel>();
		m_lbCountTarget = transform.FindChild("CountTargetLabel").GetComponent<UILabel>();
		m_spMaterialTool = transform.FindChild("Tool").GetComponent<UI2DSprite>();
		m_spEmptySlot = transform.FindChild("Empty").GetComponent<UI2DSprite>();
		m_spCheck = transform.FindChild("Check").GetComponent<UI2DSprite>();
		m_spMark = transform.FindChild("Mark").GetComponent<UI2DSprite>();
		m_spOpenBoxButton = transform.FindChild("OpenBoxButton").GetComponent<UI2DSprite>();

		MaterialToolName = "pickaxe";
		TargetCount = 2;
		Count = 0;
	}
}
