/// <summary>
/// Each member takes its number from the matching ShopTypes member, so a cast between the two enums
/// keeps the same package. Undefined (0) matches no ShopTypes member, so default(PurchaseType) names no package.
/// </summary>
public enum PurchaseType
{
	/// <summary>
	/// Left at 0 because ShopTypes begins at Coins1 = 1, so no package member can collide with it.
	/// </summary>
	Undefined = 0,
	#region ShopTypes
	/// <summary>
	/// The 68 members from here to CoinsPackage14 follow ShopTypes in the same order, one for each
	/// ShopTypes member, so CoinsPackage1 is 1 and CoinsPackage14 is 68; the region markers change
	/// no value.
	/// </summary>
	CoinsPackage1 = ShopTypes.Coins1,
	CoinsPackage2 = ShopTypes.Coins2,
	CoinsPackage3 = ShopTypes.Coins3,
	CoinsPackage4 = ShopTypes.Coins4,
	Unlimited = ShopTypes.Unlimited,
	ActionFirst = ShopTypes.ActionFirst,
	ActionSecond = ShopTypes.ActionSecond,
	ActionVip = ShopTypes.ActionVip,
	ActionPurse = ShopTypes.ActionPurse,
    Action39 = ShopTypes.Action39,
	/// <summary>
	/// Numbers come from ShopTypes, not from the name: CoinsPackage5 is 11, because Coins5 follows
	/// Action39, which is 10.
	/// </summary>
	CoinsPackage5 = ShopTypes.Coins5,
	CoinsPackage6 = ShopTypes.Coins6,
	CoinsPackage7 = ShopTypes.Coins7,
	CoinsPackage8 = ShopTypes.Coins8,
	Action3 = ShopTypes.Action3,
	Action4 = ShopTypes.Action4,
	ActionVip2 = ShopTypes.ActionVip2,
	CristmasSale = ShopTypes.CristmasSale,
	CristmasSaleBonus = ShopTypes.CristmasSaleBonus,
    PatricOffer = ShopTypes.PatricOffer,
    /// <summary>
    /// The spellings differ here: PatricOfferShared takes ShopTypes.ParticOfferShared, which is 21,
    /// the member right after PatricOffer (20).
    /// </summary>
    PatricOfferShared = ShopTypes.ParticOfferShared,
    April2016 = ShopTypes.April2016,
    April2016Shared = ShopTypes.April2016Shared,
	SpringSale2016 = ShopTypes.SpringSale2016,
	SunnyDays2016 = ShopTypes.SunnyDays2016,
	SunnyDays2016Shared = ShopTypes.SunnyDays2016Shared,
	Summer2016 = ShopTypes.Summer2016,
	Summer2016Shared = ShopTypes.Summer2016Shared,
	/// <summary>
	/// CoinsPackage9 is 29, between Summer2016Shared (28) and SpecialLily1 (30), so the coin
	/// packages do not form one run of numbers.
	/// </summary>
	CoinsPackage9 = ShopTypes.Coins9,
    SpecialLily1 = ShopTypes.SpecialLily1,
    SpecialLily2 = ShopTypes.SpecialLily2,
    Whale2016OfferPackage1 = ShopTypes.Whale2016OfferPackage1,
    Whale2016OfferPackage2 = ShopTypes.Whale2016OfferPackage2,
    Olympic2016OfferPackage1 = ShopTypes.Olympic2016OfferPackage1,
    Olympic2016OfferPackage2 = ShopTypes.Olympic2016OfferPackage2,
	/// <summary>
	/// Several names drop or change a word from their ShopTypes source, such as Autumn2016 for
	/// Autumn2016Offer (36), so a lookup by name across the two enums finds nothing, while a cast
	/// by number still matches.
	/// </summary>
	Autumn2016 = ShopTypes.Autumn2016Offer,
	Autumn2016Shared = ShopTypes.Autumn2016OfferShared,
	PaperBoat2016 = ShopTypes.PaperBoat2016Offer,
	Halloween2016Package1 = ShopTypes.Halloween2016OfferPackage1,
	Halloween2016Package2 = ShopTypes.Halloween2016OfferPackage2,
	SmileFestival2016Package1 = ShopTypes.SmileFestival2016OfferPackage1,
	SmileFestival2016Package2 = ShopTypes.SmileFestival2016OfferPackage2,
    NewYear2016SmallPackage = ShopTypes.NewYear2016SmallPackage,
    NewYear2016StandartPackage = ShopTypes.NewYear2016StandartPackage,
    NewYear2016BigPackage = ShopTypes.NewYear2016BigPackage,
    ValentinesDay2017SmallPackage = ShopTypes.ValentinesDay2017SmallPackage,
    ValentinesDay2017StandartPackage = ShopTypes.ValentinesDay2017StandartPackage,
    ValentinesDay2017BigPackage = ShopTypes.ValentinesDay2017BigPackage,
    SpringFall2017SmallPackage = ShopTypes.SpringFall2017SmallPackage,
    SpringFall2017StandartPackage = ShopTypes.SpringFall2017StandartPackage,
    SpringFall2017BigPackage = ShopTypes.SpringFall2017BigPackage,
    Easter2017SmallPackage = ShopTypes.Easter2017SmallPackage,
    Easter2017BigPackage = ShopTypes.Easter2017BigPackage,
    /// <summary>
    /// Small is 54, Big 55 and Middle 56, in the order ShopTypes declares them, not by size.
    /// </summary>
    PermanentOfferSmallPackage = ShopTypes.PermanentOfferSmallPackage,
    PermanentOfferBigPackage = ShopTypes.PermanentOfferBigPackage,
    PermanentOfferMiddlePackage = ShopTypes.PermanentOfferMiddlePackage,
    LimitedOfferPackage = ShopTypes.LimitedOfferPackage,
    SpringFestival2017SmallPackage = ShopTypes.SpringFestival2017SmallPackage,
    SpringFestival2017BigPackage = ShopTypes.SpringFestival2017BigPackage,
    SpringFestival2017MiddlePackage = ShopTypes.SpringFestival2017MiddlePackage,
    SeaFestival2017SmallPackage = ShopTypes.SeaFestival2017SmallPackage,
    SeaFestival2017BigPackage = ShopTypes.SeaFestival2017BigPackage,
    SeaFestival2017MiddlePackage = ShopTypes.SeaFestival2017MiddlePackage,
    CoinsPackage10 = ShopTypes.Coins10,
    CoinsPackage11 = ShopTypes.Coins11,
    CoinsPackage12 = ShopTypes.Coins12,
    CoinsPackage13 = ShopTypes.Coins13,
    /// <summary>
    /// Last value, 68; because each member reads its number from ShopTypes, renumbering ShopTypes
    /// changes these values too, and a member added to ShopTypes later has no counterpart until one
    /// is added here.
    /// </summary>
    CoinsPackage14 = ShopTypes.Coins14
	#endregion
}
