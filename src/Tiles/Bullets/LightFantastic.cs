/*
 * A bullet that starts at one tenth scale and grows each update until it reaches ScaleMax, with a
 * randomly picked tint.
 */
using Microsoft.Xna.Framework;
using System;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles.Bullets
{
    public class LightFantastic : Bullet
    {
        #region properties
        public float ScaleMax { get => scaleMax; set => scaleMax = value; }
        #endregion
        float scaleMax = 1f;


        #region construction
        public LightFantastic(BattleScene scene, Vector2 position, Player player)
            : base(scene, position, player)
        {
            this.Sprite = this.SpriteLibrary.Get("Bullets/LightFantastic");

            this.HitSound = "ArrowHit";
            this.Damage = 13;
            this.BadVersusBoss = true;

            this.Scale = new Vector2(0.1f);

            // Floor(random + 0.5) gives 0 or 1 per channel with about equal chance, so the tint is
            // one of eight full-or-zero colours, black included.
            this.Blending = new Color((float)Math.Floor(GameEngine.Random.NextDouble() + 0.5), (float)Math.Floor(GameEngine.Random.NextDouble() + 0.5), (float)Math.Floor(GameEngine.Random.NextDouble() + 0.5));
        }
        #endregion


        #region update
        public override void Update(GameTime gameTime)
        {
            // Only X is checked. From 0.1 in steps of 0.04 it takes 23 updates to pass ScaleMax 1,
            // ending at 1.02.
            if (this.Scale.X < scaleMax)
                this.Scale = this.Scale + new Vector2(0.04f);

            base.Update(gameTime);
        }
        #endregion
    }
}
