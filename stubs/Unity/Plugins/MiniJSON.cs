// Stand-in for MiniJSON: the game only imports the namespace and calls none of Json's members.
namespace MiniJSON
{
    public static class Json { }
}
