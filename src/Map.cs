/*
 * Loads a timed list of hazards from text files, then spawns them in step with the music and tests
 * each one against the player. LoadContent parses every file in Settings.Default.Infiles into
 * HazardMetaInfo records sorted by launch time. Update walks that array with the hazAt cursor,
 * comparing launch times with MediaPlayer.PlayPosition, and moves the spawned hazards. Draw
 * renders the active hazards and the floor strip in one batch. Reset rewinds the cursor so a
 * replay spawns the same sequence from the start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace lantavia.experimental.MidnightEvader {
    /// <summary>
    /// The class acts as its own comparer, so the parsed list can be sorted by launch time with
    /// hazards.Sort(this).
    /// </summary>
    class Map : IComparer<Map.HazardMetaInfo> {
        public struct HazardMetaInfo {
            public float launchTime;
            public Hazard.HazardType type;
            public int[] extra;
        }

        public const int FLOOR_THICKNESS = 40;

        SpriteBatch sb;
        Texture2D floor;
        Texture2D hazardTex;

        Rectangle dest;
        Rectangle worldBB;

        LinkedList<Hazard> hazardsActive;
        /// <summary>
        /// Sorted ascending by launchTime. hazAt indexes the next entry not yet spawned, so every
        /// entry before it has already been added to hazardsActive.
        /// </summary>
        HazardMetaInfo[] hazardsSleepers;

        int hazAt;

        public Map() {
            hazardsActive = new LinkedList<Hazard>();
            worldBB = new Rectangle(0, 0, MidnightEvader.SCREEN_WIDTH, MidnightEvader.SCREEN_HEIGHT);
        }

        public void Reset() {
            hazardsActive.Clear();
            hazAt = 0;
        }

        public int Compare(Map.HazardMetaInfo x, Map.HazardMetaInfo y) {
            if(x.launchTime < y.launchTime) {
                return -1;
            } else if(x.launchTime > y.launchTime) {
                return 1;
            }
            return 0;
        }

        public void LoadContent(Game game) {
            int floorW_scaled = (int)(MidnightEvader.SCREEN_WIDTH * MidnightEvader.PIX_SCALE);
            int floorH_scaled = (int)(FLOOR_THICKNESS * MidnightEvader.PIX_SCALE);

            sb = new SpriteBatch(game.GraphicsDevice);
            floor = game.Content.Load<Texture2D>("floor");
            hazardTex = game.Content.Load<Texture2D>("normal_hazard");

            dest = new Rectangle(0, (int)(MidnightEvader.FLOOR_LEVEL * MidnightEvader.PIX_SCALE), floorW_scaled, floorH_scaled);

            List<HazardMetaInfo> hazards = new List<HazardMetaInfo>();

            string[] fields;
            double launchTime;
            int hazardType;
            int[] properties;
            StreamReader sr;

            // A file that cannot be found is reported on the console and skipped, and the
            // remaining files still load.
            foreach(string infilename in Settings.Default.Infiles) {
                try {
                    sr = new StreamReader(infilename);
                } catch(System.IO.FileNotFoundException fnfe) {
                    Console.WriteLine("Could not open file " + infilename + " because of: " + fnfe);
                    continue;
                }
                do {
                    string line = sr.ReadLine();
                    // Inside a do-while, continue jumps to the EndOfStream test. Empty lines,
                    // lines starting with '#' and lines that fail to parse are dropped without
                    // ending the file.
                    if(line == null || line.Length == 0) {
                        continue;
                    }
                    if(line[0] == '#') {
                        continue;
                    }

                    // Fields are separated by semicolons: launch time, then an integer hazard
                    // type, then any number of integer extras. For example, "12.5;1;3;4" gives
                    // 12.5 minus MUSIC_START_TIME, type 1 and extra [3, 4].
                    fields = line.Split(';');
                    System.Globalization.NumberFormatInfo nfi = (System.Globalization.NumberFormatInfo)System.Globalization.NumberFormatInfo.CurrentInfo.Clone();
                    nfi.NumberDecimalSeparator = ".";
                    if(!double.TryParse(fields[0], System.Globalization.NumberStyles.Float, nfi, out launchTime)) {
                        continue;
                    }
                    launchTime -= MidnightEvader.MUSIC_START_TIME;
                    if(fields.Length < 2 || !int.TryParse(fields[1], out hazardType)) {
                        continue;
                    }
                    // One bad extra field rejects the whole line rather than storing a partial
                    // array.
                    properties = new int[fields.Length - 2];
                    bool failed = false;
                    for(int i = 2; i < fields.Length; i++) {
                        if(!int.TryParse(fields[i], out properties[i - 2])) {
                            failed = true;
                            break;
                        }
                    }
                    if(failed) {
                        continue;
                    }
                    HazardMetaInfo hmi = new HazardMetaInfo();
                    hmi.launchTime = (float)launchTime;
                    hmi.type = (Hazard.HazardType)hazardType;
                    hmi.extra = properties;
                    hazards.Add(hmi);
                } while(!sr.EndOfStream);
                sr.Close();
            }

            hazards.Sort(this);
            hazardsSleepers = hazards.ToArray();
        }

        public void Update(GameTime gameTime, Player player) {
            // Because the array is sorted, the loop can stop at the first entry the music has not
            // reached yet. Several hazards can spawn in a single frame.
            while(hazAt < hazardsSleepers.Count()
            && MediaPlayer.PlayPosition.TotalSeconds > hazardsSleepers[hazAt].launchTime) {
                HazardMetaInfo h = hazardsSleepers[hazAt];
                switch(h.type) {
                    case Hazard.HazardType.FromRight:
                        NormalHazard nh = new NormalHazard(hazardTex, false, h.extra);
                        hazardsActive.AddLast(nh);
                        // The hazard is advanced by its lateness minus this frame's length,
                        // because the Move(gameTime) below adds the frame again. With launch at
                        // 10.0 s, play position 10.03 s and a 0.016 s frame, it moves 0.014 here
                        // and 0.016 below, 0.030 in total.
                        nh.Move(MediaPlayer.PlayPosition.TotalSeconds - gameTime.ElapsedGameTime.TotalSeconds - h.launchTime);
                        break;
                    case Hazard.HazardType.FromTop:
                        NormalHazard nh2 = new NormalHazard(hazardTex, true, h.extra);
                        hazardsActive.AddLast(nh2);
                        nh2.Move(MediaPlayer.PlayPosition.TotalSeconds - gameTime.ElapsedGameTime.TotalSeconds - h.launchTime);
                        break;
                    // An unknown type is only reported. hazAt still advances, so the loop cannot
                    // stall on that entry.
                    default:
                        Console.WriteLine("Didn't understand hazard type!!");
                        break;
                }
                hazAt++;

            }

            LinkedListNode<Hazard> curr = hazardsActive.First;
            while(curr != null) {
                Hazard h = curr.Value;

                h.Move(gameTime);
                // Hazards past the bottom or left edge of the world are still moved but are no
                // longer tested for collision.
                if(h.bb.Top > worldBB.Bottom
                || h.bb.Right < worldBB.Left) {
                    curr = curr.Next;
                    continue;
                }

                if(h.Collides(player)) {
                    player.isDead = true;
                }

                curr = curr.Next;
            }
        }

        public void Draw() {
            sb.Begin();

            foreach(Hazard h in hazardsActive) {
                h.Draw(sb);
            }

            // The floor is drawn after the hazards, so it covers any hazard that overlaps it.
            sb.Draw(floor, dest, Color.White);
            sb.End();
        }
    }
}
