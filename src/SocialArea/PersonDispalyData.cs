namespace SocialArea
{
    /// <summary>
    /// A person as a social list row shows them: id, name, picture and network.
    /// </summary>
    public class PersonDispalyData
    {
        /// <summary>
        /// Names of the stand-in rows shown while the real friends are not known.
        /// </summary>
        public static readonly string[] DUMMY_NAMES = new string[]
        {
            "Friend 1",
            "Friend 2",
            "Friend 3"
        };

        public string Id;
        public string Name;
        public string PictureUrl;
        public SocialNetworkType NetworkType;
        public bool IsPlayer;

        public PersonDispalyData()
        {

        }

        public PersonDispalyData(SocialProfile profile)
        {
            Id = profile.Uid;
            Name = profile.FirstName;
            PictureUrl = profile.PictureUrl;
            NetworkType = profile.NetworkType;
        }

        /// <summary>
        /// Turns this row into stand-in number index; indexes beyond the table reuse the first name.
        /// </summary>
        public virtual void MakeDummy(int index)
        {
            Id = string.Empty;
            Name = index < DUMMY_NAMES.Length ? DUMMY_NAMES[index] : DUMMY_NAMES[0];
            PictureUrl = string.Empty;
            NetworkType = SocialNetworkType.None;
            IsPlayer = false;
        }
    }
}
