/*
 * Runs a title-screen blood shower. Trigger starts a phase of BLOOD_RAIN_LENGTH seconds, during
 * which Update adds drops at random x on the top edge, ramping linearly toward AMOUNT. It then
 * keeps moving the existing drops for the same length again before leaving them in place. Every
 * drop draws through this class's SpriteBatch, and Draw begins and ends it around them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace lantavia.experimental.MidnightEvader {
    class TitleRain {
        public const float MAX_X_SPEED = 200;
        public const float MAX_Y_SPEED = 150;
        public const float BLOOD_DROPS_PER_SECOND = 1024f*2;
        public const float BLOOD_RAIN_LENGTH = 2f;
        public const int AMOUNT = 1024*4;

        LinkedList<BloodDrop> drops;
        Texture2D blood;
        SpriteBatch sb;
        Random rand;

        float timeLeft;

        public TitleRain() {
            drops = new LinkedList<BloodDrop>();
            rand = new Random();
        }

        /// <summary>
        /// Clearing before Trigger makes the ramp start again from zero drops.
        /// </summary>
        public void Reset() {
            drops.Clear();
            this.Trigger();
        }

        public void LoadContent(Game game) {
            sb = new SpriteBatch(game.GraphicsDevice);
            blood = game.Content.Load<Texture2D>("blood");
            this.Trigger();
        }

        public void Trigger() {
            timeLeft = BLOOD_RAIN_LENGTH;
        }

        public void Update(GameTime gameTime) {
            if(timeLeft > 0) {
                // The target count grows with elapsed rain time. With timeLeft at 1.5 of 2 s,
                // need_n is round(4096 × 0.25) = 1024, and only the shortfall against drops.Count
                // is spawned.
                int need_n = (int)Math.Round(AMOUNT * ((BLOOD_RAIN_LENGTH - timeLeft)/BLOOD_RAIN_LENGTH));
                for(int i = need_n - drops.Count; i > 0; i--) {
                    BloodDrop d = new BloodDrop(blood, sb);
                    float x = MidnightEvader.SCREEN_WIDTH * MidnightEvader.PIX_SCALE * (float)rand.NextDouble();
                    d.Move(x, 0);
                    drops.AddLast(d);
                }
                foreach(BloodDrop d in drops) {
                    d.Update(gameTime);
                }
                timeLeft -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            } else if(timeLeft > -BLOOD_RAIN_LENGTH) {
                foreach(BloodDrop d in drops) {
                    d.Update(gameTime);
                }
                timeLeft -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
        }

        public void Draw() {
            sb.Begin();
            foreach(BloodDrop d in drops) {
                d.Draw();
            }
            sb.End();

        }
    }
}
