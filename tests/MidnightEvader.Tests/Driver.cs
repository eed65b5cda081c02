extern alias MonoGame;

using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using lantavia.experimental.MidnightEvader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MidnightEvader.Tests
{
    /// <summary>
    /// Drives the games frame by frame at 60 frames per second of game time, with keys held as a
    /// player holds them; the song plays in real time.
    /// </summary>
    static class Driver
    {
        public static readonly TimeSpan FRAME = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);

        /// <summary>
        /// The list that MonoGame's Keyboard.GetState reads, filled by SDL's key events in a running game.
        /// </summary>
        static List<Keys> HeldKeys
        {
            get
            {
                FieldInfo keys = typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static);
                if (keys.GetValue(null) == null) { keys.SetValue(null, new List<Keys>()); }
                return (List<Keys>)keys.GetValue(null);
            }
        }

        public static void Hold(params Keys[] keys)
        {
            HeldKeys.Clear();
            HeldKeys.AddRange(keys);
        }

        public static GameTime Frame(int n)
        {
            return new GameTime(TimeSpan.FromTicks(FRAME.Ticks * n), FRAME);
        }

        public static void Steps(ref int frame, int frames, Keys[] held, Action<GameTime> update, Action<GameTime> draw)
        {
            Hold(held);
            for (int i = 0; i < frames; i++)
            {
                GameTime time = Frame(++frame);
                update(time);
                draw(time);
            }
            Hold();
        }

        /// <summary>
        /// Points Settings.Default.Infiles at one new level file holding these lines.
        /// </summary>
        public static void UseLevel(params string[] lines)
        {
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, lines);
            Settings.Default.Infiles.Clear();
            Settings.Default.Infiles.Add(path);
        }

        public static T Field<T>(object owner, string name)
        {
            Type type = owner.GetType();
            while (type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance) == null) { type = type.BaseType; }
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public static Color[] Pixels(GraphicsDevice device, Rectangle area)
        {
            Color[] pixels = new Color[area.Width * area.Height];
            device.GetBackBufferData(area, pixels, 0, pixels.Length);
            return pixels;
        }

        /// <summary>
        /// The top left colour of a texture from the game's content.
        /// </summary>
        public static Color Art(Game game, string name)
        {
            Color[] pixel = new Color[1];
            game.Content.Load<Texture2D>(name).GetData(0, new Rectangle(0, 0, 1, 1), pixel, 0, 1);
            return pixel[0];
        }

        /// <summary>
        /// Runs the game's own loop: it returns once the game has exited.
        /// </summary>
        public static void RunUntilExit(Game game, params Keys[] held)
        {
            Hold(held);
            game.Run();
            Hold();
        }

        /// <summary>
        /// Deletes the GL contexts of disposed games, as MonoGame's own loop does every frame: left
        /// for a later game's loop, Mesa crashes deleting them.
        /// </summary>
        public static void ReleaseContexts()
        {
            typeof(GraphicsDevice).GetMethod("DisposeContexts", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }

        public static MonoGame::Microsoft.Xna.Framework.Media.MediaState SongState
        {
            get { return MonoGame::Microsoft.Xna.Framework.Media.MediaPlayer.State; }
        }
    }

    class TestGame : lantavia.experimental.MidnightEvader.MidnightEvader
    {
        int frame;

        public TestGame(params string[] level)
        {
            // MonoGame's MediaPlayer is global: a song that an earlier test left playing stops.
            MonoGame::Microsoft.Xna.Framework.Media.MediaPlayer.Stop();
            Driver.UseLevel(level);
            RunOneFrame();
        }

        public void Step(int frames, params Keys[] held)
        {
            Driver.Steps(ref frame, frames, held, Update, Draw);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            Driver.ReleaseContexts();
        }

        public T Field<T>(string name)
        {
            return Driver.Field<T>(this, name);
        }
    }

    class TestEditor : MidnightEvaderEditor
    {
        int frame;

        TestEditor()
        {
            RunOneFrame();
        }

        public static TestEditor Writing(string outfile)
        {
            Settings.Default["Outfile"] = outfile;
            return new TestEditor();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            Driver.ReleaseContexts();
        }

        public void Step(int frames, params Keys[] held)
        {
            Driver.Steps(ref frame, frames, held, Update, Draw);
        }
    }
}
