/*
 * Builds a GET URL by formatting the configured server pattern with the item's fields and polls
 * the request every half second for up to 30 seconds. It reports exactly one result per check
 * through FireOnPaymentCheckFinishedEvent: ItemNotValid, a parsed response, HttpError or Timeout.
 * Init must run first, because the pattern is read into _server there. Setting the static TestFail
 * forces every check onto the ItemNotValid path without sending a request.
 */
using System.Collections;
using JsonObject;
using UnityEngine;

/// <summary>
/// Google play payment check.
/// Реализует GET запрос к серверу для проверки правильности покупки по токену.
/// </summary>

public class GooglePlayPaymentCheck : AbstractPaymentCheck {
    /// <summary>
    /// The request URL comes from the Configuration data, with {0} package name, {1} product id, {2}
    /// token, {3} price and {4} order id.
    /// </summary>
    private const string SERVER_KEY = "google_play_check_url";
    private string _server;
    private const float TIMEOUT = 30f;
    /// <summary>
    /// Static, so it affects every instance. While it is true, CheckPayment reports ItemNotValid
    /// even for valid items.
    /// </summary>
    public static bool TestFail = false;
    private bool _debug = false;

    public override void Init() {
        _server = new JSON(Resources.Load<TextAsset>("Configuration").text).ToString(SERVER_KEY);
    }

    public override void CheckPayment(IPaymentCheckItem item) {
        if (IsItemValid(item) && !TestFail) {
            // The price is a float, so string.Format renders it with the current culture's number
            // format before it goes into the URL.
            string request = string.Format(_server, item.GetPackageName(), item.GetProductId(), item.GetToken(), item.GetPrice(), item.GetOrderId());
            StartCoroutine(CheckRequest(request, item));
        } else {
            if (_debug) Debug.Log("[GooglePlayPaymentCheck]: item not valid");
            GooglePlayPaymentCheckResult result = new GooglePlayPaymentCheckResult(PaymentCheckResultCode.ItemNotValid, item);
            FireOnPaymentCheckFinishedEvent(result);
        }
    }

    /// <summary>
    /// Runs as a coroutine on this component, so it stops if the component's object is disabled or
    /// destroyed.
    /// </summary>
    IEnumerator CheckRequest(string request, IPaymentCheckItem item) {
        WWW www = new WWW(request);

        if (_debug) Debug.Log("[GooglePlayPaymentCheck]: start request " + request);

        float timer = 0f;

        // 60 polls of 0.5 s give the 30 s limit. The request itself keeps running while the
        // coroutine waits.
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

                // One break covers both the success and the error branches, so timer stays below
                // TIMEOUT and no timeout is reported.
                break;
            }

            yield return new WaitForSeconds(0.5f);
            timer += 0.5f;
        }

        // True only when the loop ran out without the request finishing.
        if (timer >= TIMEOUT) {
            if (_debug) Debug.Log("[GooglePlayPaymentCheck]: timeout");
            GooglePlayPaymentCheckResult result = new GooglePlayPaymentCheckResult(PaymentCheckResultCode.Timeout, item);
            FireOnPaymentCheckFinishedEvent(result);
        }
    }

    /// <summary>
    /// The price and order id are not part of validity. Only the three string fields are required.
    /// </summary>
    private bool IsItemValid(IPaymentCheckItem data) {
        return !(string.IsNullOrEmpty(data.GetPackageName()) || 
                string.IsNullOrEmpty(data.GetProductId()) || 
                string.IsNullOrEmpty(data.GetToken()));
    }
}
