/*
 * A tile that draws its Message string in its own font, using the tile's position, colour, angle,
 * scale, flip and depth. The font starts as the Fonts/MenuBottom content font and can be replaced
 * through Font.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TheDefender2.Tiles
{
    public class Text : Tile
    {
        public SpriteFont Font
        {
            get { return this.font; }
            set
            {
                this.font = value;
            }
        }

        public string Message
        {
            get { return this.message; }
            set
            {
                this.message = value;
            }
        }

        private SpriteFont font;
        /// <summary>
        /// Starts empty, so a new Text draws nothing until Message is set.
        /// </summary>
        private string message = "";

        public Text(Scene scene, Vector2 position) : base(scene, position)
        {
            this.font = this.Game.Content.Load<SpriteFont>("Fonts/MenuBottom");
        }

        public override void Draw(GameTime gameTime)
        {
            // Origin zero makes Position the top-left corner of the text and the pivot for Angle
            // and Scale.
            this.SpriteBatch.DrawString(this.Font, this.Message, this.Position, this.Blending,
                this.Angle, Vector2.Zero, this.Scale, this.SpriteEffect, this.Depth);
        }
    }
}
