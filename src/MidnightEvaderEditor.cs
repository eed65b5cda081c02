using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using lantavia.experimental.MidnightEvader;
using System.IO;
using System.Globalization;

namespace lantavia.experimental.MidnightEvader
{
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public class MidnightEvaderEditor : Microsoft.Xna.Framework.Game
    {
        // 640x360 is probably a reasonable scaling, to allow pixel-level manipulation without imposing 1024x768 minimum GPU memory
        public const int SCREEN_HEIGHT = 360; // 12 32px blocks total, 9 usable, 2-3 ish unsafe     40 sounds quantized
        public const int SCREEN_WIDTH = 640; // 21 usable 32px blocks (there should be 1 more, but it is lost to quantizing)
        public const int BLOCK_SIDE = 32;
        public const int X_BLOCKS = 20; // pattern: SCREEN_WIDTH / BLOCK_SIDE is NOT how many blocks fit...(is that requirement?)
        public const int Y_BLOCKS = 11;
        public const int FLOOR_LEVEL = 320; // 320 = Y_BLOCKS * BLOCK_SIDE

        public const float PIX_SCALE = 2f;
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        Player player;
        Map map;
        Music music;

        // stuff related to editor mode
        SpriteFont font;
        StreamWriter writer;
        bool isPaused;
        KeyboardState oldState;

        String label;

        public MidnightEvaderEditor()
        {
            
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            player = new Player();
            map = new Map();
            music = new Music();

            graphics.PreferredBackBufferHeight = 720;
            graphics.PreferredBackBufferWidth = 1280;

            // The output file is opened at construction and only closed in UnloadContent, so marks
            // are flushed on a normal exit.
            writer = new StreamWriter(Settings.Default.Outfile);
            
            label = "Default";
        }

        ~MidnightEvaderEditor()
        {

        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            
            player.LoadContent(this);
            map.LoadContent(this);
            music.LoadContent(this);

            // Load fonts
            font = Content.Load<SpriteFont>("default");
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
            writer.Close();
        }

        bool firstUpdate = true;

        protected override void Update(GameTime gameTime)
        {
            Console.WriteLine("Editor mode");
            
            // Handle key binding
            if (!oldState.IsKeyDown(Keys.Space))
            {
                KeyboardState newState = Keyboard.GetState();

                if (newState.IsKeyDown(Keys.Space))
                {
                    if (isPaused)
                    {
                        isPaused = false;
                        MediaPlayer.Resume();
                        // An empty label after a pause falls back to "Default" so marker lines
                        // never carry a blank label.
                        if (label.Length == 0)
                        {
                            label = "Default";
                        }
                    }
                    else
                    {
                        isPaused = true;
                        MediaPlayer.Pause();
                        // Pausing clears the label so letters typed while paused build a new one
                        // from scratch.
                        label = "";
                    }
                }
            }

            if (!oldState.IsKeyDown(Keys.Down))
            {
                KeyboardState newState = Keyboard.GetState();

                if (newState.IsKeyDown(Keys.Down))
                {
                    // Cloned culture with a forced "." so the written seconds parse the same on
                    // any locale, e.g. 12.5 rather than 12,5.
                    NumberFormatInfo format = (NumberFormatInfo)NumberFormatInfo.CurrentInfo.Clone();
                    format.NumberDecimalSeparator = ".";
                    // Timing lines are "seconds;t;p", offset by MUSIC_START_TIME so they match the
                    // game's timeline.
                    writer.WriteLine((MediaPlayer.PlayPosition.TotalSeconds + MidnightEvader.MUSIC_START_TIME).ToString(format) + ";t;p");
                }
            }

            if (!oldState.IsKeyDown(Keys.Right))
            {
                KeyboardState newState = Keyboard.GetState();

                if (newState.IsKeyDown(Keys.Right))
                {
                    // Section markers start with "#" and use the raw play position without the
                    // start offset. An empty label, as right after a pause, is written as "Default".
                    writer.WriteLine("# <<<<<<<<<< " + (label.Length == 0 ? "Default" : label) + ": " + MediaPlayer.PlayPosition.TotalSeconds + " >>>>>>>>>>");
                }
            }


            // Music starts on the first update rather than in LoadContent.
            if (firstUpdate) { music.Play(); firstUpdate = false; }
            if (!isPaused)
            {
                player.Move(gameTime);
                map.Update(gameTime, player);
            }
            else
            {
                // Handle label binding
                KeyboardState newState = Keyboard.GetState();
                foreach (Keys key in newState.GetPressedKeys())
                {
                    // Only A to Z are appended; each newly pressed letter adds its key name, e.g.
                    // A then B gives "AB".
                    if (key >= Keys.A && key <= Keys.Z)
                    {
                        if (!oldState.GetPressedKeys().Contains(key))
                        {
                            label += key.ToString();
                        }
                    }

                }


            }



            // Allows the game to exit
            if (Keyboard.GetState().GetPressedKeys().Contains(Keys.Escape))
                this.Exit();

            // Saved after all checks so the next frame's edge detection compares against this
            // frame.
            oldState = Keyboard.GetState();


            base.Update(gameTime);
        }


        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.White);

            spriteBatch.Begin();
            // Shows the same offset time that Down writes, so the screen matches the file.
            spriteBatch.DrawString(font, (MediaPlayer.PlayPosition.TotalSeconds + MidnightEvader.MUSIC_START_TIME).ToString(), new Vector2(0, 0), Color.Black);
            spriteBatch.DrawString(font, "Label: " + label, new Vector2(400, 0), Color.Black, 0f, new Vector2(), new Vector2(PIX_SCALE, PIX_SCALE), SpriteEffects.None, 0);
            
            spriteBatch.End();

            map.Draw();
            player.Draw();

            base.Draw(gameTime);
        }
    }
}
