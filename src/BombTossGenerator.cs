using LevelLoading;
using UnityEngine;

/// <summary>
/// A level's rule for the octopus at (I, J) throwing bombs: it throws every Period moves while
/// fewer than MaxBombs bombs are on the field. The bomb's colour is drawn by the factors of
/// Factor, and its moves are that colour's count.
/// </summary>
public class BombTossGenerator
{
    public int I;
    public int J;
    public int MaxBombs;
    public int Period;
    public BombFactor Factor = new BombFactor();

    public bool CanGenerate(int bombsOnField, int usedMoves)
    {
        return bombsOnField < MaxBombs && Period > 0 && usedMoves > 0 && usedMoves % Period == 0;
    }

    public ItemCoords GetPos()
    {
        return new ItemCoords(I, J);
    }

    public ItemType GetRandomizedType()
    {
        float total = 0f;
        foreach (BombFactorItem item in Factor.factorItem)
        {
            total += item.factor;
        }
        float rand = Random.Range(0f, total);
        for (int i = 0; i < Factor.factorItem.Length; i++)
        {
            rand -= Factor.factorItem[i].factor;
            if (rand < 0f && Factor.factorItem[i].factor > 0f)
            {
                return GetTypeFromColorIndex(i);
            }
        }
        return ItemType.FishBlue;
    }

    public int getMoves(ItemType type)
    {
        for (int i = 0; i < Constants.COLOR_NAMES.Length; i++)
        {
            if (GetTypeFromColorIndex(i) == type)
            {
                return Factor.factorItem[i].count;
            }
        }
        return 0;
    }

    /// <summary>
    /// Constants.COLOR_NAMES index to the fish type of that colour.
    /// </summary>
    private static ItemType GetTypeFromColorIndex(int index)
    {
        switch (Constants.COLOR_NAMES[index])
        {
            case "red":
                return ItemType.FishRed;
            case "green":
                return ItemType.FishGreen;
            case "blue":
                return ItemType.FishBlue;
            case "yellow":
                return ItemType.FishYellow;
            case "purple":
                return ItemType.FishPurple;
            case "orange":
                return ItemType.FishOrange;
            default:
                return ItemType.FishWhite;
        }
    }
}
