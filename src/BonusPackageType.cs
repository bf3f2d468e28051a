/// <summary>
/// Booster packages sold for coins: three of one booster, or a mix of two.
/// </summary>
public enum BonusPackageType
{
    PackageHoopX3,
    PackageDolphinX3,
    PackageTornadoX3,
    Package1,
    Package2,
    Package3
}
