/// <summary>
/// Super kind of a fish, made by the shape of its combination.
/// </summary>
public enum FigureType
{
    Simple,
    LongHorizontal,
    LongVertical,
    Cross,
    SuperLong,
    SixStarHorizontal,
    SixStarVertical,
    EigthStar
}
