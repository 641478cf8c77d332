/*
 * Placeable cannon unit that leads its target and fires bolts after a short loading slide. Each
 * update it aims at where the target should be when a bolt moving 45 units per update arrives, and
 * the base class turns toward that angle. It then slides the bolt sprite out along the barrel 45
 * units per update. Once the offset reaches 150, the following update spawns the CannonBolt and
 * starts the cooldown. The holder frame is drawn separately at the depth captured while the cannon
 * was being placed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Scenes;
using TheDefender2.Tiles.Bullets;
using TheDefender2.Tiles.EnemyObjects;

namespace TheDefender2.Tiles.PlaceableObjects
{
    public class Cannon : Unit
    {
        private Sprite boltSprite;
        private Vector2 boltPosition;
        /// <summary>
        /// How far the loaded bolt has slid along the barrel; any nonzero value means a firing
        /// sequence is under way.
        /// </summary>
        private int boltOffset;
        /// <summary>
        /// Set when the slide finishes; the bolt itself is spawned on the next update.
        /// </summary>
        private bool boltFire;
        /// <summary>
        /// Holder depth, frozen at the unit's depth during positioning so that the change in
        /// PositionFinished does not move the holder.
        /// </summary>
        private float holderDepth;

        public Cannon(BattleScene scene, Vector2 position, Player owner)
            : base(scene, position, owner)
        {
            Sprite = SpriteLibrary.Get("Units/Cannon");
            boltSprite = SpriteLibrary.Get("Bullets/CannonBolt");
            DepthValue = -15;
            yJumpOffset = -100;
            aimSpeed = 0.035f;
            weaponRange = 1000;
            cooldownTime = 120;
            sizeAreaSize = 150;
            groundOffsetY = 110;
            aimAngle = MathHelper.PiOver2;
            targetAngle = MathHelper.PiOver2;
        }
       
        public override void Update(GameTime gameTime)
        {
            if (Positioning)
            {
                holderDepth = Depth;
            }
            else if (target != null && !target.IsDestroyed)
            {
                // Travel time, in updates, at the bolt's speed of 45; the target's movement over
                // that time is added to its position. At 900 units with MoveSpeed 3, time is 20,
                // so the lead is 60 units along its GotoAngle.
                float time = Vector2.Distance(Position, target.Position) / 45;
                float xDist = (float)Math.Cos(MathHelper.PiOver2 - target.GotoAngle) * target.MoveSpeed * time;
                float yDist = -(float)Math.Sin(MathHelper.PiOver2 - target.GotoAngle) * target.MoveSpeed * time;

                targetAngle = HelpFunctions.Angle(boltPosition, new Vector2(target.Position.X + xDist, target.Position.Y + yDist));
            }

            base.Update(gameTime);

            // The bolt sits boltOffset units from the cannon along aimAngle; at offset 0 it is on
            // the cannon's position.
            boltPosition = Position + new Vector2((float)Math.Cos(MathHelper.PiOver2 - aimAngle) * boltOffset, -(float)Math.Sin(MathHelper.PiOver2 - aimAngle) * boltOffset);

            if (boltFire)
            {
                boltOffset = 0;

                CannonBolt bolt = new CannonBolt(BattleScene, boltPosition, Owner);
                bolt.Speed = 45;
                bolt.Direction = aimAngle;
                bolt.Angle = bolt.Direction;
                // Lifetime, in updates, spans weaponRange at the bolt's speed: 1000 / 45 truncates
                // to 22.
                bolt.ExistTime = (int)(weaponRange / bolt.Speed);
                AudioPlayer.PlaySound("Cannon", this);

                cooldown = cooldownTime;
                boltFire = false;
            }
            else if ((aimLocked && target != null && !target.IsDestroyed && cooldown == 0) || boltOffset > 0)
            {
                boltOffset += 45;

                if (boltOffset >= 150)
                {
                    boltFire = true;
                }
            }

            // Sprite rotation is the aim angle less a quarter turn, never flipped, so the barrel
            // follows aimAngle.
            Angle = aimAngle - MathHelper.PiOver2;
            SpriteEffect = SpriteEffects.None;
        }
        protected override void OnAimChange()
        {
        }

        protected override void PositionFinished()
        {
            // Applied only once positioning ends; holderDepth has already stopped tracking Depth
            // at that point.
            DepthValue -= 2;
            base.PositionFinished();
        }

        public override void Draw(GameTime gameTime)
        {
            if (boltOffset > 0)
            {
                // The loading bolt is drawn only during the slide, at a depth a hair behind the
                // cannon's.
                SpriteBatch.Draw(boltSprite.Texture, boltPosition, boltSprite.GetSourceRectangle(0), Blending, aimAngle, boltSprite.GetOrigin(SpriteEffect), Scale, SpriteEffects.None, Depth + 0.000001f);
            }

            // Frame 1 is drawn unrotated at holderDepth before the base draws the unit itself.
            SpriteBatch.Draw(Sprite.Texture, Position, Sprite.GetSourceRectangle(1), Blending, 0, Sprite.GetOrigin(SpriteEffects.None), Scale, SpriteEffects.None, holderDepth);
            base.Draw(gameTime);
        }
    }
}
