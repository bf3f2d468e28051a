using JsonObject;

namespace PlatformData
{
    /// <summary>
    /// A store the game sells through, with the public key that signs its purchases.
    /// </summary>
    public class ItemStore
    {
        private const string TYPE_KEY = "type";
        private const string PUBLIC_KEY_KEY = "public_key";

        public StoreTypes Type { get; private set; }
        public string PublicKey { get; private set; }

        public void ReadFromJson(JSON json)
        {
            Type = (StoreTypes)System.Enum.Parse(typeof(StoreTypes), json.ToString(TYPE_KEY));
            PublicKey = json.ToString(PUBLIC_KEY_KEY);
        }
    }
}
