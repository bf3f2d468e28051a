/*
 * Sends a purchase's receipt token and price as a POST form to a server URL read from the
 * Configuration resource. The outcome is reported through FireOnPaymentCheckFinishedEvent. Init
 * must run before CheckPayment because it fills _server. Invalid items fail at once with
 * ItemNotValid. Valid ones start a coroutine that polls the request every half second for up to 30
 * seconds and fires one result: a parsed response, HttpError or Timeout.
 */
using System.Collections;
using System.Collections.Generic;
using JsonObject;
using UnityEngine;

/// <summary>
/// Apple app store payment check.
/// press docs for more information:
/// https://developer.apple.com/library/content/documentation/NetworkingInternet/Conceptual/StoreKitGuide/VerifyingStoreReceipts.html
/// </summary>

public class AppleAppStorePaymentCheck : AbstractPaymentCheck {
    /// <summary>
    /// The receipt server's URL comes from the Configuration data.
    /// </summary>
    private const string SERVER_KEY = "app_store_check_url";
    /// <summary>
    /// Set only by Init. It is used as the POST target of every request.
    /// </summary>
    private string _server;
    private const float TIMEOUT = 30f;
    private const bool _debug = false;

    private const string RECEIPT = "receipt";
    private const string PRICE = "price";


    public override void Init() {
        // Reads the URL from the JSON text of the Configuration resource under SERVER_KEY.
        _server = new JSON(Resources.Load<TextAsset>("Configuration").text).ToString(SERVER_KEY);
    }
    
    public override void CheckPayment(IPaymentCheckItem item) {
        if (IsItemValid(item)) {
            WWWForm form = PrepareItemForm(item);
            StartCoroutine(CheckRequest(_server, item, form));
        } else {
            AppleAppStorePaymentCheckResult result = 
                       new AppleAppStorePaymentCheckResult(PaymentCheckResultCode.ItemNotValid, item);
            FireOnPaymentCheckFinishedEvent(result);

        }
    }

    /// <summary>
    /// The form carries the receipt and price fields built by PrepareItemForm. The result is built
    /// from the raw response text.
    /// </summary>
    IEnumerator CheckRequest(string request, IPaymentCheckItem item, WWWForm form) {
        WWW www = new WWW(request, form);

        float timer = 0f;

        // Polls 60 times at 0.5 s. Each break leaves timer below TIMEOUT, so the timeout result
        // below is never fired after a finished request.
        while (timer < TIMEOUT) {
            if (www.isDone) {
                if (string.IsNullOrEmpty(www.error)) {
                    AppleAppStorePaymentCheckResult result = new AppleAppStorePaymentCheckResult(www.text, item);

                    FireOnPaymentCheckFinishedEvent(result);

                } else {
                    AppleAppStorePaymentCheckResult result =
                        new AppleAppStorePaymentCheckResult(PaymentCheckResultCode.HttpError, item, www.error);
                    FireOnPaymentCheckFinishedEvent(result);

                    break;
                }

                // Leaves the loop after a successful response so that no timeout result follows.
                break;
            }

            yield return new WaitForSeconds(0.5f);
            timer += 0.5f;
        }

        // Reached with timer at 30 only if the request never reported done while polling.
        if (timer >= TIMEOUT) {
            AppleAppStorePaymentCheckResult result = new AppleAppStorePaymentCheckResult(PaymentCheckResultCode.Timeout, item);
            FireOnPaymentCheckFinishedEvent(result);
        }
    }

    /// <summary>
    /// An item is valid only if its package name, product id and token are all non-empty. The price
    /// is not checked.
    /// </summary>
    private bool IsItemValid(IPaymentCheckItem data) {
        return !(string.IsNullOrEmpty(data.GetPackageName()) ||
                string.IsNullOrEmpty(data.GetProductId()) ||
                string.IsNullOrEmpty(data.GetToken()));
    }

    private WWWForm PrepareItemForm(IPaymentCheckItem item) {
        WWWForm form = new WWWForm();
        // The token is sent as the receipt field. The price is sent as its ToString() text.
        form.AddField(RECEIPT, item.GetToken());
        form.AddField(PRICE, item.GetPrice().ToString());

        return form;
    }
}
