// Stand-in for the Master Audio plug-in (DarkTonic.MasterAudio): the game imports the namespace but calls nothing in it.
namespace DarkTonic.MasterAudio
{
    internal static class MasterAudio
    {
    }
}
