using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Apple app store payment check.
/// press docs for more information:
/// https://developer.apple.com/library/content/documentation/NetworkingInternet/Conceptual/StoreKitGuide/VerifyingStoreReceipts.html
/// </summary>

public class AppleAppStorePaymentCheck : AbstractPaymentCheck {
    private const string SERVER = "http://purchase-api.example:3030/mobile/ipurchases/";
    private const string TEST_SERVER = "http://purchase-api-test.example:3030/mobile/ipurchases/";
    private const float TIMEOUT = 30f;
    private const bool _debug = false;

    private const string RECEIPT = "receipt";
    private const string PRICE = "price";


    public override void Init() {
    }
    
    public override void CheckPayment(IPaymentCheckItem item) {
        if (IsItemValid(item)) {
            WWWForm form = PrepareItemForm(item);
            StartCoroutine(CheckRequest(SERVER, item, form));
        } else {
            AppleAppStorePaymentCheckResult result = 
                       new AppleAppStorePaymentCheckResult(PaymentCheckResultCode.ItemNotValid, item);
            FireOnPaymentCheckFinishedEvent(result);

        }
    }

    IEnumerator CheckRequest(string request, IPaymentCheckItem item, WWWForm form) {
        WWW www = new WWW(request, form);

        float timer = 0f;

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

                break;
            }

            yield return new WaitForSeconds(0.5f);
            timer += 0.5f;
        }

        if (timer >= TIMEOUT) {
            AppleAppStorePaymentCheckResult result = new AppleAppStorePaymentCheckResult(PaymentCheckResultCode.Timeout, item);
            FireOnPaymentCheckFinishedEvent(result);
        }
    }

    private bool IsItemValid(IPaymentCheckItem data) {
        return !(string.IsNullOrEmpty(data.GetPackageName()) ||
                string.IsNullOrEmpty(data.GetProductId()) ||
                string.IsNullOrEmpty(data.GetToken()));
    }

    private WWWForm PrepareItemForm(IPaymentCheckItem item) {
        WWWForm form = new WWWForm();
        form.AddField(RECEIPT, item.GetToken());
        form.AddField(PRICE, item.GetPrice().ToString());

        return form;
    }
}
