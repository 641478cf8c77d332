/*
 * An arrow pinned to an enemy. At construction it records its distance and angle from the enemy,
 * its own angle, and the enemy's angle and facing. Each UpdateEnd places it on a circle of that
 * radius around the enemy, turned by however far the enemy has rotated, and mirrors both position
 * and angle when the enemy's facing differs from the start. Once the enemy is gone, it falls under
 * gravity using frame 0, and it is destroyed below the scene's bottom.
 */
using Microsoft.Xna.Framework;
using System;
using TheDefender2.Scenes;
using TheDefender2.Tiles.Bullets;

namespace TheDefender2.Tiles
{
    public class StuckArrow : BrightnessObject
    {
        #region Fields

        Enemy stuckTarget;
        float stuckOffset;
        float stuckTargetAngleDifference;
        float stuckStartAngle;
        float stuckTargetStartAngle;

        int stuckStartFacing;

        float flipAngleCorrection;

        #endregion

        #region Constructor

        public StuckArrow(BattleScene scene, Vector2 position, Arrow parent, Enemy stuckTo)
            : base(scene, position)
        {
            Sprite = SpriteLibrary.Get("Bullets/Arrow");

            // Frame 1 is the stuck image and frame 0 the falling one. FrameSpeed 0 keeps whichever
            // is set.
            FrameIndex = 1;
            FrameSpeed = 0f;

            Speed = 0f;

            Angle = parent.Angle;

            stuckTarget = stuckTo;

            stuckOffset = Vector2.Distance(Position, stuckTo.Position);
            stuckTargetAngleDifference = HelpFunctions.Angle(stuckTo.Position, Position);
            stuckStartAngle = Angle;
            stuckTargetStartAngle = stuckTo.Angle;

            // SpriteEffects.None gives 1 and FlipHorizontally gives 0. The value is only compared
            // for equality to detect a change of facing.
            stuckStartFacing = 1 - (int)stuckTo.SpriteEffect;

            // Twice the gap between the arrow-to-enemy angle and the enemy's starting angle plus a
            // quarter turn. It is added to the placement angle while the enemy faces the other
            // way.
            flipAngleCorrection = (HelpFunctions.Angle(Position, stuckTarget.Position) - stuckTargetStartAngle - MathHelper.PiOver2) * 2;

            // Depth one below the enemy's depth value.
            DepthValue = stuckTarget.DepthValue - 1;
        }

        #endregion

        #region Update

        public override void UpdateEnd(GameTime gameTime)
        {
            if (stuckTarget != null && !stuckTarget.IsDestroyed)
            {
                Gravity = 0f;
                // The enemy's rotation since the start, minus the recorded angle difference,
                // shifts the placement angle. Sin is subtracted because screen y grows downward.
                float angle = MathHelper.PiOver2 + (stuckTargetStartAngle - stuckTarget.Angle - stuckTargetAngleDifference);
                if (1 - (int)stuckTarget.SpriteEffect != stuckStartFacing)
                {
                    angle += flipAngleCorrection;
                }
                Position = new Vector2(stuckTarget.Position.X + (float)Math.Cos(angle) * stuckOffset,
                    stuckTarget.Position.Y - (float)Math.Sin(angle) * stuckOffset);
                // The arrow turns by the same amount as the enemy. With the facing flipped, the
                // angle is mirrored around Pi instead.
                Angle = stuckTarget.Angle - stuckTargetStartAngle + stuckStartAngle;
                if (1 - (int)stuckTarget.SpriteEffect != stuckStartFacing)
                {
                    Angle = stuckTarget.Angle + stuckTargetStartAngle + MathHelper.Pi - stuckStartAngle;
                }
            }
            else
            {
                Gravity = 0.25f;
                FrameIndex = 0;
            }

            // Checked in both states, so a stuck arrow carried below the scene is removed too.
            if (Position.Y > Scene.Height)
            {
                Destroy();
            }

            base.UpdateEnd(gameTime);
        }

        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            // While the arrow holds an enemy reference, it draws at a depth just below the
            // enemy's, so it stays layered with it.
            if (stuckTarget != null)
            {
                SpriteBatch.Draw(Sprite.Texture, Position,
                Sprite.GetSourceRectangle(FrameIndex), Blending, Angle, Sprite.GetOrigin(SpriteEffect),
                Scale, SpriteEffect, stuckTarget.Depth - 0.0000001f);
            }
            else
            {
                SpriteBatch.Draw(Sprite.Texture, Position,
                Sprite.GetSourceRectangle(FrameIndex), Blending, Angle, Sprite.GetOrigin(SpriteEffect),
                Scale, SpriteEffect, Depth);
            }
        }

        #endregion
    }
}
