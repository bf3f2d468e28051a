/*
 * Numbers the shop packages and offers from 1 upward, each member one more than the one before it.
 * PurchaseType takes every one of these numbers for its own members, so the two enums cast to each
 * other value for value.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public enum ShopTypes
{
    /// <summary>
    /// Starts at 1, which leaves 0 to PurchaseType.Undefined.
    /// </summary>
    Coins1 = 1,
    Coins2,
    Coins3,
    Coins4,
    Unlimited,
    ActionFirst,
    ActionSecond,
    ActionVip,
    ActionPurse,
    Action39,
    Coins5,
    Coins6,
    Coins7,
    Coins8,
    Action3,
    Action4,
    ActionVip2,
    CristmasSale,
    CristmasSaleBonus,
    PatricOffer,
    ParticOfferShared,
    April2016,
    April2016Shared,
    SpringSale2016,
    SunnyDays2016,
    SunnyDays2016Shared,
    Summer2016,
    Summer2016Shared,
    Coins9,
    SpecialLily1,
    SpecialLily2,
    Whale2016OfferPackage1,
    Whale2016OfferPackage2,
    Olympic2016OfferPackage1,
    Olympic2016OfferPackage2,
    Autumn2016Offer,
    Autumn2016OfferShared,
    PaperBoat2016Offer,
    Halloween2016OfferPackage1,
    Halloween2016OfferPackage2,
    SmileFestival2016OfferPackage1,
    SmileFestival2016OfferPackage2,

    /// <summary>
    /// The numbering runs on across the blank line, so NewYear2016SmallPackage is 43.
    /// </summary>
    NewYear2016SmallPackage,
    NewYear2016StandartPackage,
    NewYear2016BigPackage,
    ValentinesDay2017SmallPackage,
    ValentinesDay2017StandartPackage,
    ValentinesDay2017BigPackage,
    SpringFall2017SmallPackage,
    SpringFall2017StandartPackage,
    SpringFall2017BigPackage,
    Easter2017SmallPackage,
    Easter2017BigPackage,
    PermanentOfferSmallPackage,
    PermanentOfferBigPackage,
    PermanentOfferMiddlePackage,
    LimitedOfferPackage,
    SpringFestival2017SmallPackage,
    SpringFestival2017BigPackage,
    SpringFestival2017MiddlePackage,
    SeaFestival2017SmallPackage,
    SeaFestival2017BigPackage,
    SeaFestival2017MiddlePackage,
    Coins10,
    Coins11,
    Coins12,
    Coins13,
    /// <summary>
    /// Highest value, 68; a member inserted anywhere above shifts every later number by one, in
    /// both enums.
    /// </summary>
    Coins14
}
