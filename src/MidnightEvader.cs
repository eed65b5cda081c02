using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using lantavia.experimental.MidnightEvader;

namespace lantavia.experimental.MidnightEvader
{
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public class MidnightEvader : Microsoft.Xna.Framework.Game
    {
        // 640x360 is probably a reasonable scaling, to allow pixel-level manipulation without imposing 1024x768 minimum GPU memory
        public const int SCREEN_HEIGHT  = 360; // 12 32px blocks total, 9 usable, 2-3 ish unsafe     40 sounds quantized
        public const int SCREEN_WIDTH   = 640; // 21 usable 32px blocks (there should be 1 more, but it is lost to quantizing)
        public const int BLOCK_SIDE     = 32;
        public const int X_BLOCKS       = 20; // pattern: SCREEN_WIDTH / BLOCK_SIDE is NOT how many blocks fit...(is that requirement?)
        public const int Y_BLOCKS       = 11;
        public const int FLOOR_LEVEL    = 320; // 320 = Y_BLOCKS * BLOCK_SIDE

        public static float PIX_SCALE = 2f;
        /// <summary>
        /// Seconds added to the play position when writing or showing song time; editor marks use
        /// it as well.
        /// </summary>
        public static float MUSIC_START_TIME = 0f;
        public const float DEATH_FADE_TIME = 2f; // seconds
        public const float START_TIME = 2f; // seconds
        /// <summary>
        /// Dying after this many seconds of the song counts as a win.
        /// </summary>
        public const float WIN_TIME = 250f; // seconds

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        SpriteBatch progressSpriteBatch;
        Player player;
        Map map;
        Music music;

        // overlayed stuff
        SpriteFont font;
        BloodRain rain;
        TitleRain titleRain;
        

        // textures
        Texture2D deathFail;
        Texture2D deathWin;
        Texture2D redpix; // for audio visualization
        Texture2D progress;
        Texture2D title;

        // sfx
        SoundEffect death;

        // timing stuff
        float frameTime;
        float fadeTime; // when should the death overlay appear over the game?
        float elapsedTime; // how long, in seconds, the player has survived

        // for post-death states
        bool winCondition;
        bool started;
        bool wasDead;

        
        public MidnightEvader()
        {
            
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            player = new Player();
            map = new Map();
            music = new Music();
            rain = new BloodRain();
            titleRain = new TitleRain();

            graphics.PreferredBackBufferHeight = (int)(SCREEN_HEIGHT * PIX_SCALE);
            graphics.PreferredBackBufferWidth = (int)(SCREEN_WIDTH * PIX_SCALE);
            
            frameTime = 0;
        }

        public void Reset()
        {
            player.Reset();
            map.Reset();
            music.Reset();
            rain.Reset();
            titleRain.Reset();

            fadeTime = 0;
            elapsedTime = 0;
            wasDead = false;
            started = false;
            winCondition = false;
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // The layout assumes the exact scaled back buffer height; any other size quits at
            // startup.
            if (GraphicsDevice.PresentationParameters.BackBufferHeight != (int)(SCREEN_HEIGHT * PIX_SCALE))
            {
                Console.WriteLine("bummer");
                this.Exit(); // I don't know how to generate this safely.. just knowing that it doesn't work doesn't really help
            }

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
            progressSpriteBatch = new SpriteBatch(GraphicsDevice);
            player.LoadContent(this);
            map.LoadContent(this);
            music.LoadContent(this);
            rain.LoadContent(this);
            titleRain.LoadContent(this);

            font = Content.Load<SpriteFont>("default");

            deathFail = Content.Load<Texture2D>("bummer");
            deathWin = Content.Load<Texture2D>("goodwerk");
            progress = Content.Load<Texture2D>("progress");
            title = Content.Load<Texture2D>("title");
            death = Content.Load<SoundEffect>("death");

            redpix = new Texture2D(GraphicsDevice, 1, 1);
            redpix.SetData<Color>(new Color[] { Color.Red });
            MediaPlayer.IsVisualizationEnabled = true;
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        protected override void Update(GameTime gameTime)
        {
            float alpha = 1f;
            // Survival time stops counting once the player dies, so the end screen shows time at
            // death.
            if (!player.isDead) { elapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds; }
            // With alpha at 1 this is just the last frame time; lower alpha would smooth it over
            // frames.
            frameTime = alpha * (float)gameTime.ElapsedGameTime.TotalSeconds + (1 - alpha) * frameTime;

            // Music starts only after START_TIME seconds, the title intro; the player can already
            // move meanwhile.
            if (!started && elapsedTime > START_TIME)
            {
                music.Play();
                started = true;
            }
            // The title stays up for two more seconds after the music starts.
            if (elapsedTime < START_TIME + 2)
            {
                titleRain.Update(gameTime);
            }

            // Before the song starts, only movement and exit are handled; no hazards are updated
            // yet.
            if (!started)
            {
                player.Move(gameTime);

                // Allows the game to exit
                KeyboardState curState = Keyboard.GetState();
                if (curState.GetPressedKeys().Contains(Keys.Escape))
                    this.Exit();

                music.Update(gameTime);
                base.Update(gameTime);
                return;
            }

            // Counts up to DEATH_FADE_TIME and holds there, giving the overlay alpha a 0 to 1
            // range.
            if (fadeTime < DEATH_FADE_TIME) { fadeTime = Math.Min(DEATH_FADE_TIME, fadeTime + (float)gameTime.ElapsedGameTime.TotalSeconds); }

            if (!player.isDead)
            {
                player.Move(gameTime);

                map.Update(gameTime, player);
            }
            else if (player.isDead && !wasDead)
            {
                wasDead = true;
                // Win is decided from the song position at death, not from elapsedTime.
                winCondition = MediaPlayer.PlayPosition.TotalSeconds > WIN_TIME;
                
                fadeTime = 0;
                music.FadeOut();
                // Blood starts near the centre of the player's box.
                rain.Trigger(player.bb.X + 16, player.bb.Y + 24);
                rain.Update(gameTime);

                death.Play();
            }
            else
            {
                int spaceHit = 0;

                // Handle death user input
                KeyboardState curState = Keyboard.GetState();
                if (curState.GetPressedKeys().Contains(Keys.Space))
                {
                    spaceHit++;
                }

                // Space held on any frame after death restarts at once; there is no release check.
                if (spaceHit == 1)
                {
                    Reset();
                }
                else
                {
                    rain.Update(gameTime);
                }

            }


            // Normal user input
            // Allows the game to exit
            if (Keyboard.GetState().GetPressedKeys().Contains(Keys.Escape))
                this.Exit();

            music.Update(gameTime);
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.White);

            if (!player.isDead)
            {
                if (elapsedTime < START_TIME + 2)
                {
                    titleRain.Draw();
                    spriteBatch.Begin();

                    spriteBatch.Draw(title, new Rectangle(0, 0, (int)(SCREEN_WIDTH * PIX_SCALE), (int)(SCREEN_HEIGHT * PIX_SCALE)), Color.White);

                    spriteBatch.End();
                }

                // I know it's dumb to re-do this every frame but.. scrw it

                if (started)
                {
                    VisualizationData vis = new VisualizationData();
                    MediaPlayer.GetVisualizationData(vis);

                    spriteBatch.Begin();


                    // The lowest 64 frequency bins are left out of the visualizer.
                    int skip = 64;
                    // Bar width leaves 1 px per bin for a gap; the loop adds that px back as
                    // spacing between bars.
                    int width = -1 + (int)Math.Round(SCREEN_WIDTH * PIX_SCALE / (vis.Frequencies.Count - skip));
                    for (int a = skip; a < vis.Frequencies.Count; a++)
                    {
                        // Bars rise from FLOOR_LEVEL; a frequency value of 1 fills the full 320 px
                        // height.
                        spriteBatch.Draw(redpix, new Rectangle((a - skip) * width + (a - skip), (int)((FLOOR_LEVEL - (int)(FLOOR_LEVEL * vis.Frequencies[a])) * PIX_SCALE), width, (int)(FLOOR_LEVEL * vis.Frequencies[a] * PIX_SCALE)), Color.White);
                    }

                    spriteBatch.End();
                }
                
            }

            map.Draw();
            player.Draw();

            if (player.isDead)
            {
                spriteBatch.Begin();

                Color fade = Color.White;
                // Alpha goes from 0 to 255 over the fade, e.g. 1 s into a 2 s fade gives 127.
                fade.A = (byte)(255 * (fadeTime / DEATH_FADE_TIME));

                spriteBatch.Draw(winCondition ? deathWin : deathFail, new Rectangle(0, 0, (int)(SCREEN_WIDTH * PIX_SCALE), (int)(SCREEN_HEIGHT * PIX_SCALE)), fade);

                spriteBatch.DrawString(font, "Press space to restart", new Vector2(200 * PIX_SCALE, 325 * PIX_SCALE), Color.LightGray);
                // START_TIME is taken off so the intro does not count as survived time.
                spriteBatch.DrawString(font, "You lasted " + (elapsedTime - START_TIME).ToString("0.00") + " seconds", new Vector2(400 * PIX_SCALE, 325 * PIX_SCALE), Color.LightGray);

                spriteBatch.End();

                rain.Draw();
            }
            else
            {
                if (started)
                {
                    progressSpriteBatch.Begin();
                    // Bar width is the fraction of the song played times the screen width.
                    progressSpriteBatch.Draw(progress, new Rectangle(0, (int)(340 * PIX_SCALE), (int)(MediaPlayer.PlayPosition.TotalSeconds / music.Length * SCREEN_WIDTH * PIX_SCALE), (int)(progress.Height * PIX_SCALE)), Color.White);
                    progressSpriteBatch.End();
                }
            }

            base.Draw(gameTime);
        }
    }
}
