// Stand-in for the Snappy compression binding: the game imports the namespace but calls nothing in it.
namespace Snappy
{
    internal static class SnappyCodec
    {
    }
}
