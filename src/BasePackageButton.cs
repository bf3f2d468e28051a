/*
 * Shows a purchase package's current price, and an optional crossed-out old price, from the
 * payment controller. Clicks on its tk2d button are raised again as an event that carries the
 * package type.
 */
using UnityEngine;
using System;

/// <summary>
/// Base package button.
/// </summary>
public class BasePackageButton : MonoBehaviour
{
	public PurchaseType Type;
	/// <summary>
	/// The first price text.
	/// </summary>
	[SerializeField]
	protected TextMeshController crossedPrice;
	/// <summary>
	/// The middle price text.
	/// </summary>
	[SerializeField]
	protected TextMeshController realPrice;
	
	//the main button
	[SerializeField]
	protected tk2dUIItem buttonPurchase;
	public event Action<PurchaseType> OnPackageButtonPressed;
	
	public virtual void Init()
	{
		PaymentController paymentController = AppController.GetInstance().PaymentController;

		realPrice.Text = paymentController.GetPriceForPackage(Type);
		realPrice.Commit();

		if (crossedPrice != null)
		{
			// The old price is a number formatted with two decimals, so 4.5 becomes "4.50"; the
			// crossed text is optional.
			crossedPrice.Text = paymentController.GetOldPrice(Type).ToString("F2");
			crossedPrice.Commit();
		}
	}
	
	protected virtual void OnEnable()
	{
		// Subscribing in OnEnable and unsubscribing in OnDisable means the handler is attached
		// only while the object is active.
		buttonPurchase.OnClickUIItem += buttonPurchase_OnClickUIItem;
	}
	
	protected virtual void OnDisable()
	{
		buttonPurchase.OnClickUIItem -= buttonPurchase_OnClickUIItem;
	}
	
	private void buttonPurchase_OnClickUIItem (tk2dUIItem obj)
	{
		if (OnPackageButtonPressed != null)
		{
			OnPackageButtonPressed(Type);
		}
	}
}
