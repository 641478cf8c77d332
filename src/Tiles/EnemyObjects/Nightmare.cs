/*
 * Enemy that is visible only near players. Each update it computes a target alpha from the closest
 * visible, enabled player, scaled by that player's Perception and the scene's brightness. At the
 * end of the update it moves its actual alpha toward that target. Touching a player sets the
 * target to zero.
 */
using Microsoft.Xna.Framework;
using TheDefender2.Scenes;
using System.Linq;
using System;

namespace TheDefender2.Tiles.EnemyObjects
{
    public class Nightmare : Enemy
    {
        private float alphaGoto;

        public float AlphaGoto
        {
            get { return alphaGoto; }
            set { alphaGoto = value; }
        }

        public Nightmare(BattleScene scene, Vector2 position) :
            base(scene, position, Enemies.Nightmare)
        {
            Sprite = SpriteLibrary.Get("Enemies/Nightmare");
            
            attackSound = "NightmareAttack";
            Life = 30;
            MoveSpeed = 5;
            Damage = 3;
            Weight = 75;
            CooldownTime = 75;
        }

        public override void UpdateBegin(GameTime gameTime)
        {
            alphaGoto = 0;

            foreach (Player p in Scene.GetEntities(typeof(Player)).Where(x => x.Visible && x.Enabled))
            {
                // The target falls linearly from 1 at the player's centre to 0 at radius (250 +
                // Perception*10) * BrightnessFactor. With Perception 5 and factor 1 the radius is
                // 300, so at 150 units the target is 0.5. Beyond the radius the value is negative,
                // and the Max with the starting 0 keeps it at 0.
                alphaGoto = Math.Max(alphaGoto, 1 - Vector2.Distance(Position, p.Position - new Vector2(0, 50)) / ((250 + p.Perception * 10) * BattleScene.BrightnessFactor));
            }

            // The goto point is refreshed only while the attack cooldown is zero.
            updateGotoPoint = cooldown == 0;

            base.UpdateBegin(gameTime);
        }

        public override void UpdateEnd(GameTime gameTime)
        {
            // Steps toward the target by at most 0.05 per update without passing it, from either
            // direction.
            if (Alpha > alphaGoto)
            {
                Alpha = Math.Max(alphaGoto, Alpha - 0.05f);
            }
            if (Alpha < alphaGoto)
            {
                Alpha = Math.Min(alphaGoto, Alpha + 0.05f);
            }
            base.UpdateEnd(gameTime);
        }

        protected override void TouchingPlayer(Player player)
        {
            // Fades the nightmare out on contact until the next UpdateBegin recomputes the target.
            alphaGoto = 0;
            base.TouchingPlayer(player);
        }
    }
}
