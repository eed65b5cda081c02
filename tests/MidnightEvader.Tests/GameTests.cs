/*
 * Plays the full game through TestGame with a real level file, real content and a real back
 * buffer. Tests read private fields by reflection and compare back buffer pixels with the top left
 * colour of content textures. Frames advance game time while MonoGame's song plays in real time,
 * so tests that depend on the song's position either sleep or seek the song through Base,
 * MonoGame's own player.
 */
extern alias MonoGame;

using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using lantavia.experimental.MidnightEvader;
using Xunit;
using Base = MonoGame::Microsoft.Xna.Framework.Media.MediaPlayer;

namespace MidnightEvader.Tests
{
    public class GameTests
    {
        const int INTRO_FRAMES = 121; // START_TIME at 60 frames per second, and the frame that starts the song

        /// <summary>
        /// Steps at most 300 frames until the player dies, and fails otherwise. The returned player
        /// is the same object that later checks read after a restart.
        /// </summary>
        static Player Die(TestGame game)
        {
            Player player = game.Field<Player>("player");
            for (int i = 0; i < 300 && !player.isDead; i++) { game.Step(1); }
            Assert.True(player.isDead);
            return player;
        }

        [Fact]
        public void TitleRainsWhileThePlayerMovesAndEscQuits()
        {
            using (TestGame game = new TestGame())
            {
                // Holding D on the title moves the player, yet started stays false, so movement
                // alone does not begin the run.
                game.Step(60, Keys.D);

                Color blood = Driver.Art(game, "blood");
                Assert.Contains(blood, Driver.Pixels(game.GraphicsDevice, new Rectangle(0, 0, 1280, 600)));
                Assert.True(game.Field<Player>("player").bb.X > 0);
                Assert.False(game.Field<bool>("started"));

                Driver.RunUntilExit(game, Keys.Escape);
            }
        }

        [Fact]
        public void SongStartsAfterTheTitleWithItsProgressBar()
        {
            using (TestGame game = new TestGame())
            {
                game.Step(100);
                Assert.NotEqual(MediaState.Playing, Driver.SongState);

                game.Step(INTRO_FRAMES - 100);
                // The song plays in real time, so the pause gives it time to advance before the
                // frame whose progress bar pixel at the left edge is checked.
                Thread.Sleep(600);
                game.Step(1);

                Assert.Equal(MediaState.Playing, Driver.SongState);
                Assert.Equal(Driver.Art(game, "progress"), Driver.Pixels(game.GraphicsDevice, new Rectangle(0, 700, 1, 1))[0]);
            }
        }

        [Fact]
        public void LevelLaunchesHazardsAtTheirSongTime()
        {
            // Type 1 launches a hazard from the right at a row, and type 2 launches one from the
            // top at a column. One frame after the intro, the hazards at 0 and 0.1 seconds are
            // expected to be active and the one at 100 seconds not yet. Row 3 gives Y = 3*32+4 =
            // 100, and column 5 gives X = 164.
            using (TestGame game = new TestGame("# row 3 from the right, then column 5 from the top", "0;1;3", "0.1;2;5", "100;2;1"))
            {
                game.Step(INTRO_FRAMES + 1);

                LinkedList<Hazard> active = Driver.Field<LinkedList<Hazard>>(game.Field<Map>("map"), "hazardsActive");
                Assert.Equal(2, active.Count);
                Rectangle fromRight = active.First.Value.bb, fromTop = active.Last.Value.bb;
                Assert.Equal(3 * 32 + 4, fromRight.Y);
                Assert.Equal(5 * 32 + 4, fromTop.X);

                // One more frame moves the right hazard left and the top hazard down.
                game.Step(1);
                Assert.True(active.First.Value.bb.X < fromRight.X);
                Assert.True(active.Last.Value.bb.Y > fromTop.Y);
            }
        }

        [Fact]
        public void PlayerRunsJumpsAndSlides()
        {
            using (TestGame game = new TestGame())
            {
                Player player = game.Field<Player>("player");
                game.Step(60);
                Assert.Equal(320, player.bb.Bottom);

                game.Step(20, Keys.D);
                Assert.True(player.bb.X > 0);
                game.Step(5, Keys.W);
                Assert.True(player.bb.Bottom < 320);
                game.Step(60);
                game.Step(5, Keys.S);
                Assert.Equal(new Point(48, 32), player.bb.Size);
                Assert.Equal(320, player.bb.Bottom);
            }
        }

        [Fact]
        public void HitBleedsFadesTheSongShowsTheFailPictureAndSpaceRestarts()
        {
            using (TestGame game = new TestGame("0;2;0"))
            {
                game.Step(INTRO_FRAMES);
                Player player = Die(game);
                game.Step(30);

                BloodRain rain = game.Field<BloodRain>("rain");
                Assert.NotEmpty(Driver.Field<LinkedList<BloodDrop>>(rain, "drops"));
                // Thirty frames after death, blood is falling and the song's volume is already
                // below Music.VOLUME.
                Assert.True(Base.Volume < Music.VOLUME);

                game.Step(130);
                Color fail = Driver.Art(game, "bummer");
                Assert.Equal(fail, Driver.Pixels(game.GraphicsDevice, new Rectangle(1200, 100, 1, 1))[0]);
                // "You lasted N seconds" stands on the picture.
                Assert.Contains(Driver.Pixels(game.GraphicsDevice, new Rectangle(800, 640, 300, 40)), c => c != fail);

                // A single frame of Space resets the player, the map's active hazards, its launch
                // index and the rain, and returns to the title.
                game.Step(1, Keys.Space);
                Map map = game.Field<Map>("map");
                Assert.False(player.isDead);
                Assert.Equal(224, player.bb.Y);
                Assert.Empty(Driver.Field<LinkedList<Hazard>>(map, "hazardsActive"));
                Assert.Equal(0, Driver.Field<int>(map, "hazAt"));
                Assert.Empty(Driver.Field<LinkedList<BloodDrop>>(rain, "drops"));
                Assert.False(game.Field<bool>("started"));
            }
        }

        [Fact]
        public void DeathPastWinTimeShowsTheWinPicture()
        {
            using (TestGame game = new TestGame("250.5;2;0"))
            {
                game.Step(INTRO_FRAMES);
                // Seeks the song to 251 seconds through MonoGame's player instead of the game's,
                // so the hazard at 250.5 seconds launches and the death falls past the win time.
                Base.Play(game.Content.Load<Song>("blackasmidnight"), TimeSpan.FromSeconds(251));
                Die(game);
                game.Step(130);

                Assert.Equal(Driver.Art(game, "goodwerk"), Driver.Pixels(game.GraphicsDevice, new Rectangle(1200, 100, 1, 1))[0]);
            }
        }

        [Fact]
        public void SlidingPlayerPassesUnderAHazardAtHeadHeight()
        {
            using (TestGame game = new TestGame("0;1;8"))
            {
                game.Step(INTRO_FRAMES);
                game.Step(150, Keys.S);

                Assert.False(game.Field<Player>("player").isDead);
            }
        }
    }
}
