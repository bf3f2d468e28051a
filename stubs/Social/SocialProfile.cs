// Stand-in for the social-integration SDK: a person's profile on a social network.
public class SocialProfile
{
    public string Uid { get; set; }

    public string FirstName { get; set; }

    public string LastName { get; set; }

    public string PictureUrl { get; set; }

    public SocialNetworkType NetworkType { get; set; }

    public string City { get; set; }

    public string Country { get; set; }

    public int Age { get; set; }

    /// <summary>0 unknown, 1 female, 2 male.</summary>
    public int Sex { get; set; }

    public SocialProfile Copy(SocialNetworkType networkType)
    {
        SocialProfile copy = (SocialProfile)MemberwiseClone();
        copy.NetworkType = networkType;
        return copy;
    }
}
