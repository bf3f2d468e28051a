/*
 * Wraps the outcome of an App Store receipt check as an IPaymentCheckResult, holding a result
 * code, the checked item and the server's raw answer. The caller either sets the code itself or
 * has it read from the answer's JSON.
 */
using System;
using JsonObject;

/// <summary>
/// Answer of the App Store receipt server: its "status" is 0 for a valid receipt, anything else
/// refuses it.
/// </summary>
public class AppleAppStorePaymentCheckResult : IPaymentCheckResult
{
    private const string STATUS_KEY = "status";

    private readonly PaymentCheckResultCode _code;
    private readonly IPaymentCheckItem _item;
    private readonly string _responce;

    /// <summary>
    /// The raw answer is kept as an empty string.
    /// </summary>
    public AppleAppStorePaymentCheckResult(PaymentCheckResultCode code, IPaymentCheckItem item)
        : this(code, item, string.Empty)
    {
    }

    public AppleAppStorePaymentCheckResult(PaymentCheckResultCode code, IPaymentCheckItem item, string responce)
    {
        _code = code;
        _item = item;
        _responce = responce;
    }

    public AppleAppStorePaymentCheckResult(string responce, IPaymentCheckItem item)
    {
        _item = item;
        _responce = responce;
        try
        {
            JSON json = new JSON(responce);
            // A missing "status" or any nonzero value gives ItemNotValid, so {"status":0} is
            // Success.
            _code = json[STATUS_KEY] != null && json.ToInt(STATUS_KEY) == 0 ? PaymentCheckResultCode.Success : PaymentCheckResultCode.ItemNotValid;
        }
        catch (Exception)
        {
            // Text that fails to parse lands here; item and answer are set before the try, so they
            // are still kept.
            _code = PaymentCheckResultCode.ErrorsFromServer;
        }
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
