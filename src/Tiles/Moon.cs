/*
 * A background moon that falls to the ground when struck by an attacking player's weapon. Collide
 * starts the fall only while the moon is still at its start position, by giving it gravity and a
 * new depth value. Update caps the fall speed at 50. On reaching the ground it stops the moon,
 * plays a sound, shakes the scene and throws out dirt particles.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles
{
    public class Moon : BrightnessObject
    {
        public Moon(BattleScene scene, Vector2 position)
            : base(scene, position)
        {
            this.Sprite = SpriteLibrary.Get("Moon");

            this.DepthValue = 1000;
        }

        public void Collide(Weapon other)
        {
            // Once the moon has moved away from StartPosition, later hits no longer restart the
            // fall or replay the sound.
            if (other.Player.Attacking && this.Position == this.StartPosition)
            {
                this.AudioPlayer.PlaySound("MoonFall", this);

                this.Gravity = 0.5f;
                this.DepthValue = 15;
            }

            // Set on every collision, even when the weapon's player is not attacking.
            this.GameEngine.GetPlayerInfo(other.Player.Index).StruckTheMoon = true;
        }

        public override void Update(GameTime gameTime)
        {
            if (this.Gravity > 0)
            {
                if (this.Speed > 50)
                {
                    this.Speed = 50;
                }
                // Landing snaps Y to 25 above ground level and sets Gravity to 0, so the fall
                // check above is skipped from then on and this block runs only once.
                if (this.Position.Y >= BattleScene.GROUND_LEVEL - 25)
                {
                    this.Position = new Vector2(this.Position.X, BattleScene.GROUND_LEVEL - 25);
                    this.Gravity = 0;
                    this.Speed = 0;

                    this.AudioPlayer.PlaySound("Dong", 2f);
                    this.BattleScene.Shake = 50;

                    for (int t = 0; t < 30; t++)
                    {
                        Particle particle = this.BattleScene.CreateParticle(this.Position + new Vector2(0, 50), ParticleTypes.Dirt);
                        particle.Speed = 5 + this.GameEngine.Random.Next(10);
                        // Gives each dirt particle a random direction value between -1 and 1.
                        particle.Direction = 1 - (float)this.GameEngine.Random.NextDouble() * 2;
                        particle.DepthValue = this.DepthValue + 1;
                    }
                }
            }

            base.Update(gameTime);
        }
    }
}
