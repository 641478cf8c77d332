/*
 * A shop tab button for one Shop.Cathegory, belonging to one player. Each UpdateBegin resets
 * Blending to StartBlending. While that player's cursor is enabled, visible and over the tab, the
 * tab turns white, and a press of the cursor input turns it gray and raises Clicked with the tab.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles
{
    public class Tab : ShopPart
    {
        #region properties
        public Shop.Cathegory Shows
        {
            get { return this.shows; }
            private set { this.shows = value; }
        }

        public string Text
        {
            get { return this.text; }
            private set { this.text = value; }
        }

        public Color StartBlending
        {
            get => this.startBlending;
            // Applies the new colour at once, as well as making it the colour restored on each
            // UpdateBegin.
            set
            {
                this.startBlending = value;
                this.Blending = StartBlending;
            }
        }
        #endregion
        private Shop.Cathegory shows;
        private string text;
        private SpriteFont font;
        Color startBlending;


        #region construction
        public Tab(Scene scene, Vector2 position, Player owner, string text, Shop.Cathegory shows)
            : base(scene, position, owner)
        {
            this.Shows = shows;

            this.Text = text;

            this.font = this.Game.Content.Load<SpriteFont>("Fonts/Tab");

            // Drawn at half size.
            this.Scale = new Vector2(.5f);

            this.StartBlending = Color.White;
        }
        #endregion


        #region click
        public delegate void TabEventHandler(Tab sender);

        public event TabEventHandler Clicked;
        #endregion

        #region methods
        public override void UpdateBegin(GameTime gameTime)
        {
            // Resetting every update means the hover and press colours last only while they still
            // apply.
            this.Blending = this.StartBlending;

            // Uses the cursor belonging to the tab's owner, so other players' cursors cannot use
            // this tab.
            if (HelpFunctions.ContainsPoint(this.BoundingBox, this.Scene.GetCursor(this.Owner.Index).Position) && this.Scene.GetCursor(this.Owner.Index).Enabled && this.Scene.GetCursor(this.Owner.Index).Visible)
            {
                this.Blending = Color.White;

                if (this.GameEngine.Input.Get(Input.Cursor, InputState.Pressed, this.Owner.Index))
                {
                    this.Blending = Color.Gray;

                    // With no subscribers, the press only changes the colour.
                    if (this.Clicked != null)
                        this.Clicked(this);
                }
            }

            base.UpdateBegin(gameTime);
        }
        #endregion
    }
}
