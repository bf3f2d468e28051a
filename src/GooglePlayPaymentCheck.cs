using System.Collections;
using UnityEngine;

/// <summary>
/// Google play payment check.
/// Реализует GET запрос к серверу для проверки правильности покупки по токену.
/// </summary>

public class GooglePlayPaymentCheck : AbstractPaymentCheck {
    private const string SERVER = "https://purchase-check.example/mobile/purchases/?packageName={0}&productId={1}&token={2}&price={3}&orderId={4}";
    private const float TIMEOUT = 30f;
    public static bool TestFail = false;
    private bool _debug = false;

    public override void Init() {
    }

    public override void CheckPayment(IPaymentCheckItem item) {
        if (IsItemValid(item) && !TestFail) {
            string request = string.Format(SERVER, item.GetPackageName(), item.GetProductId(), item.GetToken(), item.GetPrice(), item.GetOrderId());
            StartCoroutine(CheckRequest(request, item));
        } else {
            if (_debug) Debug.Log("[GooglePlayPaymentCheck]: item not valid");
            GooglePlayPaymentCheckResult result = new GooglePlayPaymentCheckResult(PaymentCheckResultCode.ItemNotValid, item);
            FireOnPaymentCheckFinishedEvent(result);
        }
    }

    IEnumerator CheckRequest(string request, IPaymentCheckItem item) {
        WWW www = new WWW(request);

        if (_debug) Debug.Log("[GooglePlayPaymentCheck]: start request " + request);

        float timer = 0f;

        while (timer < TIMEOUT) {
            if (www.isDone) {
                if (_debug) Debug.Log("[GooglePlayPaymentCheck]: request finished");

                if (string.IsNullOrEmpty(www.error)) {
                    if (_debug) Debug.Log("[GooglePlayPaymentCheck]: www result: " + www.text);

                    GooglePlayPaymentCheckResult result = new GooglePlayPaymentCheckResult(www.text, item);

                    FireOnPaymentCheckFinishedEvent(result);
                } else {
                    if (_debug) Debug.Log("[GooglePlayPaymentCheck]: http error: " + www.error);

                    GooglePlayPaymentCheckResult result = 
                        new GooglePlayPaymentCheckResult(PaymentCheckResultCode.HttpError, item, www.error);
                    FireOnPaymentCheckFinishedEvent(result);
                }

                break;
            }

            yield return new WaitForSeconds(0.5f);
            timer += 0.5f;
        }

        if (timer >= TIMEOUT) {
            if (_debug) Debug.Log("[GooglePlayPaymentCheck]: timeout");
            GooglePlayPaymentCheckResult result = new GooglePlayPaymentCheckResult(PaymentCheckResultCode.Timeout, item);
            FireOnPaymentCheckFinishedEvent(result);
        }
    }

    private bool IsItemValid(IPaymentCheckItem data) {
        return !(string.IsNullOrEmpty(data.GetPackageName()) || 
                string.IsNullOrEmpty(data.GetProductId()) || 
                string.IsNullOrEmpty(data.GetToken()));
    }
}
