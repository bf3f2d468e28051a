/*
 * Builds a new BonusPackageData for a package type, setting its coin price and how many of each
 * bonus it grants.
 */
using UnityEngine;

public class BonusPackageDataHolder
{
    public static BonusPackageData GetDataForPackage(BonusPackageType type)
    {
        BonusPackageData data = new BonusPackageData();
        data.Type = type;
        // A type without a case returns data with only Type set, so its price and rewards keep
        // their defaults.
        switch(type)
        {
            // Package1 gives five dolphins and five hoops for 2100 coins; the single-bonus
            // packages give three of one bonus each.
            case BonusPackageType.Package1:
            data.CoinsPrice = 2100;
            data.Rewards.Add(BonusTypes.Dolphin, 5);
            data.Rewards.Add(BonusTypes.Hoop, 5);
            break;

            case BonusPackageType.Package2:
            data.CoinsPrice = 2400;
            data.Rewards.Add(BonusTypes.Hoop, 6);
            data.Rewards.Add(BonusTypes.Tornado, 6);
            break;

            case BonusPackageType.Package3:
            data.CoinsPrice = 2500;
            data.Rewards.Add(BonusTypes.Tornado, 7);
            data.Rewards.Add(BonusTypes.Dolphin, 7);
            break;

            case BonusPackageType.PackageHoopX3:
            data.CoinsPrice = 900;
            data.Rewards.Add(BonusTypes.Hoop, 3);
            break;

            case BonusPackageType.PackageDolphinX3:
            data.CoinsPrice = 1200;
            data.Rewards.Add(BonusTypes.Dolphin, 3);
            break;

            case BonusPackageType.PackageTornadoX3:
            data.CoinsPrice = 600;
            data.Rewards.Add(BonusTypes.Tornado, 3);
            break;
        }
        return data;
    }
}
