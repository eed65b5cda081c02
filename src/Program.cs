namespace lantavia.experimental.MidnightEvader
{
    // This is the entry point of the game for Windows.
    static class Program
    {
        static void Main(string[] args)
        {
            // The using block releases the game's resources after Run returns or throws.
            using (MidnightEvader game = new MidnightEvader())
            {
                game.Run();
            }
        }
    }
}
