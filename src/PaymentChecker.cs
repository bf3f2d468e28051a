/*
 * Picks the verification backend from the "payment_check" entry of the "Configuration" resource.
 * With "open_iab", Android gets Google Play checking, iPhone gets App Store checking and other
 * platforms get the default logging check. The chosen component is added to this GameObject, and
 * its finish event is relayed through OnPaymentCheckFinished. Init must run before CheckPayment,
 * because _check is null until then.
 */
using System;
using UnityEngine;
using OnePF;
using JsonObject;

public class PaymentChecker : MonoBehaviour 
{
	#region Datas

	private const string OPEN_IAB = "open_iab";

    public event Action<IPaymentCheckResult> OnPaymentCheckFinished;

	private AbstractPaymentCheck _check;

	#endregion

	#region Public Methods

	public void Init()
	{
		string jsonData = Resources.Load<TextAsset>("Configuration").text;
		JSON json = new JSON(jsonData);
		if (json.ToString("payment_check") == OPEN_IAB)
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				_check = gameObject.AddComponent<GooglePlayPaymentCheck>();
                
            }else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                _check = gameObject.AddComponent<AppleAppStorePaymentCheck>();

            } else
			{
				_check = gameObject.AddComponent<DefaultPaymentCheck>();
			}
		} else
		{
			_check = gameObject.AddComponent<DefaultPaymentCheck>();
		}
		_check.Init();
		_check.OnPaymentCheckFinished += _check_OnPaymentCheckFinished;
	}

    void _check_OnPaymentCheckFinished(IPaymentCheckResult obj)
    {
        if (OnPaymentCheckFinished != null)
        {
            OnPaymentCheckFinished(obj);
        }
    }

    public void CheckPayment(IPaymentCheckItem item)
    {
        _check.CheckPayment(item);
    }

	#endregion
}
