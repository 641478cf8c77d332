/*
 * Runs a placed unit that swings a staff arm toward its aim and fires chain lightning from the
 * staff tip. OnAimChange turns aimAngle into the arm's rotation and the staff tip position. Update
 * resets the idle aim when there is no live target. When aim is locked on a live target and
 * cooldown is 0, Update spawns a ChainLighting aimed from the tip at the target and restarts the
 * cooldown. Draw draws the arm over the body.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Tiles;
using TheDefender2.Scenes;
using TheDefender2.Tiles.Bullets;

namespace TheDefender2.Tiles.PlaceableObjects
{
    public class Wizard : Unit
    {
        private float armAngle;
        private Vector2 armOffset = new Vector2(0f, -65f);
        private Vector2 staffEnd;
        private Sprite arm;

        public Wizard(BattleScene scene, Vector2 position, Player owner)
            : base(scene, position, owner)
        {
            this.Sprite = SpriteLibrary.Get("Units/Wizard");
            this.arm = SpriteLibrary.Get("Units/WizardArm");

            this.sizeAreaSize = 100;
            this.aimSpeed = 0.15f;
            this.weaponRange = 600;
            this.cooldownTime = 100;
            this.targetAngle = -0.175f;
            this.aimAngle = -0.175f;
            this.xJumpOffset = 50f;

            // Sets armAngle and staffEnd before the first Update or Draw reads them.
            this.OnAimChange();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (target == null || (target != null && target.IsDestroyed))
            {
                // factor is 1 for SpriteEffects.None and -1 for FlipHorizontally. The idle aim is
                // therefore -0.175 when facing one way and +0.175 when mirrored.
                this.targetAngle = -0.175f * (1 - (int)SpriteEffect * 2);
            }

            if (aimLocked && target != null && !target.IsDestroyed && cooldown == 0)
            {
                var chainLighting = new ChainLighting(this.BattleScene, this.staffEnd, this.Owner);
                // Stretches the sprite so its width is 1.05 × weaponRange. With a range of 600 and
                // a 200-pixel frame, the x scale is 3.15.
                chainLighting.Scale = new Vector2((float)this.weaponRange / (chainLighting.Sprite.FrameWidth) * 1.05f, 1f);
                chainLighting.Angle = HelpFunctions.Angle(this.staffEnd, target.Position) - (float)Math.PI / 2;
                chainLighting.Damage = 50f;
                chainLighting.Chains = 2;
                chainLighting.UnitBullet = true;

                AudioPlayer.PlaySound("Lighting", this);
                this.cooldown = this.cooldownTime;
            }
        }

        protected override void OnAimChange()
        {
            int factor = (1 - (int)this.SpriteEffect * 2);
            // The arm sits 0.25 back from the aim, with the offset mirrored for the flipped
            // sprite.
            this.armAngle = this.aimAngle - 0.25f * factor;

            float angle = (float)Math.PI / 2 - this.armAngle + 0.5f * factor;
            // The tip is 70 pixels from the shoulder, which is 65 above Position. For an aimAngle
            // of -0.175 and a factor of 1, armAngle is -0.425 and angle is about 2.496. That
            // places the tip near Position + (-56, -107).
            this.staffEnd = this.Position + armOffset + new Vector2((float)Math.Cos(angle) * 70, -(float)Math.Sin(angle) * 70);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // The arm's layer depth is 1e-6 off the body's Depth.
            SpriteBatch.Draw(
                this.arm.Texture,
                this.Position + this.armOffset,
                this.arm.GetSourceRectangle(0),
                this.Blending,
                this.armAngle,
                this.arm.GetOrigin(this.SpriteEffect),
                this.Scale,
                this.SpriteEffect, this.Depth - (float)1e-6
            );
        }
    }
}
