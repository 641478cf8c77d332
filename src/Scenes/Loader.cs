/*
 * Loading-screen scene that advances to the next line of text every 20 updates while sprites and
 * audio load. Once both libraries report finished, it asks the save device for a storage prompt
 * exactly once. Both text lines are drawn centred in the view and scaled to the safe area's
 * height.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Tiles;

namespace TheDefender2.Scenes
{
    public class Loader : Scene
    {
        private SpriteFont font;
        private int time;
        private int loadPointer;
        private String[] loadPossibilities = { "Sound", "Graphics", "Some other stuff", "Collisions?", "Warp gates", "Man this takes time", "Converting 3D models to 2D sprites", "Cheese cakes", "Converting 2D sprites to 1D objects", "Connecting to Facebook", "Executing 'Hello World'", "Hello world!", "Train models", "Out of funny lines", "Good game", "Guess there was another one", "Error, starting over :P" };
        private bool askedForDevice;
        private float scale;

        public Loader(GameEngine engine)
            : base(engine, 900, 800)
        {
            font = GameEngine.Content.Load<SpriteFont>("Fonts/Loader");
            // Scale compares the safe area's height with an 800-unit design height; a 600-pixel
            // safe area gives 0.75.
            scale = View.SafeArea.Height / 800f;
        }

        public override void Update(GameTime gameTime)
        {
            time++;

            if (time % 20 == 0)
            {
                // Wraps to the first line after the last one, so the list loops for as long as
                // loading lasts.
                loadPointer = (loadPointer + 1) % loadPossibilities.Length;
            }

            // askedForDevice stops the prompt from being raised again on every frame after loading
            // has finished.
            if (SpriteLibrary.IsFinishedLoading && AudioPlayer.IsFinishedLoading && !askedForDevice)
            {
                GameEngine.SaveDevice.PromptForDevice();
                askedForDevice = true;
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch.Begin();
            // Using half the measured string as the origin centres the text on its point. This
            // label sits 40 scaled units above the view centre, and the current line sits on the
            // centre itself.
            SpriteBatch.DrawString(font, "Loading:", View.CenterLocation - new Vector2(0, 40) * scale, Color.White, 0, font.MeasureString("Loading:") / 2, scale, SpriteEffects.None, 0);
            SpriteBatch.DrawString(font, loadPossibilities[loadPointer], View.CenterLocation, Color.White, 0, font.MeasureString(loadPossibilities[loadPointer]) / 2, scale, SpriteEffects.None, 0);
            SpriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
