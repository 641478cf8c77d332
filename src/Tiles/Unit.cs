/*
 * Base class for placeable units that stand on castles and aim at enemies. While being positioned,
 * a unit follows the virtual mouse vertically and snaps onto the placed castle below it.
 * PositionPossible accepts a spot only when both bottom corners of the unit area rest on placed
 * castle stand areas and the area overlaps no placed unit. A looping timer refreshes the target
 * and targetAngle every 10 ticks. Update then turns aimAngle toward targetAngle, flips the sprite
 * to face it and sets aimLocked once they match. Subclasses rebuild their pose in OnAimChange.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles
{
    public abstract class Unit : Placeable
    {
        /// <summary>
        /// Update counts cooldown down by 1 each update until it reaches 0.
        /// </summary>
        protected int cooldownTime = 100, cooldown;
        protected int weaponRange = 500;

        protected Enemy target;
        protected float targetAngle;
        /// <summary>
        /// Offset from Position that targetAngle is measured from; subclasses set it in
        /// OnAimChange.
        /// </summary>
        protected Vector2 weapon;

        protected float aimAngle;
        /// <summary>
        /// Largest turn per update, passed to PointAngleTowardsAngle. The default 0.0175 is about
        /// one degree.
        /// </summary>
        protected float aimSpeed = 0.0175f;

        protected bool aimLocked;

        protected int sizeAreaSize;
        protected int groundOffsetY;

        private Timer updateTargetTimer;

        /// <summary>
        /// A square of side 2 × sizeAreaSize centred on X, with its bottom edge at Position.Y +
        /// groundOffsetY. With sizeAreaSize 50 at (300, 200) and an offset of 0, it is (250, 100,
        /// 100, 100).
        /// </summary>
        public Rectangle UnitArea
        {
            get
            {
                return new Rectangle(
                    (int)(this.Position.X - this.sizeAreaSize),
                    (int)(this.Position.Y + this.groundOffsetY - this.sizeAreaSize * 2),
                    this.sizeAreaSize * 2,
                    this.sizeAreaSize * 2);
            }
        }

        public Unit(BattleScene scene, Vector2 position, Player owner)
            : base(scene, position, owner)
        {
            this.TransparentOnFreeze = true;

            // Units created while shopping start at half their alpha.
            if (BattleScene.Shopping)
            {
                this.Alpha /= 2;
            }

            this.jumpSpeed = 7;
            this.xJump = 100;
            this.yJump = 0;

            // The unit is both the updater and the listener of this timer, so OnTimerSignal below
            // receives a signal every 10 ticks.
            this.updateTargetTimer = new Timer(this, this);
            this.updateTargetTimer.Loop = true;
            this.updateTargetTimer.Start(10);
        }

        public override void Update(GameTime gameTime)
        {
            if (this.cooldown > 0)
            {
                this.cooldown--;
            }

            if (this.Positioning)
            {
                // Only Y comes from the virtual mouse here, shifted by yJumpOffset.
                this.Position = new Vector2(this.Position.X, VirtualMouse.Position.Y + this.yJumpOffset);

                // Finds the first castle below this point that is not itself being positioned and
                // whose stand area spans this X.
                Tile castle = this.Scene.FirstEncounter(this.Position, Directions.Down, typeof(PlaceableObjects.Castle),
                    x => !((PlaceableObjects.Castle)x).Positioning &&
                       this.Position.X >= ((PlaceableObjects.Castle)x).UnitStandArea.Left && this.Position.X <= ((PlaceableObjects.Castle)x).UnitStandArea.Right);

                if (castle != null)
                {
                    // Places the ground point (Position.Y + groundOffsetY) on the top of the
                    // castle's bounding box for its current frame. The unit's depth value is set
                    // one above the castle's.
                    this.Position = new Vector2(this.Position.X, castle.Position.Y - castle.Sprite.GetOrigin(castle.SpriteEffect).Y +
                        castle.Sprite.GetBoundingBox(castle.FrameIndex).Top - this.groundOffsetY);

                    this.DepthValue = castle.DepthValue + 1;
                }
                else
                {
                    // With no castle below, the unit gets a fixed depth value of -15.
                    this.DepthValue = -15;
                }
            }

            base.Update(gameTime);

            // Turning happens after base.Update. OnAimChange runs on each turning step so the
            // subclass pose follows the angle.
            if (this.aimAngle != this.targetAngle)
            {
                this.aimAngle = HelpFunctions.PointAngleTowardsAngle(this.aimAngle, this.targetAngle, this.aimSpeed);

                this.OnAimChange();

                // Angles above π leave the sprite unflipped and all others flip it horizontally.
                // This is the flip that subclasses read as dir.
                if (this.aimAngle > Math.PI)
                {
                    this.SpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.None;
                }
                else
                {
                    this.SpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                }
            }

            // An exact comparison, recomputed every update. Aim counts as locked only when
            // aimAngle equals targetAngle exactly after this update's turn.
            this.aimLocked = this.aimAngle == this.targetAngle;
        }

        private void NewTarget()
        {
            // Picks the nearest enemy with alpha above 0.15, excluding Spitelings. The result is
            // null when none qualify.
            this.target = (Enemy)this.Scene.Nearest(this.Position, typeof(Enemy), enemy => enemy.Alpha > 0.15f && !(enemy is EnemyObjects.Spiteling));
        }

        public override void OnTimerSignal(Timer timer)
        {
            if (timer == this.updateTargetTimer)
            {
                // New target //
                if (this.target != null && !this.target.IsDestroyed)
                {
                    // A live target is kept while it is within weaponRange. A target that is out
                    // of range, destroyed or missing is replaced with the nearest qualifying
                    // enemy.
                    if (Vector2.Distance(this.Position, this.target.Position) > this.weaponRange)
                    {
                        this.NewTarget();
                    }
                }
                else
                {
                    this.NewTarget();
                }

                if (this.target != null)
                {
                    // A newly picked target can still be out of range. In that case it is dropped
                    // and targetAngle keeps its last value until the next signal.
                    if (Vector2.Distance(this.Position, this.target.Position) < this.weaponRange)
                    {
                        this.targetAngle = HelpFunctions.Angle(this.Position + this.weapon, target.Position);
                    }
                    else
                    {
                        this.target = null;
                    }
                }
            }

            base.OnTimerSignal(timer);
        }

        protected override bool PositionPossible()
        {
            // Can only be places around castles //

            bool castleBased = false;

            // For each placed castle whose stand area holds the point one unit inside the
            // bottom-left of UnitArea, the inner loop looks for any placed castle holding the
            // matching bottom-right point. This lets a unit straddle two castles. With
            // sizeAreaSize 50 at X 300, the points checked are x 251 and x 349.
            foreach (PlaceableObjects.Castle castle in this.Scene.GetEntities(typeof(PlaceableObjects.Castle)).Where(x => !((PlaceableObjects.Castle)x).Positioning))
            {
                if (HelpFunctions.ContainsPoint(castle.UnitStandArea, new Vector2(this.Position.X - this.sizeAreaSize + 1, this.Position.Y + this.groundOffsetY + 1)))
                {
                    // Castles on each side //
                    foreach (PlaceableObjects.Castle castle2 in this.Scene.GetEntities(typeof(PlaceableObjects.Castle)).Where(x => !((PlaceableObjects.Castle)x).Positioning))
                    {
                        if (HelpFunctions.ContainsPoint(castle2.UnitStandArea, new Vector2(this.Position.X + this.sizeAreaSize - 1, this.Position.Y + this.groundOffsetY + 1)))
                        {
                            castleBased = true;

                            break;
                        }
                    }
                }
            }

            // Is not eating others //
            if (castleBased)
            {
                // Overlapping any placed unit other than itself rejects the spot.
                // Rectangle.Intersects needs shared area, so edges that only touch still pass.
                foreach (Unit unit in this.Scene.GetEntities(typeof(Unit)))
                {
                    if (unit != this && !unit.Positioning)
                    {
                        if (this.UnitArea.Intersects(unit.UnitArea))
                        {
                            castleBased = false;
                        }
                    }
                }
            }

            return castleBased;
        }
        protected override void PositionFinished()
        {
        }

        public override void Draw(GameTime gameTime)
        {
            if (this.Visible && BattleScene.BuildingInfoVisible)
            {
                Color info = Color.White;

                // Red marks a placed unit, green a valid spot while positioning, and orange an
                // invalid one; all are drawn at alpha 128.
                if (!this.Positioning)
                {
                    info = Color.Red;
                }
                else if (this.PositionPossible())
                {
                    info = Color.Green;
                }
                else
                {
                    info = Color.Orange;
                }

                info.A = 128;

                this.SpriteBatch.DrawRectangleFilled(
                    this.UnitArea,
                    info,
                    this.Depth * 0.1f);

                if (this.Positioning)
                {
                    // The purple weaponRange circle is drawn only while the unit is being placed.
                    this.SpriteBatch.DrawCircle(
                        this.Position,
                        this.weaponRange,
                        HelpFunctions.ChangeAlpha(Color.Purple, 0.25f),
                        this.Depth * 0.09f);
                }
            }

            base.Draw(gameTime);
        }

        protected abstract void OnAimChange();
    }
}
