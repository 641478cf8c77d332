/*
 * A bullet that can hit several targets, each only once, and survives its hits. It grows from a
 * scale of 0.1 until it reaches MaxScale, then fades out and destroys itself.
 */
using Microsoft.Xna.Framework;
using System;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles.Bullets
{
    public class ShockWave : Bullet
    {
        #region Fields

        float maxScale = 1f;

        #endregion

        #region Properties

        public float MaxScale
        {
            get { return maxScale; }
            set { maxScale = value; }
        }

        #endregion

        #region Constructor

        public ShockWave(BattleScene scene, Vector2 position, Player player)
            : base(scene, position, player)
        {
            Sprite = SpriteLibrary.Get("Bullets/ShockWave");
            Scale = new Vector2(0.1f);
            ExistTime = 1000;
            MultipleTargets = true;
            HitTargetOnce = true;
            destroyOnHit = false;
        }

        #endregion

        #region Update

        public override void Update(GameTime gameTime)
        {
            // Each update adds Speed / 250 to X, keeping X's sign so a mirrored wave stays
            // mirrored, and sets Y to X's magnitude. With Speed 25 that is 0.1 per update, so
            // going from 0.1 to the default MaxScale of 1 takes 9 updates. The fade at 0.1 per
            // update then lasts about 10 more.
            if (Math.Abs(Scale.X) < maxScale)
            {
                // Increase the scale.
                Scale = new Vector2(
                    Scale.X + (Speed / 250f) * Math.Sign(Scale.X),
                    Math.Abs(Scale.X));
            }
            else if (Alpha > 0f)
            {
                Alpha -= 0.1f;
            }
            else
            {
                Destroy();
            }

            base.Update(gameTime);
        }

        #endregion
    }
}
