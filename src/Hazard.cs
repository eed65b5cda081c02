/*
 * Base for moving obstacles. Each one keeps its bounding box in bb, moves by elapsed time, tests
 * overlap with the player and draws itself.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace lantavia.experimental.MidnightEvader
{
    abstract class Hazard
    {
        public enum HazardType
        {
            FromRight = 1,
            FromTop   = 2,
        };
        

        public Rectangle bb;

        public abstract void Move(double seconds);

        public abstract void Move(GameTime gameTime);

        public abstract bool Collides(Player player);

        public abstract void Draw(SpriteBatch sb);
    }
}
