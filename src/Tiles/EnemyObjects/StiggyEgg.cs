/*
 * An enemy egg that spins as it moves and hatches once a player comes near. When it hatches it
 * spawns ten Stiggy enemies flying off in random directions at speed 15, then kills itself with
 * Worth set to zero.
 */
using System;
using Microsoft.Xna.Framework;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles.EnemyObjects
{
    public class StiggyEgg : Enemy
    {
        public StiggyEgg(BattleScene scene, Vector2 position)
            : base(scene, position, Enemies.StiggyEgg)
        {
            this.Sprite = SpriteLibrary.Get("Enemies/StiggyEgg");
            // Keeps the X offset and sets the Y offset to a random value from -250 down to -399,
            // since Next(150) returns 0 to 149.
            targetOffset = new Vector2(targetOffset.X, -(250 + this.GameEngine.Random.Next(150)));
            deathSound = "StiggyEgg";

            GoTowardsGotoAngle = false;
            moveTowardsImageAngle = false;
            SnapImageAngle = false;
            changeScaleY = false;
            Life = 10;
            MoveSpeed = 6;
            Damage = 5;
            Weight = 15;
            CooldownTime = 30;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // With MoveSpeed 6 this adds 3 × 0.0175, about 0.0525 radians of spin per update.
            Angle += MoveSpeed / 2 * 0.0175f;
            Player target = (Player)this.Scene.Nearest(this.Position, typeof(Player));

            if (target != null)
            {
                // Hatches when the nearest player is within 250 units in a straight line, or
                // within 100 units horizontally whatever the vertical gap.
                if (Vector2.Distance(this.Position, target.Position) < 250 ||
                    Math.Abs(target.Position.X - this.Position.X) < 100)
                {
                    for (int s = 0; s < 10; s++)
                    {
                        Stiggy stiggy = new Stiggy(this.BattleScene, this.Position);
                        // NextDouble times TwoPi gives each Stiggy a direction anywhere in the
                        // full circle.
                        stiggy.Direction = (float)this.GameEngine.Random.NextDouble() * MathHelper.TwoPi;
                        stiggy.Speed = 15;
                    }

                    // Worth is set to 0 before Kill, so the kill happens with a worth of zero.
                    this.Worth = 0;

                    this.Kill();
                }
            }
        }
    }
}
