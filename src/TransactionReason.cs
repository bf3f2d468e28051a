/// <summary>
/// What a purchase with coins or money was made for; analytics label each transaction with it.
/// </summary>
public enum TransactionReason
{
    Simple,
    Action,
    Season,
    Hoop,
    Dolphin,
    Tornado,
    Lives,
    MakeWord,
    Moves,
    ScratchTicket,
    UnlimitedMap,
    UnlimitedRetry,
    UnlimitedStore,
    OfferItems
}
