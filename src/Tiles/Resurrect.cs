/*
 * Light column that follows a player horizontally while fading in and out once. Light rises 0.0075
 * per update up to 1, then falls 0.01 per update until it drops below 0, and the object then
 * destroys itself. It is anchored at the ground level and plays its sound on creation.
 */
using Microsoft.Xna.Framework;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles
{
    public class ResurrectLight : BrightnessObject
    {
        private float light;
        private bool fadingOut;

        private Player follow;
        public Player Follow
        {
            get { return follow; }
            private set { follow = value; }
        }

        public ResurrectLight(BattleScene scene, Player follow)
            : base(scene, Vector2.Zero)
        {
            Follow = follow;
            Sprite = SpriteLibrary.Get("ResurrectLight");
            AudioPlayer.PlaySound("Resurrect");

            Position = new Vector2(follow.Position.X, BattleScene.GROUND_LEVEL);
            // Vertical scale grows with the ground level's Y; ground at 600 gives a scale of 6.
            Scale = new Vector2(1, Position.Y / 100);
        }

        public override void Update(GameTime gameTime)
        {
            if (!fadingOut)
            {
                // Fading in takes about 134 updates and fading out about 100.
                light += 7.5f / 1000;
            }
            else
            {
                light -= 10 / 1000f;
            }

            if (light >= 1)
            {
                fadingOut = true;
            }
            if (light < 0)
            {
                Destroy();
            }
            // Only X follows the player; Y stays at the ground level.
            Position = new Vector2(follow.Position.X, Position.Y);

            // Alpha peaks at 0.75 when light reaches 1.
            Alpha = light * 0.75f;
            
            base.Update(gameTime);
        }
    }
}
