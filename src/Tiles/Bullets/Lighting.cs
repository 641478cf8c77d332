/*
 * A bullet that deals 50 damage once to each of several targets and passes through them. It
 * flickers by flipping its sprite horizontally at random during updates.
 */
using System;
using Microsoft.Xna.Framework;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles.Bullets
{
    public class Lighting : Bullet
    {
        public Lighting(BattleScene scene, Vector2 position, Player player)
            : base(scene, position, player)
        {
            this.Sprite = SpriteLibrary.Get("Bullets/Lighting");
            HitSound = "LightingHit";

            this.destroyOnHit = false;
            this.MultipleTargets = true;
            this.HitTargetOnce = true;

            this.Damage = 50;

            this.ExistTime = 0;
        }

        public override void Update(GameTime gameTime)
        {
            // Random.Next(2) returns 0 or 1, so on about half of the updates the sprite toggles
            // between flipped and unflipped; that toggling makes the flicker.
            if (this.GameEngine.Random.Next(2) == 0)
            {
                if (this.SpriteEffect == Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally)
                {
                    this.SpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.None;
                }
                else
                {
                    this.SpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                }
            }

            base.Update(gameTime);
        }
    }
}
