/*
 * Defines a falling stone fragment that loses 0.05 alpha each update and destroys itself once
 * alpha reaches zero.
 */
using Microsoft.Xna.Framework;

namespace TheDefender2.Tiles
{
    public class StonePart : GameObject
    {
        public StonePart(Scene scene, Vector2 position) : base(scene, position)
        {
            Sprite = SpriteLibrary.Get("StonePart");
            Gravity = 0.75f;
        }

        public override void Update(GameTime gameTime)
        {
            Alpha -= 0.05f;

            if (Alpha <= 0f)
                Destroy();

            base.Update(gameTime);
        }
    }
}
