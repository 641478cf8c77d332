/*
 * Draws the ground across the whole battle scene as two layers. The top strip starts 15 units
 * above the ground level, and a second sprite placed 50 units lower is stretched down to the
 * bottom of the scene.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Scenes;
using TheDefender2.Tiles;

namespace TheDefender2
{
    public class Grass : BrightnessObject
    {
        private Sprite earth;
        private Vector2 earthPosition;

        public Grass(BattleScene scene) :
            base(scene, new Vector2(0, scene.GROUND_LEVEL - 15))
        {
            Sprite = scene.GameEngine.SpriteLibrary.Get("Ground");
            earth = scene.GameEngine.SpriteLibrary.Get("Earth");
            earthPosition = Position + new Vector2(0, 50);
            DepthValue = -350;
            TransparentOnFreeze = false;
        }

        public override void Draw(GameTime gameTime)
        {
            // The source rectangle is as wide as the scene, so with the wrap sampler that
            // View.Draw sets, the texture repeats across the width instead of stretching.
            SpriteBatch.Draw(Sprite.Texture, Position, new Rectangle(0, 0, Scene.Width, Sprite.Texture.Height), Blending, 0, Vector2.Zero, 1, SpriteEffects.None, Depth);
            // The height runs from earthPosition.Y to the bottom of the scene. The depth sits a
            // tiny step below the top strip's, so back-to-front sorting always orders the two
            // layers the same way.
            SpriteBatch.Draw(earth.Texture, earthPosition, new Rectangle(0, 0, Scene.Width, Scene.Height - (int)earthPosition.Y), Blending, 0, Vector2.Zero, 1, SpriteEffects.None, Depth - 0.0000001f);
        }
    }
}
