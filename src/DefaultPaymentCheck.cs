/*
 * Logs the item's order id, package name, product id and price, then at once raises the finished
 * event with a DefaultPaymentCheckResult wrapping the same item, without contacting any server.
 */
using System;
using UnityEngine;

public class DefaultPaymentCheck : AbstractPaymentCheck
{
	public override void CheckPayment (IPaymentCheckItem data)
	{
		String describe = string.Format("orderId:{0}, packageName:{1}, productId: {2}, price: {3}", data.GetOrderId(), data.GetPackageName(), data.GetProductId(), data.GetPrice());
		Debug.Log("[DefaultPaymentCheck] :" + describe);
        FireOnPaymentCheckFinishedEvent(new DefaultPaymentCheckResult(data));
	}

	public override void Init ()
	{
	}
}
