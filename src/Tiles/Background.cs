/*
 * Builds a backdrop tile at the origin, scaled so its sprite frame covers the whole scene, with a
 * fixed depth value of 10000.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TheDefender2.Tiles
{
    public class Background : Tile
    {
        // A background tile.
        public Background(Scene scene, string spritePath) :
            base(scene, Vector2.Zero)
        {
            Sprite = SpriteLibrary.Get(spritePath);
            Scale = new Vector2(
                (float)Scene.Width / Sprite.FrameWidth, (float)Scene.Height / Sprite.Texture.Height);
            DepthValue = 10000;
        }
    }
}
