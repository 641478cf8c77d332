/*
 * A darkness sprite that follows a Shady enemy, sized and faded by how near visible, enabled
 * players are and by the scene's brightness. UpdateBegin computes the target size and alpha;
 * UpdateEnd follows the target's position and steps Scale and Alpha towards those targets by 0.025
 * per update. Once the followed enemy is destroyed, both targets drop to 0 and the shade destroys
 * itself.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using TheDefender2.Scenes;
using TheDefender2.Tiles.EnemyObjects;

namespace TheDefender2.Tiles
{
    public class ShadyShade :
        BrightnessObject
    {
        #region Fields

        float sizeGoto;
        float alphaGoto;

        Tile followTarget;

        #endregion

        #region Properties

        public float AlphaGoto
        {
            get { return alphaGoto; }
            set { alphaGoto = value; }
        }

        public Tile FollowTarget
        {
            get { return followTarget; }
            private set { followTarget = value; }
        }

        #endregion

        #region Constructor

        public ShadyShade(BattleScene scene, Shady followTarget)
            : base(scene, followTarget.Position)
        {
            FollowTarget = followTarget;

            Sprite = SpriteLibrary.Get("Darkness");

            DepthValue = -400;

            Angle = (float)GameEngine.Random.NextDouble() * MathHelper.TwoPi;
        }

        #endregion

        #region Update

        public override void UpdateBegin(GameTime gameTime)
        {
            // Check all the players
            sizeGoto = 3f / BattleScene.BrightnessFactor;
            // Without players, the targets stay at size 3 / BrightnessFactor and alpha 1. Each
            // player can only lower them.
            alphaGoto = 1f;
            foreach (Player player in
                Scene.GetEntities(typeof(Player)).Where(x => x.Visible && x.Enabled))
            {
                // Scale
                float sizeTest = Math.Max(0f, (Math.Max(3f,
                    Vector2.Distance(player.Position - new Vector2(0f, 50f), Position) / 350f)
                    - player.Perception / 40f) / BattleScene.BrightnessFactor);
                if (sizeTest < sizeGoto)
                {
                    sizeGoto = sizeTest;
                }

                // Alpha
                float alphaTest = Vector2.Distance(Position, player.Position - new Vector2(0f, 50f)) / (125f + player.Perception * 10f);
                if (alphaTest < alphaGoto)
                {
                    alphaGoto = Math.Max(0.5f, alphaTest);
                }
            }

            base.UpdateBegin(gameTime);
        }

        #endregion

        #region Update

        public override void UpdateEnd(GameTime gameTime)
        {
            if (!FollowTarget.IsDestroyed)
            {
                Position = followTarget.Position;
            }
            else
            {
                sizeGoto = 0f;
                alphaGoto = 0f;
                // Destroyed as soon as either scale or alpha reaches 0, since both shrink at the
                // same rate.
                if (Scale.X <= 0f || Alpha <= 0f)
                {
                    Destroy();
                }
            }

            // Each step is clamped to the target, so the values settle exactly on it instead of
            // swinging around it.
            if (Scale.X > sizeGoto)
            {
                Scale = new Vector2(Math.Max(sizeGoto, Scale.X - 0.025f));
            }
            if (Scale.X < sizeGoto)
            {
                Scale = new Vector2(Math.Min(sizeGoto, Scale.X + 0.025f));
            }

            if (Alpha > alphaGoto)
            {
                Alpha = Math.Max(alphaGoto, Alpha - 0.025f);
            }
            if (Alpha < alphaGoto)
            {
                Alpha = Math.Min(alphaGoto, Alpha + 0.025f);
            }

            base.UpdateEnd(gameTime);
        }

        #endregion
    }
}
