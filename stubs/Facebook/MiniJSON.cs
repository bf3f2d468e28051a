// Stand-in for the Facebook SDK's MiniJSON namespace: the game imports it but calls nothing in it.
namespace Facebook.MiniJSON
{
    internal static class Json
    {
    }
}
