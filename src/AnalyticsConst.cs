/// <summary>
/// The purchase-server check event (6.10): its names and the labels of its results.
/// </summary>
public static class AnalyticsConst
{
    public const string EVENT_ID_SESSION_TRANSACTION_SERVER = "6.10";
    public const string EVENT_NAME_SESSION_TRANSACTION_SERVER = "transaction server";
    public const string EVENT_CATEGORY_SESSION_TRANSACTION = "transaction";
    public const string EVENT_LABEL_SESSION_TRANSACTION_SERVER_VALID = "valid";
    public const string EVENT_LABEL_SESSION_TRANSACTION_SERVER_RISK = "risk";
    public const string EVENT_LABEL_SESSION_TRANSACTION_SERVER_UNDEFINED = "undefined";
}
