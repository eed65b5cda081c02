/*
 * Plays one song through the static MediaPlayer. LoadContent loads it and records its length in
 * seconds, Play restarts it at VOLUME, and FadeOut makes each later Update lower the volume while
 * it is above zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace lantavia.experimental.MidnightEvader {
    class Music {
        public const float VOLUME = 0.4f;
        public const float FADE_TIME = 2f;

        Song song;
        public float Length;

        bool fadeOut;

        public Music() {
            MediaPlayer.Volume = VOLUME;
        }

        internal void LoadContent(Game game) {
            song = game.Content.Load<Song>("blackasmidnight");
            Length = (float)song.Duration.TotalSeconds;
        }

        internal void Play() {
            fadeOut = false;
            MediaPlayer.Volume = VOLUME;
            MediaPlayer.Play(song);
        }

        internal void Reset() {
        }

        internal void FadeOut() {
            fadeOut = true;
        }

        internal void Update(GameTime gameTime) {
            if(fadeOut) {
                if(MediaPlayer.Volume > 0) {
                    // The volume falls linearly by VOLUME every FADE_TIME seconds, so 0.4 drops at
                    // 0.2 per second and reaches zero after about 2 s.
                    MediaPlayer.Volume -= VOLUME * (float)gameTime.ElapsedGameTime.TotalSeconds / FADE_TIME;
                }
            }
        }
    }
}
