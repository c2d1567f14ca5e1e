// Stands in for the phone's in-app store: every purchase answers unpaid, except one a test has set paid with SetPaid.
// A paid purchase gives an order id that the game's server code checks (and uses up) before it credits anything.
using System;
using System.Collections.Generic;

public static class InAppStore
{
	static readonly HashSet<string> s_PaidNext = new HashSet<string>();
	static readonly Dictionary<string, string> s_Orders = new Dictionary<string, string>();	// paid order id -> product id
	static int s_LastOrder;

	// For a test only: the next purchase of this product is paid.
	public static void SetPaid(string productId)
	{
		s_PaidNext.Add(productId);
	}

	// Buys a product: onPaid gets the order id of a paid purchase, onFailed the reason it was not paid.
	public static void Purchase(string productId, Action<string> onPaid, Action<string> onFailed)
	{
		if (!s_PaidNext.Remove(productId))
		{
			onFailed("unpaid");
			return;
		}
		string orderId = "order-" + (++s_LastOrder);
		s_Orders[orderId] = productId;
		onPaid(orderId);
	}

	// True once for a paid order of that product.
	internal static bool ConsumeOrder(string orderId, string productId)
	{
		string paid;
		if (orderId == null || !s_Orders.TryGetValue(orderId, out paid) || paid != productId) return false;
		s_Orders.Remove(orderId);
		return true;
	}
}
