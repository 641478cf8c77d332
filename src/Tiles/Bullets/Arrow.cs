/*
 * Defines an arrow projectile that falls under gravity, turns to face its direction of travel
 * while still able to attack, and is destroyed on a hit. A shielded Turtlo makes the arrow stop
 * and stop attacking instead of taking damage. A hit that passes the tip check also leaves a
 * StuckArrow on the enemy.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Tiles.EnemyObjects;

namespace TheDefender2.Tiles.Bullets
{
    public class Arrow : Bullet
    {
        public Arrow(TheDefender2.Scenes.BattleScene scene, Vector2 position, Player player)
            : base(scene, position, player)
        {
            Sprite = SpriteLibrary.Get("Bullets/Arrow");
            DepthValue = -15;
            Gravity = 0.25f;
            HitSound = "ArrowHit";
            Damage = 15;
            Pushback = 10;
            destroyOnHit = true;
            UnitBullet = true;
        }

        public override void Update(GameTime gameTime)
        {
            // Pointing the sprite along its direction makes the arrow tilt as gravity bends its
            // path. The angle freezes once it can no longer attack.
            if (Attack)
                Angle = Direction;
            base.Update(gameTime);
        }

        public override void Collide(Enemy other)
        {
            // A shield blocks only arrows that are still attacking. A blocked arrow loses its
            // speed and attack, so it does not hit again.
            if (other is Turtlo && ((Turtlo)other).Shielded && Attack)
            {
                AudioPlayer.PlaySound("Block", this);
                Speed = 0;
                Attack = false;
            }
            else
            {
                base.Collide(other);
            }
        }

        protected override void TouchingEnemy(Enemy other)
        {
            // Sticks only when the point 20 units ahead along the arrow's angle lies inside the
            // enemy and the arrow is fully opaque; otherwise the touch is ignored.
            if (!Scene.CollisionPoint(HelpFunctions.GetPosition(Position, Angle, 20), other) || Alpha < 1)
                return;
            new StuckArrow(BattleScene, Position, this, other);
            base.TouchingEnemy(other);
        }
    }
}
