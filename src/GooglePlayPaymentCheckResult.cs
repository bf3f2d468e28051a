/*
 * The code is set in one of two ways. Callers can pass it directly, with an empty or given
 * response text, or the third constructor derives it by parsing the server's reply. All fields are
 * readonly, and GetResponceString returns the text exactly as it was passed in.
 */
using System;
using JsonObject;

/// <summary>
/// Answer of the Google Play receipt server. Its reply carries the purchase's "purchaseState" and
/// "consumptionState" (0 = purchased, 0 = not yet consumed) or a list of "errors".
/// </summary>
public class GooglePlayPaymentCheckResult : IPaymentCheckResult
{
    private const string ERRORS_KEY = "errors";
    private const string PURCHASE_STATE_KEY = "purchaseState";
    private const string CONSUMPTION_STATE_KEY = "consumptionState";

    private readonly PaymentCheckResultCode _code;
    private readonly IPaymentCheckItem _item;
    private readonly string _responce;

    public GooglePlayPaymentCheckResult(PaymentCheckResultCode code, IPaymentCheckItem item)
        : this(code, item, string.Empty)
    {
    }

    public GooglePlayPaymentCheckResult(PaymentCheckResultCode code, IPaymentCheckItem item, string responce)
    {
        _code = code;
        _item = item;
        _responce = responce;
    }

    public GooglePlayPaymentCheckResult(string responce, IPaymentCheckItem item)
    {
        _item = item;
        _responce = responce;
        // ReadCode is static and reads only the text, so it does not depend on the fields set
        // above.
        _code = ReadCode(responce);
    }

    private static PaymentCheckResultCode ReadCode(string responce)
    {
        JSON json;
        try
        {
            json = new JSON(responce);
        }
        catch (Exception)
        {
            // Text that is not JSON counts as a server error rather than escaping from the
            // constructor.
            return PaymentCheckResultCode.ErrorsFromServer;
        }
        // Checked first: a reply that lists errors fails even if it also carries purchase states;
        // an empty errors list lets the checks go on.
        if (json[ERRORS_KEY] != null && json.ToArray<string>(ERRORS_KEY).Length > 0)
        {
            return PaymentCheckResultCode.ErrorsFromServer;
        }
        // A missing purchaseState also fails; for example, purchaseState 1 gives
        // PurchaseStateError.
        if (json[PURCHASE_STATE_KEY] == null || json.ToInt(PURCHASE_STATE_KEY) != 0)
        {
            return PaymentCheckResultCode.PurchaseStateError;
        }
        // Reached only when purchaseState is 0; any non-zero consumptionState gives
        // ConsumptionStateError.
        if (json.ToInt(CONSUMPTION_STATE_KEY) != 0)
        {
            return PaymentCheckResultCode.ConsumptionStateError;
        }
        return PaymentCheckResultCode.Success;
    }

    public PaymentCheckResultCode GetCode()
    {
        return _code;
    }

    public IPaymentCheckItem GetItem()
    {
        return _item;
    }

    public string GetResponceString()
    {
        return _responce;
    }
}
