/*
 * Simulates and draws the player figure. Each frame, Move reads the keyboard and applies jumping,
 * sliding, horizontal acceleration, gravity and drag, then clamps the figure to the screen and
 * floor. The figure is either standing or sliding, and each shape has its own collision box and
 * draw rectangle. StartSlide and EndSlide swap between the two shapes and shift the position so
 * the figure stays in place. A computed PlayerState combines direction with air, slide, standing
 * and running flags, and it drives both the drag choice and the texture Draw picks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace lantavia.experimental.MidnightEvader {

    class Player {

        [Flags]
        public enum PlayerState {
            Null		= 0,
            InAir		= (1 << 0),
            Sliding		= (1 << 1),
            Running		= (1 << 2),
            MomentumLeft = (1 << 4),
            MomentumRight = (1 << 5),
			Grounded	= (1 << 6),

			JumpingLeft	= (InAir | MomentumLeft),
			JumpingRight = (InAir | MomentumRight),
            SlidingLeft = (Sliding | MomentumLeft),
            SlidingRight = (Sliding | MomentumRight),
            StoppingLeft = (Grounded | MomentumLeft),
            StoppingRight = (Grounded | MomentumRight),
            RunningLeft = Running | MomentumLeft | Grounded,
            RunningRight = Running | MomentumRight | Grounded,
			NSTATES = RunningRight + 1
			
		}

        /// <summary>
        /// Direction comes from the sign of xSpeed, or from lastDirection when xSpeed is zero. Then
        /// exactly one of InAir, Sliding or Grounded is set, and Running is added when standing
        /// while holding toward that direction. For example, xSpeed -50 with left held gives
        /// RunningLeft, and releasing the key gives StoppingLeft.
        /// </summary>
        private PlayerState state {
            get {
                PlayerState ps = PlayerState.Null;
                bool goingRight = xSpeed > 0;
                if(xSpeed == 0) {
                    goingRight = lastDirection;
                }
                ps |= (goingRight ? PlayerState.MomentumRight : PlayerState.MomentumLeft);
                if(!grounded) {
                    ps |= PlayerState.InAir;
                } else if(sliding) {
                    ps |= PlayerState.Sliding;
                } else {
                    ps |= PlayerState.Grounded;
                    if((pressedLeft && !goingRight) || (pressedRight && goingRight)) {
                        ps |= PlayerState.Running;
                    }
                }
                return ps;
            }
        }

        public const int PLAYER_WIDTH = 32;
        public const int PLAYER_HEIGHT = 48;
        public const float AIR_RESISTANCE = 4f;
        public const float FRICTION = 3f;
        public const float PLAYER_X_AXX = 1800f;
        public const float GRAVITY = 2000f;
        public const float SLIDE_SPEED = 500f;
        public const float JUMP_SPEED = 800f;

        private float _x; //within-world coordinates, not pixel coordinates.
        private float _y; //within-world coordinates, not pixel coordinates.

        /// <summary>
        /// Setting x or y also moves the collision box in world units and the draw rectangle scaled
        /// by PIX_SCALE. Position changes therefore go through these properties to keep all three
        /// in step.
        /// </summary>
        private float x {
            get { return _x; }
            set {
                _x = value;
                bb.X = (int)_x;
                drawDest.X = (int)(_x * MidnightEvader.PIX_SCALE);
            }
        }

        private float y {
            get { return _y; }
            set {
                _y = value;
                bb.Y = (int)_y;
                drawDest.Y = (int)(_y * MidnightEvader.PIX_SCALE);
            }
        }
        private float initialX, initialY;
        private float xSpeed, ySpeed;
        private bool mIsDead;

        private SpriteBatch sb;
        private Dictionary<int, Texture2D> textures;

        public Rectangle bb;
        private Rectangle standingBB;
        private Rectangle slidingBB;

        private Rectangle drawDest;
        private Rectangle standingDD;
        private Rectangle slidingDD;

        private bool grounded;
        private bool pressedLeft, pressedRight;
        private bool sliding;
        bool lastDirection = true;
        
        public bool isDead
        {
            get { return mIsDead; }
            set { mIsDead = value; }
        }

        public Player()
            : this(0, 224) {
        }

        public Player(float x, float y) {
            this.initialX = x;
            this.initialY = y;
            this.x = x;
            this.y = y;

            // The sliding shape is the standing one turned on its side: PLAYER_HEIGHT wide and
            // PLAYER_WIDTH tall. The draw rectangles follow the same swap at pixel scale.
            standingBB = new Rectangle((int)(this.x), (int)(this.y),
            PLAYER_WIDTH, PLAYER_HEIGHT);
            slidingBB = new Rectangle((int)(this.x), (int)(this.y),
            PLAYER_HEIGHT, PLAYER_WIDTH);

            standingDD = new Rectangle((int)(this.x), (int)(this.y),
            (int)(PLAYER_WIDTH * MidnightEvader.PIX_SCALE),
            (int)(PLAYER_HEIGHT * MidnightEvader.PIX_SCALE));
            slidingDD = new Rectangle((int)(this.x), (int)(this.y),
            (int)(PLAYER_HEIGHT * MidnightEvader.PIX_SCALE),
            (int)(PLAYER_WIDTH * MidnightEvader.PIX_SCALE));

            bb = standingBB;
            drawDest = standingDD;

            textures = new Dictionary<int, Texture2D>();
        }

        public void Reset() {
            // The slide is ended first so the box and draw rectangle return to the standing shape
            // before the position is reset.
            if(sliding) {
                this.EndSlide();
            }
            this.x = this.initialX;
            this.y = this.initialY;
            this.ySpeed = 0;
            this.xSpeed = 0;

            this.grounded = false;
            this.pressedLeft = false;
            this.pressedRight = false;
            this.sliding = false;

            lastDirection = true;

            isDead = false;
        }

        public void LoadContent(Game game) {
            sb = new SpriteBatch(game.GraphicsDevice);
            
            // Every state the getter can produce has a texture here, because Draw looks the
            // texture up by the state's integer value. A state with no entry would make that
            // dictionary lookup throw.
            textures[(int)PlayerState.JumpingLeft] = game.Content.Load<Texture2D>("hrm_run_left");
            textures[(int)PlayerState.JumpingRight] = game.Content.Load<Texture2D>("hrm_run_rijt");

            textures[(int)(PlayerState.Sliding | PlayerState.MomentumLeft)] = game.Content.Load<Texture2D>("hrm_sli_left");
            textures[(int)(PlayerState.Sliding | PlayerState.MomentumRight)] = game.Content.Load<Texture2D>("hrm_sli_rijt");
            textures[(int)PlayerState.StoppingLeft] = game.Content.Load<Texture2D>("hrm_run_left");
            textures[(int)PlayerState.StoppingRight] = game.Content.Load<Texture2D>("hrm_run_rijt");
            textures[(int)PlayerState.RunningLeft] = game.Content.Load<Texture2D>("hrm_run_left");
            textures[(int)PlayerState.RunningRight] = game.Content.Load<Texture2D>("hrm_run_rijt");
        }

        internal void Move(GameTime gameTime) {
            pressedLeft = Keyboard.GetState().GetPressedKeys().Contains(Keys.A)
                        || Keyboard.GetState().GetPressedKeys().Contains(Keys.Left);
            pressedRight = Keyboard.GetState().GetPressedKeys().Contains(Keys.D)
                        || Keyboard.GetState().GetPressedKeys().Contains(Keys.Right);

            // Screen y grows downward, so a jump sets a negative ySpeed. A jump is only allowed
            // from the ground and not while sliding.
            if (Keyboard.GetState().GetPressedKeys().Contains(Keys.W) || Keyboard.GetState().GetPressedKeys().Contains(Keys.Up)) {
                if (grounded && !sliding) {
                    this.ySpeed = -JUMP_SPEED;
                    this.grounded = false;
                }
            } else if (grounded == false && ySpeed < 0) {
                ySpeed = Math.Min(0, (ySpeed) - ((ySpeed * ((float)gameTime.ElapsedGameTime.TotalSeconds))
                    * AIR_RESISTANCE) * MidnightEvader.PIX_SCALE);
            }

            if ((Keyboard.GetState().GetPressedKeys().Contains(Keys.S) || Keyboard.GetState().GetPressedKeys().Contains(Keys.Down))
                && grounded) {	//if kb.s is pressed, and player is on the ground
                if (!sliding) {//if player was not already sliding
                    this.StartSlide();
                } else {
                    //unless already sliding, then the slide is moved to the other side.
                    if (state == PlayerState.SlidingLeft && pressedRight && !pressedLeft) {
                        this.x += 16;
                        xSpeed = SLIDE_SPEED;
                    } else if (state == PlayerState.SlidingRight && !pressedRight && pressedLeft) {
                        this.x -= 16;
                        xSpeed = -SLIDE_SPEED;
                    }
                }
                // The slide speed is restored every frame from the current direction, so the drag
                // applied later in the frame never slows a slide across frames.
                if (state == PlayerState.SlidingLeft) {
                    xSpeed = -SLIDE_SPEED;
                } else if (state == PlayerState.SlidingRight) {
                    xSpeed = SLIDE_SPEED;
                }
            } else {
                // Releasing down ends a slide, and that frame gets no key acceleration.
                if (sliding) {
                    this.EndSlide();
                } else {
                    if (pressedLeft) {
                        xSpeed -= PLAYER_X_AXX * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    } else if (pressedRight) {
                        xSpeed += PLAYER_X_AXX * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    }
                }
            }

            // Gravity applies only while airborne. grounded becomes true again only through the
            // floor clamp below.
            if (!grounded) {
                ySpeed += GRAVITY * ((float)gameTime.ElapsedGameTime.TotalSeconds);
            }

            float airResistance = AIR_RESISTANCE;
            // Standing without holding toward the motion adds FRICTION to AIR_RESISTANCE. At
            // xSpeed 300 with 1/60 s frames, drag removes 35 per frame instead of 20.
            if (state == PlayerState.StoppingLeft || state == PlayerState.StoppingRight) {
                airResistance += FRICTION;
            }

            // Drag grows with speed, so a held direction settles where acceleration equals drag:
            // 1800 = 4 × v gives a running speed near 450 units per second.
            xSpeed -= xSpeed * ((float)gameTime.ElapsedGameTime.TotalSeconds) * airResistance;

            x += xSpeed * ((float)gameTime.ElapsedGameTime.TotalSeconds);
            y += ySpeed * ((float)gameTime.ElapsedGameTime.TotalSeconds);//the x/y speed is multiplied by the
            //elapsed time, updating the values to their new positions.

            if(bb.Left < 0) {
	            // Hitting a side edge puts the box back inside the screen and zeroes the
	            // horizontal speed.
	            x = 0;
	            xSpeed = 0;
            } else if(bb.Right > MidnightEvader.SCREEN_WIDTH) {
	            x = MidnightEvader.SCREEN_WIDTH-bb.Width;
	            xSpeed = 0;
            }
            // Landing puts the box bottom exactly on FLOOR_LEVEL and stops the fall. This is the
            // only place grounded becomes true.
            if(bb.Bottom > MidnightEvader.FLOOR_LEVEL) {
	            y = MidnightEvader.FLOOR_LEVEL-bb.Height;
	            ySpeed = 0;
	            grounded = true;
            }

		// lastDirection keeps the last nonzero direction, so the state and texture keep facing
		// that way once the player stops.
		if(xSpeed > 0) {
			lastDirection = true;
		} else if(xSpeed < 0) {
			lastDirection = false;
            }
        }

        /// <summary>
        /// The direction comes from the held key, or else from the running or stopping state. A
        /// left slide moves x back 16 because the sliding box is 16 wider (48 against 32), which
        /// keeps the right edge in place.
        /// </summary>
        private void StartSlide() {
            if(Keyboard.GetState().GetPressedKeys().Contains(Keys.A)
            || Keyboard.GetState().GetPressedKeys().Contains(Keys.Left)) {
                this.x -= 16;
                this.xSpeed = -SLIDE_SPEED;
		} else if(Keyboard.GetState().GetPressedKeys().Contains(Keys.D)
		||        Keyboard.GetState().GetPressedKeys().Contains(Keys.Right)) {
			    this.xSpeed = SLIDE_SPEED;
		} else if(state == PlayerState.RunningLeft || state == PlayerState.StoppingLeft) {
			    this.x -= 16;
			    this.xSpeed = -SLIDE_SPEED;
		} else {
			    this.xSpeed = SLIDE_SPEED;
		}

            //change bb and DrawDest - rotate them both 90* about the bb's center
            sliding = true;
            bb = slidingBB;
            drawDest = slidingDD;
            // Lowering by 16 keeps the feet on the floor, since the sliding box is 16 shorter.
            this.y += 16;
        }

        private void EndSlide() {
            // State is read while sliding is still true, because after clearing it the getter
            // would no longer report a slide. This undoes the left shift StartSlide made.
            if(state == PlayerState.SlidingLeft) {
              this.x += 16;
            }

            sliding = false;
            bb = standingBB;
            drawDest = standingDD;
            this.y -= 16;
            // Leaving a slide keeps its direction at half SLIDE_SPEED, 250 units per second. A
            // zero xSpeed counts as left.
            if(xSpeed > 0) {
                xSpeed = SLIDE_SPEED/2;
            } else {
                xSpeed = -SLIDE_SPEED/2;
            }
        }

        internal void Draw() {
            sb.Begin();
            sb.Draw(textures[(int)(state)], drawDest, Color.White);
            sb.End();
        }
    }
}
