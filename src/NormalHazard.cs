/*
 * A hazard that moves in a straight line, either down from above the screen or left from its right
 * edge. The constructor turns one lane index into a block-aligned offset and places the hazard
 * just off-screen. Move advances it by speed times seconds and syncs bb, which Collides checks
 * against the player's box.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace lantavia.experimental.MidnightEvader
{
    class NormalHazard : Hazard
    {
        public const int PADDING = 4;
        public const int DOUBLE_PADDING = 8;

        Texture2D texture;
        float x;
        float y;
        bool top;

        float speed = 300f;

        public NormalHazard(Texture2D tex, bool top, int[] extra)
        {
            // Extra entries only log a message and the first element is still used. An empty array
            // throws on extra[0].
            if (extra.Length != 1)
            {
                Console.WriteLine("Hazard extra info was wrooooong");
            }

            if (!top) { speed = 330f; }

            bb = new Rectangle();
            bb.Width = 24;
            bb.Height = 24;

            texture = tex;
            this.top = top;
            if (top)
            {
                // Lane 3 gives x = 3 * 32 + 4 = 100, starting one block above the view.
                x = extra[0] * MidnightEvader.BLOCK_SIDE + PADDING;
                y = -MidnightEvader.BLOCK_SIDE;
            }
            else
            {
                y = extra[0] * MidnightEvader.BLOCK_SIDE + PADDING;
                x = MidnightEvader.SCREEN_WIDTH;
            }
        }

        public override void Move(double seconds)
        {
            if (top)
            {
                y += speed * (float)seconds;
            }
            else
            {
                x -= speed * (float)seconds;
            }

            // bb stays 24 by 24 in unscaled screen units, and its position truncates the float
            // coordinates.
            bb.Location = new Point((int)x, (int)y);
        }

        public override void Move(GameTime gameTime)
        {
            Move(gameTime.ElapsedGameTime.TotalSeconds);
        }

        public override bool Collides(Player player)
        {
            return bb.Intersects(player.bb);
        }

        public override void Draw(SpriteBatch sb)
        {
            // A 32-pixel texture is drawn 24 units wide, the same as bb. At PIX_SCALE 2 that is 48
            // screen pixels.
            sb.Draw(texture, new Rectangle((int)(x * MidnightEvader.PIX_SCALE), (int)(y * MidnightEvader.PIX_SCALE), (int)((texture.Width - DOUBLE_PADDING) * MidnightEvader.PIX_SCALE), (int)((texture.Height - DOUBLE_PADDING) * MidnightEvader.PIX_SCALE)), Color.White);
        }
    }
}
