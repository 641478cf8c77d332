/*
 * Defines a piercing bullet that keeps flying through enemies, hits each one at most once, and
 * faces its flight direction while attacking.
 */
using Microsoft.Xna.Framework;
using TheDefender2.Scenes;
using TheDefender2.Tiles.EnemyObjects;

namespace TheDefender2.Tiles.Bullets
{
    public class CannonBolt : Bullet
    {
        public CannonBolt(BattleScene scene, Vector2 position, Player player) : base(scene, position, player)
        {
            Sprite = SpriteLibrary.Get("Bullets/CannonBolt");
            HitSound = "ArrowHit";

            destroyOnHit = false;
            MultipleTargets = true;
            HitTargetOnce = true;

            Damage = 35f;
            Pushback = 15f;
            UnitBullet = true;
        }

        public override void Update(GameTime gameTime)
        {
            if(Attack)
                Angle = Direction; 

            base.Update(gameTime);
        }

        public override void Collide(Enemy other)
        {
            // A shielded Turtlo blocks the bolt. It plays a block sound, loses speed and its
            // attack, and drops under gravity instead of dealing damage. Later contacts go to the
            // base Collide because Attack is then false.
            if (other is Turtlo && (other as Turtlo).Shielded && Attack)
            {
                AudioPlayer.PlaySound("Block", this);
                Speed = 0;
                Attack = false;
                Gravity = 0.5f;
            }
            else
                base.Collide(other);
        }
    }
}
