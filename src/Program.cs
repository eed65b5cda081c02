namespace lantavia.experimental.MidnightEvader
{
    // This is the entry point of the game for Windows.
    static class Program
    {
        static void Main(string[] args)
        {
            // "editor" as the first word starts the tool that records the song's timings instead.
            if (args.Length > 0 && args[0] == "editor")
            {
                using (MidnightEvaderEditor editor = new MidnightEvaderEditor())
                {
                    editor.Run();
                }
                return;
            }

            // The using block releases the game's resources after Run returns or throws.
            using (MidnightEvader game = new MidnightEvader())
            {
                game.Run();
            }
        }
    }
}
