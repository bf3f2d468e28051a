/// <summary>
/// The languages the game has texts for.
/// </summary>
public enum LangType
{
    RU,
    EN,
    CN,
    DE,
    ES,
    PT,
    FR,
    JP,
    IT,
    TR,
    KR,
    AR
}
