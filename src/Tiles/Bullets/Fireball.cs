/*
 * A bullet that grows from a tenth of its size up to ScaleMax as it flies. It passes through
 * targets without being destroyed and damages each of several targets once.
 */
using Microsoft.Xna.Framework;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles.Bullets
{
    public class Fireball : Bullet
    {
        public float ScaleMax
        {
            get { return this.scaleMax; }
            set
            {
                this.scaleMax = value;
            }
        }
        private float scaleMax = 1;

        public Fireball(BattleScene scene, Vector2 position, Player player)
            : base(scene, position, player)
        {
            this.Sprite = SpriteLibrary.Get("Bullets/Fireball");
            this.HitSound = "FireballHit";

            this.destroyOnHit = false;
            this.MultipleTargets = true;
            this.HitTargetOnce = true;

            this.Damage = 20;

            this.Scale = new Vector2(0.1f);
        }

        public override void Update(GameTime gameTime)
        {
            // Scale grows by 0.04 per update until X reaches scaleMax. Starting at 0.1 with the
            // default max of 1, this takes 23 updates and ends at 1.02, because the last step can
            // overshoot.
            if (this.Scale.X < scaleMax)
            {
                this.Scale += new Vector2(0.04f);
            }

            base.Update(gameTime);
        }
    }
}
