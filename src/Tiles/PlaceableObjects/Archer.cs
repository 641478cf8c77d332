/*
 * A placed archer unit that turns its bow toward the target chosen by Unit. While aim is locked
 * and the cooldown is zero, it draws the string back and then fires an arrow aimed where the
 * target is predicted to be. OnAimChange turns aimAngle and bowDraw into offsets for the bow ends,
 * the drawing hand and the arm. It also stores the hand as the weapon point that Unit aims from.
 * Draw layers the bow, arm, string and nocked arrow using those offsets.
 */
using System;
using Microsoft.Xna.Framework;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles.PlaceableObjects
{
    public class Archer : Unit
    { 
        private Sprite bow;
        /// <summary>
        /// How far the hand is pulled back: 0 at rest, counting down toward -20 while drawing. A
        /// negative value also makes Draw show the nocked arrow.
        /// </summary>
        private float bowDraw;

        private Sprite arrow;

        private Vector2 bowAttach, bowStart, bowEnd;
        private Vector2 handAttach, hand;
        private float armAngle, armScale;

        public Archer(BattleScene scene, Vector2 position, Player owner)
            : base(scene, position, owner)
        {
            this.Sprite = this.SpriteLibrary.Get("Units/Archer");
            this.bow = this.SpriteLibrary.Get("Units/ArcherBow");
            this.arrow = this.SpriteLibrary.Get("Bullets/Arrow");

            this.sizeAreaSize = 50;

            // Passed to PointAngleTowardsAngle as the turn step per update, much larger than
            // Unit's default of 0.0175.
            this.aimSpeed = 5;
            this.weaponRange = 750;
            this.cooldownTime = 50;

            this.targetAngle = 6;
            this.aimAngle = this.targetAngle;

            this.OnAimChange();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (this.target == null)
            {
                // With no target the bow rests at 1.5π − 1.2 when unflipped (dir 1), or 1.5π + 1.2
                // when flipped horizontally (dir -1).
                this.targetAngle = (float)(Math.PI * 1.5f) - 1.2f * (1 - ((int)this.SpriteEffect * 2));
            }

            if (this.aimLocked && this.target != null && !this.target.IsDestroyed && this.cooldown == 0)
            {
                // Each update of drawing lowers bowDraw by 1, so a shot takes 20 updates from
                // rest, after which bowDraw resets to 0.
                this.bowDraw--;
                if (this.bowDraw <= -20)
                {
                    this.bowDraw = 0;
                    Bullets.Arrow arrow = new Bullets.Arrow(this.BattleScene, this.Position + this.hand, this.Owner);
                    arrow.Speed = 25;
                    // Flight time in updates is distance divided by arrow speed; for example, 500
                    // units at speed 25 gives 20. This time is used both to lead the target along
                    // its GotoAngle at its MoveSpeed and to raise the aim against gravity.
                    float time = Vector2.Distance(this.Position, this.target.Position) / arrow.Speed;
                    float dX = (float)(Math.Cos(Math.PI * 0.5f - this.target.GotoAngle)) * this.target.MoveSpeed * time;
                    float dY = -(float)Math.Sin(Math.PI * 0.5f - this.target.GotoAngle) * this.target.MoveSpeed * time;

                    // The aim point is the predicted target position raised by Gravity × time² /
                    // 2, plus a random spread of up to ±0.1 radians.
                    arrow.Direction = HelpFunctions.Angle(arrow.Position,
                        new Vector2(this.target.Position.X + dX, this.target.Position.Y + dY - (arrow.Gravity * time / 2 * time))) - 0.1f + (float)this.GameEngine.Random.NextDouble() * 0.2f;
                    arrow.Angle = arrow.Direction;
                    // Lifetime in updates is range over speed: 750 / 25 gives 30, so the arrow
                    // travels about weaponRange.
                    arrow.ExistTime = (int)(this.weaponRange / arrow.Speed);

                    this.AudioPlayer.PlaySound("Arrow", arrow);

                    // Resets the cooldown to 50 updates; Unit counts it back down to 0 before the
                    // next draw can start.
                    this.cooldown = this.cooldownTime;
                }

                // Runs on every drawing update, so the hand and string follow bowDraw as it
                // changes.
                this.OnAimChange();
            }
            else
            {
                // When not drawing, bowDraw moves back up by 3 per update while it is below 0.
                if(this.bowDraw < 0)
                {
                    this.bowDraw += 3;
                }
            }
        }

        protected override void OnAimChange()
        {
            // dir is 1 when unflipped and -1 when flipped horizontally. It mirrors the x offsets
            // and swaps the two bow arm lengths, 35 and 25.
            int dir = 1 - ((int)this.SpriteEffect * 2);

            this.bowAttach = new Vector2(-5 * dir, -35);
            this.bowStart = new Vector2(this.bowAttach.X + (float)Math.Cos(-this.aimAngle + Math.PI) * (30 + 5 * dir), this.bowAttach.Y - (float)Math.Sin(-this.aimAngle + Math.PI) * (30 + 5 * dir));
            this.bowEnd = new Vector2(this.bowAttach.X + (float)Math.Cos(-this.aimAngle) * (30 - 5 * dir), this.bowAttach.Y - (float)Math.Sin(-this.aimAngle) * (30 - 5 * dir));

            this.handAttach = new Vector2(-5 * dir, -35);
            // The hand sits bowDraw units from the bow attach point, along the direction of
            // aimAngle − π/2. A negative bowDraw puts it on the opposite side.
            this.hand = new Vector2(this.bowAttach.X + (float)Math.Cos(this.aimAngle - (Math.PI / 2)) * this.bowDraw, this.bowAttach.Y + (float)Math.Sin(this.aimAngle - (Math.PI / 2)) * this.bowDraw);
            this.armAngle = HelpFunctions.Angle(this.hand, this.handAttach);
            // Stretches the arm sprite by distance over 15, so a 15-unit gap draws the arm at its
            // normal height.
            this.armScale = Vector2.Distance(this.hand, this.handAttach) / 15;

            // Unit measures targetAngle from Position + weapon, so the hand is the point the
            // archer aims from.
            this.weapon = this.hand;
        }

        public override void Draw(GameTime gameTime)
        {
            // Small depth offsets order the parts around the body. Bow frame 3 is at +1e-7, then
            // the arm, string, arrow, bow frame 0 and hand frame 2 step from -1e-7 down to -5e-7.
            this.SpriteBatch.Draw(this.bow.Texture, this.Position + handAttach, this.bow.GetSourceRectangle(3),
                this.Blending, this.aimAngle, this.bow.GetOrigin(this.SpriteEffect), this.Scale, this.SpriteEffect, this.Depth + 0.0000001f);

            base.Draw(gameTime);

            this.SpriteBatch.Draw(this.bow.Texture, this.Position + hand, this.bow.GetSourceRectangle(1),
                this.Blending, this.armAngle - (float)Math.PI, this.bow.GetOrigin(this.SpriteEffect), new Vector2(this.Scale.X, this.Scale.Y * this.armScale), this.SpriteEffect, this.Depth - 0.0000001f);

            this.SpriteBatch.DrawLine(this.Position + this.bowStart, this.Position + this.hand, this.Blending, 2, this.Depth - 0.0000002f);
            this.SpriteBatch.DrawLine(this.Position + this.hand, this.Position + this.bowEnd, this.Blending, 2, this.Depth - 0.0000002f);

            // The arrow is shown on the string only while bowDraw is negative, that is, while
            // drawing or easing back.
            if (this.bowDraw < 0)
            {
                this.SpriteBatch.Draw(this.arrow.Texture, this.Position + this.hand, this.arrow.GetSourceRectangle(0), this.Blending,
                    this.aimAngle, this.arrow.GetOrigin(Microsoft.Xna.Framework.Graphics.SpriteEffects.None), Vector2.One, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, this.Depth - 0.0000003f);
            }

            this.SpriteBatch.Draw(this.bow.Texture, this.Position + bowAttach, this.bow.GetSourceRectangle(0), this.Blending,
                this.aimAngle, this.bow.GetOrigin(this.SpriteEffect), this.Scale, this.SpriteEffect, this.Depth - 0.0000004f);

            this.SpriteBatch.Draw(this.bow.Texture, this.Position + hand, this.bow.GetSourceRectangle(2), this.Blending,
                this.aimAngle, this.bow.GetOrigin(this.SpriteEffect), this.Scale, this.SpriteEffect, this.Depth - 0.0000005f);
        }
    }
}
