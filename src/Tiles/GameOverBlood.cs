/*
 * A streak of blood on the interface. It gets a random scale between 0.1 and 0.5 and is shifted up
 * by its scaled height, so its bottom sits at the given position. Its speed is 4 to 9, multiplied
 * by the scale. Draw adds a filled column above it that reaches the top of the screen.
 */
using Microsoft.Xna.Framework;
using System;

namespace TheDefender2.Tiles
{
    public class GameOverBlood : GameObject
    {
        #region Constructor

        public GameOverBlood(Scene scene, Vector2 position)
            : base(scene, position)
        {
            InterfaceItem = true;
            Sprite = SpriteLibrary.Get("EndBlood");
            DepthValue = -1300; // Slightly less than the time drawn, but more than the rest.
            Scale = new Vector2(0.1f + (float)GameEngine.Random.NextDouble() * 0.4f);
            Position -= new Vector2(0f, Sprite.FrameHeight * Scale.Y);
            Speed = 4 + GameEngine.Random.Next(6);
            Direction = (float)Math.PI; // Pointing up
            Speed *= Scale.X;
        }

        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            Color blood = GameOverController.BLOOD_COLOR;
            blood.A = (byte)(255f * Alpha);

            // The column starts at x 30 × scale and is 60 × scale wide, running from y 0 down to
            // 12 pixels past the sprite's position. It uses the sprite's alpha.
            SpriteBatch.DrawRectangleFilled(
                new Rectangle((int)(Position.X + 30f * Scale.X), 0,
                    (int)(60f * Scale.X), (int)Position.Y + 12),
                blood, Depth - 0.000001f);

            base.Draw(gameTime);
        }

        #endregion
    }
}
