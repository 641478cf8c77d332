/*
 * A translucent cloud that drifts at constant speed and wraps back to just off the left edge after
 * passing the scene's right edge.
 */
using Microsoft.Xna.Framework;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles
{
    public class Cloud : BrightnessObject
    {
        public Cloud(BattleScene scene, Vector2 position)
            : base(scene, position)
        {
            Sprite = SpriteLibrary.Get("Clouds");
            Speed = 0.5f;
            Direction = MathHelper.PiOver2;
            Alpha = 0.25f;
            TransparentOnFreeze = false;
        }

        public override void Update(GameTime gameTime)
        {
            // Setting X to minus the frame width places the whole cloud just left of the scene, so
            // it slides back into view.
            if (Position.X > Scene.Width)
                Position = new Vector2(-Sprite.FrameWidth, Position.Y);

            base.Update(gameTime);
        }
    }
}
