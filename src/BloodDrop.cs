/*
 * Simulates one falling particle: Move sets its position, Speed its velocity, Update applies
 * constant gravity, and Draw adds it to a SpriteBatch owned by the caller, which must already have
 * begun that batch.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace lantavia.experimental.MidnightEvader {
    class BloodDrop {
        public const float GRAVITY = 600f;
        public const float MAX_FALL_SPEED = 7f;

        Texture2D tex;
        SpriteBatch sb;

        float x;
        float y;
        float xSpeed;
        float ySpeed;

        public BloodDrop(Texture2D tex, SpriteBatch sb) {
            this.tex = tex;
            this.sb = sb;
        }

        public void Speed(float xSpeed, float ySpeed) {
            this.xSpeed = xSpeed;
            this.ySpeed = ySpeed;
        }

        public void Move(float x, float y) {
            this.x = x;
            this.y = y;
        }

        public void Update(GameTime gameTime) {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Only the vertical step per frame is capped, not ySpeed itself. At 1/60 s frames the
            // step reaches 7 once ySpeed passes 420, which is 0.7 s after starting from rest.
            ySpeed += dt * GRAVITY;
            x += xSpeed * dt;
            y += Math.Min(ySpeed * dt, MAX_FALL_SPEED);
        }

        public void Draw() {
            sb.Draw(tex, new Rectangle(
                (int)(x*MidnightEvader.PIX_SCALE),
                (int)(y*MidnightEvader.PIX_SCALE),
                (int)(tex.Width*MidnightEvader.PIX_SCALE),
                (int)(tex.Height*MidnightEvader.PIX_SCALE) ),
            Color.White);
        }
    }
}
