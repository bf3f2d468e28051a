/// <summary>
/// Kind of a field item. The fish colours are the values 1 to 7 (FieldController.IsFish), in the
/// order of FieldGenerator.GetItemTypeFromIndex; Fish1..Fish7 name the same range.
/// </summary>
public enum ItemType
{
    None = 0,
    FishRed = 1,
    FishGreen = 2,
    FishBlue = 3,
    FishYellow = 4,
    FishPurple = 5,
    FishOrange = 6,
    FishWhite = 7,
    Fish1 = 1,
    Fish7 = 7,
    RunFish,
    RandomFish,
    Hole,
    Boot,
    Bottle,
    Wheel,
    Anchor,
    Turtle,
    Coral,
    Actinia,
    EelNest,
    Sheaf,
    LifebuoyRed,
    LifebuoyBlue,
    Jar,
    Jar2,
    Crab,
    Octopus,
    BombToss,
    Seahorse,
    Eel,
    Petard
}
