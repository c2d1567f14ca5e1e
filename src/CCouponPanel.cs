using UnityEngine;

/// <summary>
/// Coupon entry dialog. The caller polls OnShow until a button clears it, then reads Result and
/// CouponNumber.
/// </summary>
public class CCouponPanel : MonoBehaviour
{
	UIInput m_CouponInput;

	bool m_bOnShow;
	bool m_bResult;

	public bool OnShow
	{
		set { m_bOnShow = value; }
		get { return m_bOnShow; }
	}

	public bool Result
	{
		get { return m_bResult; }
	}

	public string CouponNumber
	{
		get { return m_CouponInput.value; }
	}

	void Awake()
	{
		m_CouponInput = transform.FindChild("CouponInput").GetComponent<UIInput>();
	}

	public void OnOkButton()
	{
		m_bOnShow = false;
		m_bResult = true;
	}

	public void OnCancel()
	{
		m_bOnShow = false;
		m_bResult = false;
	}
}
