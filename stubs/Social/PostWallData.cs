// Stand-in for the social-integration SDK: what is posted on the wall, with per-network variants.
using System.Collections.Generic;

/// <summary>Extra values of a wall post that only some networks use (the SDK's own type: PostWallData holds it).</summary>
public enum AdditionalPostDataType
{
    AppTitle
}

public class PostWallData
{
    public PostWallData(string message, string link, string picture)
    {
        Message = message;
        Link = link;
        Picture = picture;
    }

    /// <summary>The defaults, used where a network has no entry of its own.</summary>
    public string Message { get; set; }

    public string Link { get; set; }

    public string Picture { get; set; }

    public Dictionary<SocialNetworkType, string> MessageSet { get; } = new Dictionary<SocialNetworkType, string>();

    public Dictionary<SocialNetworkType, string> LinkSet { get; } = new Dictionary<SocialNetworkType, string>();

    public Dictionary<SocialNetworkType, string> PictureSet { get; } = new Dictionary<SocialNetworkType, string>();

    public Dictionary<SocialNetworkType, string> CaptionSet { get; } = new Dictionary<SocialNetworkType, string>();

    public Dictionary<AdditionalPostDataType, string> AdditionalData { get; } = new Dictionary<AdditionalPostDataType, string>();

    public string GetMessage(SocialNetworkType network)
    {
        return Pick(MessageSet, network, Message);
    }

    public string GetLink(SocialNetworkType network)
    {
        return Pick(LinkSet, network, Link);
    }

    public string GetPicture(SocialNetworkType network)
    {
        return Pick(PictureSet, network, Picture);
    }

    public string GetCaption(SocialNetworkType network)
    {
        return Pick(CaptionSet, network, "");
    }

    private static string Pick(Dictionary<SocialNetworkType, string> set, SocialNetworkType network, string fallback)
    {
        string value;
        return set.TryGetValue(network, out value) ? value : fallback;
    }
}
