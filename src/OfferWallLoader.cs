using JsonObject;
using UnityEngine;

/// <summary>
/// Loads the offer wall: the banners of other apps (the "offer_wall" resource, each a store
/// address). The wall is ready once at least one banner is loaded.
/// </summary>
public class OfferWallLoader : MonoBehaviour
{
    private const string BANNERS_PATH = "offer_wall";

    public string[] LoadedBanners { get; private set; }

    private void Awake()
    {
        TextAsset textAsset = Resources.Load<TextAsset>(BANNERS_PATH);
        LoadedBanners = textAsset != null ? new JSON(textAsset.text).ToArray<string>("banners") : new string[0];
    }

    public bool IsOfferWallReady()
    {
        return LoadedBanners != null && LoadedBanners.Length > 0;
    }
}
