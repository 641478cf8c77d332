/*
 * Holds the castle-top sprite with its animation stopped and starts hidden, so it shows nothing
 * until Visible is set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TheDefender2.Tiles
{
    public class CastleTop : GameObject
    {
        public CastleTop(Scene scene, Vector2 position)
            : base(scene, position)
        {
            Sprite = SpriteLibrary.Get("CastleTop");
            FrameSpeed = 0f;
            Visible = false;
        }
    }
}
