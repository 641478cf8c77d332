/*
 * An expanding ring that grows by 0.025 scale per update from 0.1. It starts fading once its scale
 * passes 0.75 and destroys itself when fully transparent.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TheDefender2.Tiles
{
    public class SoundWave : GameObject
    {
        public SoundWave(Scene scene, Vector2 position)
            : base(scene, position)
        {
            this.Sprite = this.SpriteLibrary.Get("SoundWave");
            this.Scale = new Vector2(0.1f);
        }

        public override void Update(GameTime gameTime)
        {
            this.Scale += new Vector2(0.025f);

            // Scale passes 0.75 after 27 updates (0.775). From there alpha drops by 0.1 per
            // update, so starting from an alpha of 1 the ring is gone about 10 updates later.
            if (this.Scale.X > 0.75f)
            {
                this.Alpha -= 0.1f;
            }
            if (this.Alpha <= 0)
            {
                this.Destroy();
            }

            base.Update(gameTime);
        }
    }
}
