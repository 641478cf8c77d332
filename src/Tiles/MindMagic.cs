using Microsoft.Xna.Framework;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles
{
    /// <summary>
    /// A ring which represents the mind magic of the player.
    /// </summary>
    public class MindMagic : BrightnessObject
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="scene">The scene to which this ring belongs to.</param>
        /// <param name="position">The position of this ring.</param>
        public MindMagic(BattleScene scene, Vector2 position)
            : base(scene, position)
        {
            Sprite = SpriteLibrary.Get("Ring");
            Scale = new Vector2(0.1f);
        }

        /// <summary>
        /// Updates the ring.
        /// </summary>
        /// <param name="gameTime">Time passed since the last call of the update method.</param>
        public override void Update(GameTime gameTime)
        {
            // Fade and growth step once per call and ignore gameTime, so their speed follows the
            // update rate.
            Alpha -= 0.05f;
            // Starting from 0.1, twenty updates grow the scale to 1.1.
            Scale += new Vector2(0.05f);

            // Removed once fully transparent; base.Update still runs this frame.
            if (Alpha <= 0)
            {
                Destroy();
            }
            base.Update(gameTime);
        }
    }
}
