/*
 * A cursor tile tinted with its owner's colour. Each update it moves with that player's left
 * thumbstick and is clamped inside Bounds. Interface cursors are bounded by the scene view and all
 * others by the whole scene. Hiding or disabling the cursor clears the tile it holds in
 * ActiveObject.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace TheDefender2.Tiles
{
    public class Cursor : Tile
    {
        /// <summary>
        /// Distance moved per update at full stick deflection, before being multiplied by Scale.
        /// </summary>
        public const float SPEED = 15;

        private PlayerIndex owner;
        private Rectangle bounds;
        private Tile activeObject;

        public PlayerIndex Owner
        {
            get { return this.owner; }
            private set
            {
                this.owner = value;
            }
        }

        public Rectangle Bounds
        {
            get { return this.bounds; }
            set
            {
                this.bounds = value;
            }
        }

        public Tile ActiveObject
        {
            get { return this.activeObject; }
            set
            {
                this.activeObject = value;
            }
        }

        public Cursor(Scene scene, PlayerIndex owner, bool isInterface)
            : base(scene, Vector2.Zero)
        {
            this.Owner = owner;
            this.Blending = this.GameEngine.GetColor(this.Owner);

            this.Sprite = this.SpriteLibrary.Get("CursorWhite");

            this.InterfaceItem = isInterface;

            if (this.InterfaceItem)
            {
                this.Bounds = new Rectangle(0, 0, this.Scene.View.Width, this.Scene.View.Height);
            }
            else
            {
                this.Bounds = new Rectangle(0, 0, this.Scene.Width, this.Scene.Height);
            }

            this.DepthValue = -1000;
        }

        /// <summary>
        /// Clearing ActiveObject on a visibility change means the cursor never keeps a held tile
        /// across being hidden or shown.
        /// </summary>
        protected override void OnVisibleChanged(object sender, EventArgs args)
        {
            this.ActiveObject = null;

            base.OnVisibleChanged(sender, args);
        }
        protected override void OnEnabledChanged(object sender, EventArgs args)
        {
            this.ActiveObject = null;

            base.OnEnabledChanged(sender, args);
        }

        public override void UpdateBegin(GameTime gameTime)
        {
            // Movement, clamping and spinning all stop while the cursor is hidden, but
            // base.UpdateBegin still runs.
            if (this.Visible)
            {
                GamePadState input = GamePad.GetState(this.Owner);
                // A disconnected pad gives no movement, but the position is still clamped below.
                if (input.IsConnected)
                {
                    Vector2 move = input.ThumbSticks.Left;
                    // Thumbstick Y is positive upward while screen Y grows downward, so Y is
                    // negated. For example, stick (0.5, 1) at Scale 1 moves the cursor by (7.5,
                    // -15).
                    this.Position += move * (new Vector2(1, -1)) * Cursor.SPEED * this.Scale;
                }

                // The position is kept at least half a scaled frame away from each edge of Bounds.
                // For a 40-wide frame at Scale 1 in bounds 0 to 800, X is limited to 20 to 780.
                this.Position = new Vector2(
                    MathHelper.Clamp(this.Position.X, this.Bounds.Left + this.Sprite.FrameWidth / 2 * this.Scale.X, this.Bounds.Right - this.Sprite.FrameWidth / 2 * this.Scale.X),
                    MathHelper.Clamp(this.Position.Y, this.Bounds.Top + this.Sprite.FrameHeight / 2 * this.Scale.Y, this.Bounds.Bottom - this.Sprite.FrameHeight / 2 * this.Scale.Y));
                
                // Spins the cursor by 0.1 radians per update while it is visible.
                this.Angle += 0.1f;
            }

            base.UpdateBegin(gameTime);
        }
    }
}
