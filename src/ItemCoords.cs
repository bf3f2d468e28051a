/// <summary>
/// Cell of the 8x8 field: I is the column (left to right), J the row (top to bottom).
/// </summary>
public struct ItemCoords
{
    public int I;
    public int J;

    public ItemCoords(int i, int j)
    {
        I = i;
        J = j;
    }

    public bool OnField()
    {
        return I >= 0 && I < Constants.FIELD_SIZE && J >= 0 && J < Constants.FIELD_SIZE;
    }

    public override string ToString()
    {
        return "(" + I + ", " + J + ")";
    }
}
