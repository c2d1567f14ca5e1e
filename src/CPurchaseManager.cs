using UnityEngine;
using System.Collections;

using JsonOrg;

/// <summary>
/// Buying diamonds in the phone's store, and the balance checks made before buying with gold or
/// diamonds (prices from CConfigEx.ConfigInfo).
/// </summary>
public class CPurchaseManager
{
	static CPurchaseManager m_Instance = null;
	public static CPurchaseManager Instance
	{
		get
		{
			if(null == m_Instance)
			{
				m_Instance = new CPurchaseManager();
			}
			return m_Instance;
		}
	}

	public bool PurchaseProductResult = false;
	// The paid order, as "Consume" takes it: productId and orderId.
	public JsonObject m_joPurchaseSucceededArg;

	public void InitManager()
	{
		PurchaseProductResult = false;
		m_joPurchaseSucceededArg = null;
	}

	/// <summary>
	/// Buys the store product of iCount diamonds ("dia.&lt;count&gt;").
	/// </summary>
	public IEnumerator CoPurchaseDiamond(int iCount)
	{
		string strProductId = "dia." + iCount;
		bool bDone = false;
		PurchaseProductResult = false;

		InAppStore.Purchase(strProductId, (string strOrderId) =>
		{
			m_joPurchaseSucceededArg = new JsonObject();
			m_joPurchaseSucceededArg.Put("productId", strProductId);
			m_joPurchaseSucceededArg.Put("orderId", strOrderId);
			PurchaseProductResult = true;
			bDone = true;
		}, (string strReason) =>
		{
			Debug.Log("CPurchaseManager : " + strProductId + " : " + strReason);
			bDone = true;
		});

		while(!bDone)
		{
			yield return null;
		}
	}

	// Commodity "Gold" buys with gold, anything else with diamonds.
	public static bool HasEnoughBoosterItemPurchase(string strPurchaseName, string strCommodity)
	{
		int iPrice;
		if("Gold" == strCommodity)
		{
			return CConfigEx.ConfigInfo.Item_Price_Gold.TryGetValue(strPurchaseName, out iPrice) && iPrice <= CUserInfo.Instance.Gold;
		}
		return CConfigEx.ConfigInfo.Item_Price_Diamond.TryGetValue(strPurchaseName, out iPrice) && iPrice <= CUserInfo.Instance.Diamond;
	}

	public static bool HasEnoughInstantPurchase(string strPurchaseName, string strCommodity)
	{
		return HasEnoughBoosterItemPurchase(strPurchaseName, strCommodity);
	}

	// Gold is sold in packs of 1000, each for Gold_Price diamonds.
	public static bool HasEnoughDiamond_BuyGold(int iGold)
	{
		return iGold / 1000 * CConfigEx.ConfigInfo.Gold_Price <= CUserInfo.Instance.Diamond;
	}
}
