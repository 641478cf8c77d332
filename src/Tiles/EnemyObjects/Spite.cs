/*
 * A ranged enemy that walks toward its target until the nearest player is within 250 units, then
 * stands still and spits a Spiteling at that player. Each spit sets the cooldown, freezes the
 * sprite on its last frame, and starts a 30-tick timer. That timer's signal in OnTimerSignal puts
 * the frame back to 0.
 */
using System;
using Microsoft.Xna.Framework;
using TheDefender2.Tiles.PlaceableObjects;
using TheDefender2.Tiles.Bullets;

namespace TheDefender2.Tiles.EnemyObjects
{
    public class Spite : Enemy
    {
        #region properties
        #endregion

        #region construction
        public Spite(Scenes.BattleScene scene, Vector2 position)
            : base(scene, position, Enemies.Spite)
        {
            this.Sprite = this.SpriteLibrary.Get("Enemies/Spite");

            this.Life = 21;
            this.MoveSpeed = 4.5f;
            this.Damage = 5;
            this.Weight = 75;
            this.CooldownTime = 100;
            // Keeps the base X offset and sets a Y offset between -149 and -50.
            this.targetOffset = new Vector2(this.targetOffset.X, -50 - GameEngine.Random.Next(100));

            resetFrameIndexTimer = new Timer(this, this);
        }
        #endregion


        #region on timer signal
        /// <summary>
        /// Created once in the constructor and restarted after each spit; not looping.
        /// </summary>
        Timer resetFrameIndexTimer;

        public override void OnTimerSignal(Timer timer)
        {
            if (timer == this.resetFrameIndexTimer)
            {
                this.FrameIndex = 0;
            }
            base.OnTimerSignal(timer);
        }
        #endregion


        #region update
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Stop moving when player is nearby.
            Player nearest = (Player)this.Scene.Nearest(this.Position, typeof(Player));

            // With no player in the scene this is false, and the enemy keeps moving.
            bool instantAttack = nearest != null && Vector2.Distance(this.Position, nearest.Position) < 250;

            this.Move = !instantAttack;

            // Spits only at cooldown 0; a spit sets it to CooldownTime, here 100.
            if (this.cooldown == 0)
            {
                if (instantAttack)
                {
                    if (this.LockedAngle && this.AttackPossible)
                    {
                        Spiteling s = new Spiteling(this.BattleScene, this.Position);
                        s.Speed = 20;
                        // Aimed 75 units above the player's position, with Y reduced by 75.
                        s.Direction = HelpFunctions.Angle(s.Position, nearest.Position - new Vector2(0, 75));
                        s.Angle = s.Direction - MathHelper.PiOver2;
                        s.SpriteEffect = this.SpriteEffect;

                        this.AudioPlayer.PlaySound("SpiteSpit", this);

                        this.cooldown = this.CooldownTime;
                        // The last frame stays as the spit pose until resetFrameIndexTimer fires.
                        this.FrameIndex = this.Sprite.Frames - 1;
                        this.resetFrameIndexTimer.Start(30);
                    }
                }
            }
        }
        #endregion
    }
}
