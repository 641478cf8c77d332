#region File Description
//-----------------------------------------------------------------------------
// Laser.cs
//
//
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TheDefender2.Scenes;
#endregion

namespace TheDefender2.Tiles
{
    /// <summary>
    /// Lazer object.
    /// </summary>
    public class Laser : BrightnessObject
    {
        /// <summary>
        /// Radians the beam turns per update. A full sweep of π/2 (about 1.571) takes about 105
        /// updates.
        /// </summary>
        private const float ANGLE_SPEED = 0.015f;

        /// <summary>
        /// Signed turn step, chosen once in the constructor.
        /// </summary>
        private float angleChange;

        /// <summary>
        /// Initializes a new Laser object.
        /// </summary>
        public Laser(BattleScene scene, Vector2 position)
            : base(scene, position)
        {
            Sprite = SpriteLibrary.Get("Laser");

            // Coin flip: the beam either starts at 5π/4 and turns down, or starts at 3π/4 and
            // turns up. In both cases it sweeps across the same quarter turn toward the other
            // edge.
            if (GameEngine.Random.Next(2) == 0)
            {
                Angle = MathHelper.Pi + MathHelper.Pi / 4;
                angleChange = -ANGLE_SPEED;
            }
            else
            {
                Angle = MathHelper.Pi / 4 * 3;
                angleChange = ANGLE_SPEED;
            }

            Alpha = 0.5f;
            // A Y scale of 20 stretches the sprite into a long, half-transparent beam.
            Scale = new Vector2(1.0f, 20.0f);
        }

        /// <summary>
        /// Updates the Laser object.
        /// </summary>
        /// <param name="gameTime">Game time.</param>
        public override void Update(GameTime gameTime)
        {
            Angle += angleChange;

            // The angle is wrapped into 0 to 2π before the range test, so the bounds compare
            // correctly.
            Angle = HelpFunctions.ToZeroToTwoPiFormat(Angle);

            // The beam is destroyed once it leaves the window from 3π/4 to 5π/4. The sound and
            // base update still run for that last frame.
            if (Angle < (MathHelper.Pi / 4 * 3) || Angle > (MathHelper.Pi + MathHelper.Pi / 4))
            {
                Destroy();
            }

            AudioPlayer.PlaySound("Laser", this);

            base.Update(gameTime);
        }

        /// <summary>
        /// Handles collisions with the players.
        /// </summary>
        /// <param name="other">Collision partner player.</param>
        public void Collide(Player other)
        {
            // Every collision call deals a flat 3 damage, whatever the difficulty.
            other.TakeDamage(3.0f);
        }
    }
}
