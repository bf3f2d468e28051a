// Stand-in for the social-integration SDK (sign-in to Facebook, VK and OK): the networks it signs in to.
public enum SocialNetworkType
{
    None = 0,
    Facebook = 1,
    VK = 2,
    OK = 3
}
