/*
 * Sprays blood drops from one point for BLOOD_RAIN_LENGTH seconds, then keeps updating them for
 * that long again. Trigger sets the origin and restarts the countdown. While it runs, each Update
 * tops up the drop list so its size follows the elapsed share of the burst, gives each new drop a
 * random velocity, and advances every drop. LoadContent must run before Update or Draw, because
 * drops are built with the texture and sprite batch it creates.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace lantavia.experimental.MidnightEvader
{
    class BloodRain
    {
        public const float MAX_X_SPEED = 200f; // pix per s
        public const float MAX_Y_SPEED = 150f; // pix per s

        public const float BLOOD_DROPS_PER_SECOND = 64f;
        public const float BLOOD_RAIN_LENGTH = 2f; // seconds
        public const int AMOUNT = 128; // should be BLOOD_RAIN_LENGTH * BLOOD_DROPS_PER_SECOND

        LinkedList<BloodDrop> drops;

        Texture2D blood;
        SpriteBatch sb;

        Random rand;

        float timeLeft;

        float x;
        float y;

        public BloodRain()
        {
            drops = new LinkedList<BloodDrop>();
            rand = new Random();
        }

        public void Reset()
        {
            drops.Clear();
        }

        public void LoadContent(Game game)
        {
            sb = new SpriteBatch(game.GraphicsDevice);
            blood = game.Content.Load<Texture2D>("blood");
        }

        public void Trigger(float x, float y)
        {
            timeLeft = BLOOD_RAIN_LENGTH;
            this.x = x;
            this.y = y;
        }

        public void Update(GameTime gameTime)
        {
            if (timeLeft > 0)
            {
                // After 0.5 s the countdown is 1.5, so (2 - 1.5) / 2 = 0.25 and 128 * 0.25 gives
                // 32 drops. On the first Update after Trigger this is 0.
                int expectedDrops = (int)Math.Round(AMOUNT * ((BLOOD_RAIN_LENGTH - timeLeft) / BLOOD_RAIN_LENGTH));
                int actualDrops = drops.Count;

                // Trigger does not clear the list, so drops left from an earlier burst can make
                // this zero or negative, and then none are added.
                int newDrops = expectedDrops - actualDrops;

                for (int a = newDrops; a > 0; a--)
                {
                    BloodDrop drop = new BloodDrop(blood, sb);

                    // Spans -200 to just under 200 pixels per second.
                    float xSpeed = MAX_X_SPEED * ((float)rand.NextDouble() - 0.5f) * 2;
                    // Spans -225 to just under 75, so three quarters of the drops get a negative
                    // vertical speed.
                    float ySpeed = MAX_Y_SPEED * ((float)rand.NextDouble() - 0.75f) * 2;

                    drop.Speed(xSpeed, ySpeed);
                    drop.Move(x, y);

                    drops.AddLast(drop);
                }

                foreach (BloodDrop drop in drops)
                {
                    drop.Update(gameTime);
                }


                // The countdown drops after spawning, so spawning lags one frame behind real time.
                timeLeft -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            else if (timeLeft > -BLOOD_RAIN_LENGTH)
            {
                foreach (BloodDrop drop in drops)
                {
                    drop.Update(gameTime);
                }
                // Once the countdown passes -BLOOD_RAIN_LENGTH, Update stops advancing drops, but
                // Draw still shows them.
                timeLeft -= (float)gameTime.ElapsedGameTime.TotalSeconds; 
            }
        }

        public void Draw()
        {
            sb.Begin();
            foreach (BloodDrop drop in drops)
            {
                drop.Draw();
            }
            sb.End();
        }
    }
}
