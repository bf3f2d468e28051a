/*
 * Declares an empty Posts class in ServerDataModel, with no members.
 */
namespace ServerDataModel
{
    public class Posts
    {
    }
}
