using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles.PlaceableObjects
{
    /// <summary>
    /// Represents a castle which serves as a base of defense.
    /// </summary>
    public class Castle : Placeable
    {
        /// <summary>
        /// For updating the clipping rectangle.
        /// </summary>
        private Vector2 lastPosition;
        /// <summary>
        /// Stores the tile which draws the top of the castle. It will be null until the castle is placed.
        /// </summary>
        private CastleTop top;
        /// <summary>
        /// The height on which a unit will stand on this castle.
        /// </summary>
        private float standLevel;

        /// <summary>
        /// The clipping rectangle of this castle. It determines which area of the texture is drawn.
        /// </summary>
        private Rectangle clipping;

        /// <summary>
        /// Stores wether there is a castle to the left of this one.
        /// </summary>
        private bool collidesLeft;
        /// <summary>
        /// Stores wether there is a castle to the right of this one.
        /// </summary>
        private bool collidesRight;
        /// <summary>
        /// The area on which a unit will stand when it is located on on this castle.
        /// </summary>
        private Rectangle unitStandArea;

        /// <summary>
        /// Determines wether the stand area of this castle should be drawn.
        /// </summary>
        private bool drawStandArea = true;

        /// <summary>
        /// The height at which a unit will stand on this castle.
        /// </summary>
        public float StandLevel
        {
            get { return standLevel; }
            private set { standLevel = value; }
        }
        /// <summary>
        /// Determines wether the stand area of the castle should be drawn.
        /// </summary>
        public bool DrawStandArea
        {
            get { return drawStandArea; }
            set { drawStandArea = value; }
        }
        /// <summary>
        /// Determines wether there is a castle on the left.
        /// </summary>
        public int CollidesLeft
        {
            get
            {
                if (collidesLeft) { return 1; }
                else { return 0; }
            }
        }
        /// <summary>
        /// Determines wether there is a castle on the right.
        /// </summary>
        public int CollidesRight
        {
            get
            {
                if (collidesRight) { return 1; }
                else { return 0; }
            }
        }
        /// <summary>
        /// The area on which a unit will stand. Will be relative to the world.
        /// </summary>
        public Rectangle UnitStandArea
        {
            get { return unitStandArea; }
            private set { unitStandArea = value; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="scene">The scene to which this tiles belongs to.</param>
        /// <param name="position">The position of the castle.</param>
        /// <param name="owner">The player who owns the castle.</param>
        public Castle(BattleScene scene, Vector2 position, Player owner)
            : base(scene, position, owner)
        {
            Sprite = SpriteLibrary.Get("Castle");

            // Castles snap to a 300 px horizontal grid, the same spacing UpdateClipping uses to
            // find neighbours. yJump is 0, so Update sets the height instead.
            xJump = 300f;
            xJumpOffset = 250f;

            yJump = 0f;
            yJumpOffset = -100f;

            lastPosition = Position;

            UpdateStandLevel();
            UpdateClipping();
        }

        /// <summary>
        /// Updates the clipping rectangle of this castle and the frame of its top
        /// depending on the neighbouring castles.
        /// </summary>
        public void UpdateClipping()
        {
            // Default texture window: 50,50,500,500. Each neighbour trims 100 px so adjacent walls
            // do not overlap. With both neighbours this gives X 150, W 300.
            int X = 50, Y = 50, W = 500, H = 500;

            if (top != null)
            {
                top.FrameIndex = 0;
            }

            collidesLeft = false;
            collidesRight = false;

            foreach (Castle c in Scene.GetEntities(typeof(Castle)))
            {
                // A neighbour must sit exactly 300 px away at the same height. Destroyed castles
                // are ignored so their side opens up again.
                if (c.Position.X == Position.X - 300f && c.Position.Y == Position.Y && !c.IsDestroyed)
                {
                    collidesLeft = true;
                }
                else if (c.Position.X == Position.X + 300f && c.Position.Y == Position.Y && !c.IsDestroyed)
                {
                    collidesRight = true;
                }
            }

            if (collidesLeft)
            {
                X += 100;
                W -= 100;
                if (top != null)
                {
                    top.FrameIndex = 1;
                }
            }

            if (collidesRight)
            {
                W -= 100;
                if (top != null)
                {
                    top.FrameIndex = 2;
                }
            }

            // Top frames: 0 alone, 1 left neighbour, 2 right neighbour, 3 both. This check must
            // come after the single-side ones because it overrides them.
            if (collidesLeft && collidesRight)
            {
                if (top != null)
                {
                    top.FrameIndex = 3;
                }
            }

            clipping = new Rectangle(X, Y, W, H);

            // Units stand on a 300 by 35 strip, starting 100 px right of Position.X at the
            // bounding box top.
            UnitStandArea = new Rectangle((int)Position.X + 100, BoundingBox.Top, 300, 35);
        }

        /// <summary>
        /// Called when the tile is destroyed.
        /// </summary>
        protected override void OnDestroyed()
        {
            // Every castle re-evaluates its neighbours so the ones beside this castle get their
            // walls back.
            foreach (Castle c in Scene.GetEntities(typeof(Castle)))
            {
                c.UpdateClipping();
            }

            base.OnDestroyed();
        }

        /// <summary>
        /// Updates the castle.
        /// </summary>
        /// <param name="gameTime">Time passed since the last call of Update.</param>
        public override void Update(GameTime gameTime)
        {
            if (Positioning)
            {
                // While positioning, height follows the cursor. The castle stacks on the first
                // placed castle below the cursor, otherwise it sits on ground level. Castles still
                // being positioned, this one included, are skipped.
                Position = new Vector2(Position.X, VirtualMouse.Position.Y);
                Castle c = (Castle)Scene.FirstEncounter(VirtualMouse.Position, Directions.Down, typeof(Castle), x => !((Castle)x).Positioning);
                if (c != null)
                {
                    Position = new Vector2(Position.X, c.StandLevel);
                }
                else
                {
                    Position = new Vector2(Position.X, BattleScene.GROUND_LEVEL);
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Updates the castle at the end of the frame.
        /// </summary>
        /// <param name="gameTime">Time passed since the last call of Update.</param>
        public override void UpdateEnd(GameTime gameTime)
        {
            base.UpdateEnd(gameTime);

            if (Positioning)
            {
                if (Position.X != lastPosition.X || Position.Y != lastPosition.Y)
                {
                    // Depth is derived from height. Depth and all castles' clipping are recomputed
                    // only when this castle actually moved, to avoid rescanning every castle each
                    // frame.
                    DepthValue = BattleScene.GROUND_LEVEL + 60 - (int)(Position.Y - Sprite.GetOrigin(SpriteEffect).Y + 50) - 1;
                    foreach (Castle c in Scene.GetEntities(typeof(Castle)))
                    {
                        c.UpdateClipping();
                    }
                }
                lastPosition = Position;
            }

            // Runs every frame, also after placement, so stacked castles and units see the current
            // stand level.
            UpdateStandLevel();
        }

        /// <summary>
        /// Called when the position is already set. Determines wether the player could
        /// set it there finally.
        /// </summary>
        /// <returns>True if position possible, false otherwise.</returns>
        protected override bool PositionPossible()
        {
            // Allowed area: Y strictly between 400 and GROUND_LEVEL + 160, X above 250 and at most
            // 2750.
            bool possible = CheckOnGround() && Position.Y > 400 && Position.Y < BattleScene.GROUND_LEVEL + 160 && Position.X <= 2750 && Position.X > 250;

            foreach (Castle c in Scene.GetEntities(typeof(Castle)))
            {
                // A castle half a grid step (150 px) away at the same height blocks placement.
                if (Math.Abs(c.Position.X - Position.X) == 150f  && c.Position.Y == Position.Y)
                {
                    possible = false;
                }
                // An occupied spot blocks placement.
                if(c.Position.X == Position.X && c.Position.Y == Position.Y && c != this)
                {
                    possible = false;
                    DepthValue -= 1;
                }
            }

            // Placement is refused if a stair overlaps the clipped body and the castle would not
            // be in front of it.
            Stair s = (Stair)Scene.CollisionRectangle(new Rectangle((int)(Position.X + clipping.X + 50f), 
                (int)(Position.Y - Sprite.GetOrigin(SpriteEffect).Y + Sprite.GetBoundingBox(FrameIndex).Bottom), clipping.Width, Sprite.GetBoundingBox(FrameIndex).Height), typeof(Stair));
            if (s!=null && DepthValue <= s.DepthValue)
            {
                possible = false;
            }

            return possible;
        }

        /// <summary>
        /// Called when the positioning is finished. Creates the top of the castle
        /// and updates the clipping of all castles.
        /// </summary>
        protected override void PositionFinished()
        {
            // The top is created before the clipping pass so UpdateClipping can set its frame. The
            // top shares the castle's raised depth.
            DepthValue += 1;
            top = new CastleTop(BattleScene, Position);
            top.DepthValue = DepthValue;
            foreach (Castle c in Scene.GetEntities(typeof(Castle)))
            {
                c.UpdateClipping();
            }
        }

        /// <summary>
        /// Updates the stand level of this castle.
        /// </summary>
        private void UpdateStandLevel()
        {
            // World Y of the top of the frame-0 bounding box.
            StandLevel = Position.Y - Sprite.GetOrigin(SpriteEffect).Y + Sprite.GetBoundingBox(0).Top;
        }

        /// <summary>
        /// Draws the castle.
        /// </summary>
        /// <param name="gameTime">Time passed since the last call of the drawing method.</param>
        public override void Draw(GameTime gameTime)
        {
            if (Visible)
            {
                // Shifting the origin by the clip offset keeps the trimmed texture in place
                // instead of moving it to Position.
                SpriteBatch.Draw(Sprite.Texture, Position, clipping, Blending, Angle, Sprite.GetOrigin(SpriteEffect) - new Vector2(clipping.X, clipping.Y), Scale, SpriteEffect, Depth);
                if (BattleScene.BuildingInfoVisible && DrawStandArea)
                {
                    SpriteBatch.DrawRectangleFilled(UnitStandArea, new Color(0, 255, 0, 128), Depth * 0.1f);
                }
            }
        }
    }
}
