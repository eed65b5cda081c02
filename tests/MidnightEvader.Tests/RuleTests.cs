/*
 * Checks Map's level parsing and Player's movement rules without running the game loop.
 * Player.Move is called with Driver's frame times while Driver.Hold sets the keys, and
 * Map.LoadContent is given a TestGame to load from.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using lantavia.experimental.MidnightEvader;
using Xunit;

namespace MidnightEvader.Tests
{
    public class MapRules
    {
        [Fact]
        public void LevelLinesAreParsedSkippedAndSortedByTime()
        {
            using (TestGame game = new TestGame())
            {
                // Only three lines are valid. The comment, the empty line and the lines with a bad
                // time, too few fields, a bad type or a bad extra are expected to be skipped, and
                // the rest sorted by time rather than by file order.
                Driver.UseLevel("# a comment", "", "5;1;3", "abc;1;2", "2", "3;x;1", "4;1;y", "1.5;2;7", "0.5;2;1");
                // A missing file listed ahead of the level is expected not to stop the load.
                Settings.Default.Infiles.Insert(0, Path.Combine(Path.GetTempPath(), "no-such-level.txt"));
                CultureInfo culture = CultureInfo.CurrentCulture;
                // Under de-DE, 1.5 and 0.5 must still be read with a dot as the decimal point.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                Map map = new Map();
                try { map.LoadContent(game); } finally { CultureInfo.CurrentCulture = culture; }

                Map.HazardMetaInfo[] hazards = Driver.Field<Map.HazardMetaInfo[]>(map, "hazardsSleepers");
                Assert.Equal(new[] { 0.5f, 1.5f, 5f }, hazards.Select(h => h.launchTime));
                Assert.Equal(new[] { Hazard.HazardType.FromTop, Hazard.HazardType.FromTop, Hazard.HazardType.FromRight }, hazards.Select(h => h.type));
                Assert.Equal(new[] { 1, 7, 3 }, hazards.Select(h => h.extra.Single()));
            }
        }
    }

    public class PlayerRules
    {
        static Player Moved(Player player, int frames, params Keys[] held)
        {
            Driver.Hold(held);
            for (int i = 1; i <= frames; i++) { player.Move(Driver.Frame(i)); }
            Driver.Hold();
            return player;
        }

        /// <summary>
        /// Y grows downward, so the apex is the smallest Y seen while W is held for framesHeld of
        /// the 90 frames. The player must be back on the floor by the end.
        /// </summary>
        static int Apex(int framesHeld)
        {
            Player player = Moved(new Player(), 60);
            int apex = player.bb.Y;
            Driver.Hold(Keys.W);
            for (int i = 1; i <= 90; i++)
            {
                if (i > framesHeld) { Driver.Hold(); }
                player.Move(Driver.Frame(i));
                apex = Math.Min(apex, player.bb.Y);
            }
            Assert.Equal(320, player.bb.Bottom);
            return apex;
        }

        [Fact]
        public void PlayerLandsOnTheFloorBetweenTheWalls()
        {
            Player player = Moved(new Player(), 60);
            Assert.Equal(320, player.bb.Bottom);
            Assert.Equal(0, Moved(player, 60, Keys.A).bb.Left);
            Assert.Equal(640, Moved(player, 180, Keys.Right).bb.Right);
            Assert.Equal(320, player.bb.Bottom);
        }

        [Fact]
        public void JumpLetGoEarlyIsLower()
        {
            // A jump released after 3 frames must peak more than 40 pixels lower than one held for
            // 30 frames.
            Assert.True(Apex(3) > Apex(30) + 40);
        }

        [Fact]
        public void SlideIsLowTurnsAndCannotJump()
        {
            Player player = Moved(new Player(), 60);
            int x = player.bb.X;
            Moved(player, 5, Keys.S);
            Moved(player, 5, Keys.S, Keys.W);
            // W does not jump while sliding: the box stays 48 by 32 with its top at 288, resting
            // on the floor at 320.
            Assert.Equal(new Rectangle(player.bb.X, 288, 48, 32), player.bb);
            Assert.True(player.bb.X > x + 50);

            x = player.bb.X;
            Moved(player, 10, Keys.Down, Keys.Left);
            Assert.True(player.bb.X < x - 50);

            Moved(player, 1);
            Assert.Equal(new Point(32, 48), player.bb.Size);
            Assert.Equal(320, player.bb.Bottom);
        }
    }
}
