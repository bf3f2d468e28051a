// The start: plays the engine's part (see README.md).
public static class Program
{
    public static int Main(string[] args)
    {
        return 0;
    }
}
