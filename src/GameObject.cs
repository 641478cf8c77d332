using System;
using System.Linq;
using Microsoft.Xna.Framework;
using TheDefender2.Scenes;
using TheDefender2.Tiles.PlaceableObjects;

namespace TheDefender2
{
    /// <summary>
    /// Moving tile whose velocity is kept both as a magnitude (Speed) with a Direction and as a
    /// vector. Every setter keeps the two forms in step.
    /// </summary>
    public abstract class GameObject : Tile, Timeable
    {
        #region Properties

        private float direction;
        private Vector2 speed = Vector2.Zero;
        private float speedValue;

        /// <summary>
        /// Direction of the speed
        /// </summary>
        public float Direction
        {
            get { return direction; }
            set
            {
                direction = value;
                // Reapplies the current magnitude so the vector is rebuilt along the new
                // direction.
                Speed = Speed;
                OnDirectionChange();
            }
        }

        /// <summary>
        /// Invoked when <see cref="Direction"/> or <see cref="SpeedVector"/> changes
        /// </summary>
        protected virtual void OnDirectionChange()
        {
        }

        /// <summary>
        /// Amount of the speed
        /// </summary>
        public float Speed
        {
            get { return speedValue; }
            set
            {
                speedValue = value;
                // Direction is measured clockwise from straight up on screen, where Y grows
                // downward. Direction 0 with Speed 3 gives (0, -3), and Direction π/2 gives (3,
                // 0). A negative Speed points the opposite way.
                speed = new Vector2((float)Math.Cos(MathHelper.PiOver2 - Direction) * Speed,
                                            -(float)Math.Sin(MathHelper.PiOver2 - Direction) * Speed);
            }
        }

        /// <summary>
        /// Returns SpeedVector ({0, 0} if this <see cref="GameObject"/> is stationary)
        /// Setting it to Vector2.Zero makes <see cref="GameObject"/> become stationary.
        /// </summary>
        public Vector2 SpeedVector
        {
            get 
            {
                return speed;
            }
            set
            {
                speed = value;
                speedValue = speed.Length ();    
                // Assigning Direction rebuilds the vector from length and angle and already raises
                // OnDirectionChange. One SpeedVector assignment therefore runs overrides twice, so
                // they must tolerate that.
                Direction = HelpFunctions.Angle (Vector2.Zero, SpeedVector);
                OnDirectionChange ();
            }
        }

        private float gravity;
        /// <summary>
        /// Gravity that pulls the <see cref="GameObject"/> down
        /// </summary>
        public float Gravity
        {
            get { return gravity; }
            set { gravity = value; }
        }

        private float friction;
        /// <summary>
        /// Drag force that slows the <see cref="GameObject"/> down
        /// </summary>
        public float Friction
        {
            get { return friction; }
            set { friction = value; }
        }

        #endregion

        /// <summary>
        /// Creates a new instance of the <see cref="GameObject"/> class
        /// </summary>
        /// <param name="scene">The <see cref="Scene"/> where the <see cref="GameObject"/> belongs</param>
        /// <param name="position">Initial position of the <see cref="GameObject"/></param>
        public GameObject(Scene scene, Vector2 position)
            : base(scene, position)
        {
        }

        public override void Update(GameTime gameTime)
        {
            // adjusting speed with gravity
            if (Gravity > 0)
            {
                // Gravity is added once per Update call, not scaled by elapsed time, and zero or
                // negative values are ignored.
                SpeedVector = new Vector2(SpeedVector.X, SpeedVector.Y + Gravity);
            }

            // moving the object
            if (Speed != 0)
            {
                if (Friction > 0)
                {
                    // Shrinks the magnitude toward zero without crossing it and keeps its sign.
                    // Speed 5 with Friction 2 becomes 3, Speed 1 becomes 0, and Speed -5 becomes
                    // -3. The vector is rebuilt along Direction.
                    Speed = Math.Max(0, Math.Abs(Speed) - Friction) * Math.Sign(Speed);
                }
                Position = new Vector2(Position.X + SpeedVector.X,
                                       Position.Y + SpeedVector.Y);
            }

            base.Update(gameTime);
        }

        public virtual void OnTimerSignal(Timer timer)
        {
        }

        private Castle castle;
        /// <summary>
        /// This property has a value only when CheckOnGround is called.
        /// This is the castle that is on the ground.
        /// </summary>
        public Castle Castle
        {
            get { return castle; }
            private set { castle = value; }
        }

        /// <summary>
        /// Uses <see cref="GameObject.Position"/> in this <see cref="GameObject"/>
        /// </summary>
        /// <returns>A value describing is the object standing on ground or not</returns>
        public bool CheckOnGround()
        {
            return CheckOnGround(Position);
        }

        /// <summary>
        /// Checks is the <see cref="GameObject"/> on ground or not
        /// </summary>
        /// <param name="pos">Position to check (the game object could be exactly at another position)</param>
        /// <returns>Boolean value describing is the <see cref="GameObject"/> standing on ground.</returns>
        public bool CheckOnGround(Vector2 pos)
        {
            // Overwrites the Castle property on every call. A castle still being positioned does
            // not count as ground.
            castle = (Castle)Scene.CollisionPoint (pos, typeof(Castle), this);
            if (castle != null)
            if (castle.Positioning)
                castle = null;
            bool onCastle = false;
            bool onInvisibleCastle = false;
            // Sentinel depth so the depth comparison fails when no castle is under the point.
            int castleDepth = 100000;

            if (castle != null)
                castleDepth = castle.DepthValue;

            if (this is Castle) // find other castles
            {
                // A castle never stands on another by depth. Instead it looks for a settled castle
                // directly beneath it.
                castleDepth = DepthValue;

                castle = null;
                foreach (Castle c in Scene.GetEntities(typeof(Castle)))
                {
                    if (c.Positioning == false)
                    {
                        // Requires exactly the same X, strictly below, and less than 500 units
                        // further down.
                        if (c.Position.X == pos.X && c.Position.Y > pos.Y && c.Position.Y - pos.Y < 500 && c != this)
                        {
                            castle = c;
                            break;
                        }
                    }
                }

                if (castle != null)
                {
                    onCastle = true;
                }

                // Casts Scene to BattleScene, so this throws InvalidCastException outside a battle
                // scene.
                if (((Castle)this).StandLevel > ((BattleScene)Scene).GROUND_LEVEL)
                {
                    onInvisibleCastle = true;
                }
            }

            // Ground is at or below GROUND_LEVEL. A non-castle deeper than the castle it touches
            // also stands. A castle whose StandLevel exceeds GROUND_LEVEL never does.
            return ((pos.Y >= ((BattleScene)Scene).GROUND_LEVEL) || DepthValue > castleDepth || onCastle) && !onInvisibleCastle;
        }
    }
}
