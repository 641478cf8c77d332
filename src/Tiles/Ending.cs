/*
 * Shows the ending image as an interface tile that is scaled to the safe area, centred on screen,
 * and faded in or out each update depending on Showing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TheDefender2.Tiles
{
    public class Ending : Tile
    {

        private bool showing;

        public bool Showing
        {
            get { return showing; }
            set { showing = value; }
        }

        public Ending(Scene scene)
            : base(scene, Vector2.Zero)
        {
            Sprite = SpriteLibrary.Get("EndingSequence");
            InterfaceItem = true;
            Scale *= (float)Scene.View.SafeArea.Height / (float)Scene.View.Height;
            Position = new Vector2((Scene.View.Width - Sprite.FrameWidth*Scale.X)/2f, (Scene.View.Height - Sprite.FrameHeight*Scale.Y)/2f);
            DepthValue = -1500;
        }

        public override void Update(GameTime gameTime)
        {
            // Alpha moves 0.015 per update in either direction, so a full fade takes about 67
            // updates.
            if (Showing && Alpha < 1f)
                Alpha += 0.015f;
            if (!Showing && Alpha > 0f)
                Alpha -= 0.015f;

	        base.Update(gameTime);
        }
    }
}
