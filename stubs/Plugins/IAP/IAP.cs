// Stand-in for the native in-app-purchase bridge IAP: a store with no listing that never takes a payment.
using System;
using UnityEngine;

public class IAP
{
	protected static IAP instance;

	public static IAP getInstance()
	{
		if (instance == null) instance = new IAP();
		return instance;
	}

	public virtual void getItemList(string request, Action<string> callback)
	{
		Debug.Log("IAP.getItemList " + request + ": no listing");
		callback(null);
	}

	public virtual void pay(string sku, Action<string> callback)
	{
		Debug.Log("IAP.pay " + sku + ": unpaid");
		callback("");
	}
}
