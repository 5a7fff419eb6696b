/*
 * Holds two public object-typed callbacks, one for receipts and one for purchase completion.
 */
using System;


public class PurchaseEventManager
{
	public Action<object> OnGetReceipt;
	public Action<object> OnPurchaseComplete;
}
