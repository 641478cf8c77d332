/*
 * Plays the game-over transition. A full-view rectangle in blood colour fades in on the interface
 * while 20 GameOverBlood drops fall and the music fades out. The scene returns to the menu once
 * the rectangle is opaque.
 */
using Microsoft.Xna.Framework;
using System;

namespace TheDefender2.Tiles
{
    public class GameOverController : Tile
    {
        public static Color BLOOD_COLOR = new Color(161, 0, 0);


        public GameOverController(Scene scene)
            : base(scene, Vector2.Zero)
        {
            this.InterfaceItem = true;

            this.Sprite = this.SpriteLibrary.Get("Rectangle");
            // Stretches the rectangle sprite to cover the whole view.
            this.Scale = new Vector2(this.Scene.View.Width / (float)this.Sprite.FrameWidth,
                                     this.Scene.View.Height / (float)this.Sprite.FrameHeight);
            this.DepthValue = -1400;
            this.Blending = BLOOD_COLOR;
            this.Alpha = 0;

            // Blood fall.
            int x = 0;
            // The view is split into 20 columns. Each drop starts at a random X in the left half
            // of its column and a Y between -349 and -175.
            int fallWidth = this.Scene.View.Width / 20;
            for (int i = 0; i < 20; i++)
            {
                new GameOverBlood(this.Scene, new Vector2(GameEngine.Random.Next(fallWidth/2) + x, -175 - GameEngine.Random.Next(175)));
                x += fallWidth;
            }

            this.AudioPlayer.FadeOutMusic(180);
        }

        public override void Update(GameTime gameTime)
        {
            // At 0.003 per update, alpha reaches 1 after 334 updates.
            this.Alpha += 0.003f;

            if (this.Alpha >= 1f)
            {
                this.GameEngine.GotoMenu();
            }
            
            base.Update(gameTime);
        }
    }
}
