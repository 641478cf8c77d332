/*
 * Base for objects a player buys and then places with a virtual cursor. While Positioning, each
 * Update snaps a target to a grid set by xJump, yJump and their offsets, and moves toward it. It
 * then asks the subclass whether the spot is valid and tints the object green or red. The abort
 * input destroys the object and refunds Price. The place input on a valid spot fixes the object,
 * calls PositionFinished, and leaves building mode 10 ticks later. Subclasses set the jump fields
 * and implement PositionPossible and PositionFinished.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace TheDefender2.Tiles
{
    public abstract class Placeable : BrightnessObject
    {
        #region abstract methods
        /// <summary>
        /// Checked every positioning update. The spot is valid only if this is true and every
        /// snapping axis has reached its grid target.
        /// </summary>
        protected abstract bool PositionPossible();
        #endregion


        #region fields
        private Player owner;
        private int price;
        private Cursor virtualMouse;

        /// <summary>
        /// The grid is shifted by these offsets: snapping runs on cursor plus offset, and the
        /// offset is then taken off again.
        /// </summary>
        protected float xJumpOffset;
        protected float yJumpOffset;
        #endregion


        #region properties
        public Player Owner
        {
            get { return owner; }
            private set { owner = value; }
        }

        public int Price
        {
            get { return price; }
            set { price = value; }
        }

        public Cursor VirtualMouse
        {
            get { return virtualMouse; }
            private set { virtualMouse = value; }
        }

        public bool Positioning { get => positioning; protected set => positioning = value; }
        #endregion

        /// <summary>
        /// Grid spacing per axis. 0 leaves that axis unsnapped and unmoved here. Above 0 it snaps;
        /// above 1 the object slides to the grid point, otherwise it jumps there.
        /// </summary>
        protected float xJump = 1.0f;
        protected float yJump = 1.0f;
        protected float jumpSpeed = 1.0f;

        #region construction
        public Placeable(Scenes.BattleScene scene, Vector2 position, Player owner)
            : base(scene, position)
        {
            this.Owner = owner;
            // Disable animation until it is successfully placed.
            this.FrameSpeed = 0;
            // An axis with jump 0 never updates gotoPosition, so it keeps this starting value.
            this.gotoPosition = this.Position;

            // Create virtual mouse that is controlled by the player the same way a real mouse is operated.
            this.virtualMouse = new Cursor(this.BattleScene, this.Owner.Index, false);
            this.virtualMouse.Position = this.Position;

            // Make the placeable transparent, so the player can see what he is placing.
            this.TransparentOnFreeze = false;
            this.Alpha = 0.75f;
        }
        #endregion


        #region positioning
        private Vector2 gotoPosition;
        private float gotoSpeed;
        private bool positionPossible;
        bool positioning = true;

        /// <summary>
        /// Sets the goto position and the goto speed so that it resembles the movement of the virtual mouse.
        /// </summary>
        private void UpdateGotoPosition()
        {
            Vector2 mousePosition = this.VirtualMouse.Position + new Vector2(this.xJumpOffset, this.yJumpOffset);

            // Castles target a point 225 units left of the cursor.
            if (this is PlaceableObjects.Castle)
                mousePosition -= new Vector2(225, 0);

            if (this.xJump > 0)
                this.gotoPosition = new Vector2((int)(mousePosition.X + (this.xJump / 2)) / (int)this.xJump * this.xJump, this.gotoPosition.Y);
            if (this.yJump > 0)
                this.gotoPosition = new Vector2(this.gotoPosition.X, (int)(mousePosition.Y + (this.yJump / 2)) / (int)this.yJump * this.yJump);

            this.gotoPosition -= new Vector2(this.xJumpOffset, this.yJumpOffset);
        }

        protected abstract void PositionFinished();

        /// <summary>
        /// Goes to the nearest x and y value on the placing grid.
        /// </summary>
        public override void Initialize()
        {
            // Snaps straight onto the grid so the object does not slide there from its spawn
            // point. Update and UpdateEnd are called with a null GameTime, which overrides must
            // accept.
            this.UpdateGotoPosition();
            this.Position = this.gotoPosition;
            this.Update(null);
            this.UpdateEnd(null);

            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            if (this.positioning)
            {
                this.UpdateGotoPosition();
                if (this.Position != this.gotoPosition)
                {
                    gotoSpeed = Cursor.SPEED;
                    if (xJump > 1)
                    {
                        // Math.Min keeps the step from passing the target, at most Cursor.SPEED
                        // per update.
                        float speed = Math.Min(this.gotoSpeed, Math.Abs(this.Position.X - this.gotoPosition.X));
                        this.Position += new Vector2(Math.Sign(this.gotoPosition.X - this.Position.X), 0) * speed;
                    }
                    else if (this.xJump != 0)
                        this.Position = new Vector2(this.gotoPosition.X, this.Position.Y);

                    if (yJump > 1)
                    {
                        float speed = Math.Min(this.gotoSpeed, Math.Abs(this.Position.Y - this.gotoPosition.Y));
                        this.Position += new Vector2(0, Math.Sign(this.gotoPosition.Y - this.Position.Y)) * speed;
                    }
                    else if (this.yJump != 0)
                        this.Position = new Vector2(this.Position.X, this.gotoPosition.Y);
                }
                else if (this.gotoSpeed != 0)
                    this.gotoSpeed = 0;

                this.positionPossible = this.PositionPossible()
                    && ((this.Position.X == this.gotoPosition.X
                        || this.xJump == 0) && (this.Position.Y == this.gotoPosition.Y
                        || this.yJump == 0));

                if (this.positionPossible)
                    this.Blending = Color.Green;
                else
                    this.Blending = Color.Red;

                // Abort is checked first, so pressing both inputs in one update cancels the
                // placement.
                if (this.GameEngine.Input.Get(Input.AbortPlacing, InputState.Pressed, this.Owner.Index))
                {
                    this.VirtualMouse.Destroy();
                    this.Destroy();
                    this.Owner.Money += this.Price;
                    this.BattleScene.LeaveBuildingMode(this.Owner);
                }
                else if (this.GameEngine.Input.Get(Input.PlacePlaceable, InputState.Pressed, this.Owner.Index))
                {
                    if (this.positionPossible)
                    {
                        // With positioning false, later updates skip this whole block while the
                        // leave timer runs.
                        this.positioning = false;
                        this.Blending = Color.White;
                        this.Alpha = 1f;
                        // Position just as the virtual mouse.
                        if (this.xJump > 1)
                            this.Position = new Vector2(this.gotoPosition.X, this.Position.Y);
                        if (this.yJump > 1)
                            this.Position = new Vector2(this.Position.X, this.gotoPosition.Y);

                        this.VirtualMouse.Destroy();
                        this.PositionFinished();

                        this.AudioPlayer.PlaySound("PositionFinish");

                        Timer leaveTimer = new Timer(this);
                        leaveTimer.Alarm += (sender) =>
                        {
                            this.BattleScene.LeaveBuildingMode(this.Owner);
                        };
                        leaveTimer.Start(10);

                        // Hiding the building info and instructions happens now; only the leave
                        // from building mode waits for the timer.
                        this.BattleScene.BuildingInfoVisible = false;
                        this.BattleScene.SetBuildingInstructionsVisible(this.Owner, false);
                    }
                    else
                        this.AudioPlayer.PlaySound("Fail");
                }
            }
            base.Update(gameTime);
        }

        #endregion
    }
}
