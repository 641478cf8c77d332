/*
 * Runs a short-lived chain-lightning effect that flickers by randomly mirroring its sprite each
 * update and fades by 0.1 per update. It destroys itself once fully transparent, about 10 updates
 * from full opacity.
 */
using System;
using TheDefender2.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TheDefender2.Tiles
{
    public class ChainLightingDead : BrightnessObject
    {
        public ChainLightingDead(BattleScene scene, Vector2 position)
            : base(scene, position)
        {
            Sprite = SpriteLibrary.Get("Bullets/ChainLighting");
        }

        public override void Update(GameTime gameTime)
        {
            // A 50% chance each update to toggle the horizontal flip makes the bolt appear to
            // flicker.
            if (GameEngine.Random.Next(2) == 0)
            {
                if (SpriteEffect == SpriteEffects.FlipHorizontally)
                {
                    SpriteEffect = SpriteEffects.None;
                }
                else
                {
                    SpriteEffect = SpriteEffects.FlipHorizontally;
                }
            }
            Alpha -= 0.1f;
            if (Alpha <= 0)
            {
                Destroy();
            }
            base.Update(gameTime);
        }
    }
}
