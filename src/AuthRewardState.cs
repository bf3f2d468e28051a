/// <summary>
/// State of the first sign-in reward. Stored as an int in SocialData: keep the order.
/// </summary>
public enum AuthRewardState
{
    NeverLoginedBefore,
    WaitForResponce,
    WaitForReward,
    WaitForDecline,
    AlreadyTaken
}
