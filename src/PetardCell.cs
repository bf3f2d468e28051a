/// <summary>
/// A petard placed by a level: its colour and how many fish of that colour set it off.
/// </summary>
public class PetardCell
{
    public PetardColor kind;
    public int counter;
}
