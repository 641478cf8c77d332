/*
 * A placeable stair made of two linked tiles. The public constructor builds the bottom piece,
 * which creates a top piece on frame 1 that has no cursor and is never positioned by the player.
 * While placing, the bottom finds the nearest placed castle above it and stands on the castle
 * below or on the ground, and it moves the top piece to the upper castle's stand level.
 * PositionPossible keeps both pieces inside the castles' horizontal bounds and clear of other
 * stairs. Destroying the bottom piece also destroys the top.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TheDefender2.Tiles.PlaceableObjects
{
    public class Stair : Placeable
    {
        #region properties
        /// <summary>
        /// The stair, that this stair leads to.
        /// </summary>
        public Stair Passage
        {
            get { return this.passage; }
            private set { this.passage = value; }
        }

        public Castle AttachCastle { get => attachCastle; set => attachCastle = value; }
        #endregion


        #region construction
        /// <summary>
        /// Creates a new stair. Creates another one, at the same position, too. This functions as a pair to this one.
        /// </summary>
        /// <param name="scene">The scene to create this stair on.</param>
        /// <param name="position">The position to place it at.</param>
        /// <param name="owner">The player that has got this stair.</param>
        public Stair(Scenes.BattleScene scene, Vector2 position, Player owner)
            : this(scene, position, owner, true)
        {
        }

        /// <summary>
        /// createPair is false for the top piece, so it does not build a pair of its own, which
        /// would recurse without end.
        /// </summary>
        private Stair(Scenes.BattleScene scene, Vector2 position, Player owner, bool createPair)
            : base(scene, position, owner)
        {
            this.Sprite = this.SpriteLibrary.Get("Stair");

            // X snaps to points 75 + 150k; Y is not snapped, because Update sets it from the
            // cursor and the castles.
            this.xJump = 150;
            this.xJumpOffset = -75;
            this.yJump = 0;

            this.FrameIndex = 0;

            if (createPair)
            {
                this.stairTop = new Stair(this.BattleScene, this.Position, this.Owner, false);
                this.stairTop.FrameIndex = 1;
                // Without a cursor and with Positioning off, the top piece skips all placing
                // logic, and only the bottom reads input.
                this.stairTop.VirtualMouse.Destroy();
                this.stairTop.Positioning = false;
                // Each piece's Passage points to the other.
                this.stairTop.passage = this;
                this.passage = this.stairTop;
            }
        }
        #endregion

        protected override void OnDestroyed()
        {
            // Only the bottom piece holds stairTop, so destroying the top piece alone leaves the
            // bottom in place.
            if (this.stairTop != null)
            {
                this.stairTop.Destroy();
            }
            base.OnDestroyed();
        }

        #region update
        private Castle attachCastle;
        private Castle groundCastle;
        private Stair passage;
        private Stair stairTop;

        public override void Update(GameTime gameTime)
        {
            if (this.Positioning)
            {
                this.Position = new Vector2(this.Position.X, this.VirtualMouse.Position.Y);

                // Search attach castle.
                this.attachCastle = (Castle)this.Scene.FirstEncounter(this.Position, Directions.Up, typeof(Castle), x => { return !((Castle)x).Positioning; });

                // Castles still being positioned are skipped by both searches. Without a castle
                // above, the bottom keeps the cursor's Y.
                if (this.attachCastle != null)
                {
                    // Search ground castle.
                    this.groundCastle = (Castle)this.Scene.FirstEncounter(this.Position, Directions.Down, typeof(Castle), x => { return !((Castle)x).Positioning; });

                    // Go to castle standLevel.
                    if (this.groundCastle != null)
                        this.Position = new Vector2(this.Position.X, this.groundCastle.StandLevel);
                    else
                        this.Position = new Vector2(this.Position.X, BattleScene.GROUND_LEVEL);

                    // Depth values: the bottom sits 2 below the upper castle and the top sits 150
                    // above it.
                    this.DepthValue = this.attachCastle.DepthValue - 2;

                    if (this.stairTop != null)
                    {
                        this.stairTop.Visible = true;
                        // Search attach castle.
                        this.stairTop.AttachCastle = this.attachCastle;

                        this.stairTop.Position = new Vector2(this.Position.X, this.attachCastle.StandLevel);
                        this.stairTop.DepthValue = this.attachCastle.DepthValue + 150;
                        this.stairTop.Blending = this.Blending;
                    }
                }
                else
                {
                    this.stairTop.Visible = false;
                }
            }
            base.Update(gameTime);
        }

        protected override bool PositionPossible()
        {
            if (this.attachCastle != null)
            {
                // Both limits use the castle's left edge in scene coordinates (Position.X minus
                // origin plus bounding box Left) and its right edge, pulled in by 70. Each unit of
                // CollidesLeft or CollidesRight widens the range by 100. Example: X 1000, origin
                // 225, Left 0 and CollidesLeft 0 give a minimum of 845.
                if (this.Position.X < this.attachCastle.Position.X
                    - this.attachCastle.Sprite.GetOrigin(this.attachCastle.SpriteEffect).X + this.attachCastle.Sprite.GetBoundingBox(0).Left + 70
                    - this.attachCastle.CollidesLeft * 100
                || this.Position.X > this.attachCastle.Position.X
                        - this.attachCastle.Sprite.GetOrigin(this.attachCastle.SpriteEffect).X + this.attachCastle.Sprite.GetBoundingBox(0).Right - 70
                        + this.attachCastle.CollidesRight * 100)
                { return false; }
                else if (this.CollidesWithStair())
                { return false; }
                else if (this.groundCastle != null)
                {
                    // Repeats the check using the lower castle's position and Collides counts
                    // together with the upper castle's sprite measurements.
                    if (this.Position.X < this.groundCastle.Position.X
                        - this.attachCastle.Sprite.GetOrigin(this.attachCastle.SpriteEffect).X + this.attachCastle.Sprite.GetBoundingBox(0).Left + 70
                        - this.groundCastle.CollidesLeft * 100
                    || this.Position.X > this.groundCastle.Position.X
                        - this.attachCastle.Sprite.GetOrigin(this.attachCastle.SpriteEffect).X + this.attachCastle.Sprite.GetBoundingBox(0).Right - 70
                        + this.groundCastle.CollidesRight * 100)
                    {
                        return false;
                    }
                }

                // The top piece must also be clear of other stairs at the upper level.
                if (this.stairTop != null)
                {
                    if (this.stairTop.CollidesWithStair())
                    {
                        return false;
                    }
                }
            }
            else
                return false;

            return true;
        }

        /// <summary>
        /// Looks for any other stair at two points 43 units to the left and right of this stair,
        /// with Y reduced by 5. The Nearest call only skips the probes when no other stair exists.
        /// </summary>
        private bool CollidesWithStair()
        {
            Tile nearest = this.Scene.Nearest(this.Position, typeof(Stair), this);
            if (nearest != null)
            {
                if (this.Scene.CollisionPoint(this.Position - new Vector2(43, 5), typeof(Stair), this) != null
                    || this.Scene.CollisionPoint(this.Position - new Vector2(-43, 5), typeof(Stair), this) != null)
                {
                    return true;
                }
            }

            return false;
        }

        protected override void PositionFinished()
        {
            // Placeable sets White and alpha 1 before calling this, so the top piece becomes
            // opaque and untinted too.
            this.stairTop.Blending = this.Blending;
            this.stairTop.Alpha = this.Alpha;
        }
        #endregion
    }
}
