/*
 * A clickable tile that polls the cursors of all four players every update. It tints itself green
 * while a usable cursor hovers over it, turns gray when clicked, and goes dark while disabled. A
 * click raises Clicked with the index of the clicking player. When Active, it also draws a white
 * 3-pixel outline around its bounding box.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TheDefender2.Tiles
{
    public class Button :
        Tile
    {
        #region Fields

        bool active;
        bool disabled;

        #endregion

        #region Properties

        public bool Active
        {
            get { return active; }
            set { active = value; }
        }

        public bool Disabled
        {
            get { return disabled; }
            set
            {
                // The tint is applied right away, so the button's look changes before the next
                // UpdateBegin.
                disabled = value;
                if (Disabled)
                {
                    Blending = new Color(0.2f, 0.2f, 0.2f);
                }
                else
                {
                    Blending = Color.White;
                }
            }
        }

        #endregion

        protected Color HOVER_COLOR = new Color(150, 255, 150);

        public delegate void ButtonEventHandler(Button sender, PlayerIndex clicker);

        public event ButtonEventHandler Clicked;

        #region Constructor, Destructor

        public Button(Scene scene, Vector2 position)
            : base(scene, position)
        {
        }

        #endregion

        #region Update

        /// <summary>
        /// Blending is reset on every update before the cursor loop, so the hover tint lasts only
        /// while a cursor stays over the button.
        /// </summary>
        public override void UpdateBegin(GameTime gameTime)
        {
            if (Disabled)
            {
                Blending = new Color(0.2f, 0.2f, 0.2f);
            }
            else
            {
                Blending = Color.White;
                // Each of the four player indices is checked in turn. The cursor position is
                // converted from screen to world space before the bounding-box test, and the
                // cursor must be enabled and visible. Several players can each click in the same
                // update.
                for (int i = 0; i < 4; i++)
                {
                    var player = (PlayerIndex)i;
                    if (HelpFunctions.ContainsPoint(BoundingBox, Scene.View.ScreenToWorld(Scene.GetCursor(player).Position)) && Scene.GetCursor(player).Enabled && Scene.GetCursor(player).Visible)
                    {
                        Blending = HOVER_COLOR;
                        if (GameEngine.Input.Get(Input.Cursor, InputState.Pressed, player, true))
                        {
                            Click(player);
                        }
                    }
                }
            }

            base.UpdateBegin(gameTime);
        }

        /// <summary>
        /// Public, so code can trigger a click without any cursor. The gray tint is overwritten at
        /// the next UpdateBegin. With no handlers attached, only the tint changes.
        /// </summary>
        public void Click(PlayerIndex clicker)
        {
            Blending = Color.Gray;
            if (Clicked != null)
                Clicked(this, clicker);
        }

        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            // The outline is drawn at a depth slightly below the button's own.
            if (Active)
                SpriteBatch.DrawRectangle(BoundingBox, Color.White, 3, Depth - 0.0000001f);

            base.Draw(gameTime);
        }

        #endregion
    }
}
