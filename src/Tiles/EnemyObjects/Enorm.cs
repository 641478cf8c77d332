/*
 * Runs a boss that leaps up out of the ground near the nearest player, trailing a chain of
 * EnormParts, and falls back under. The constructor links each part to the one before it, with the
 * first part following the boss, and marks the last part as the attacking, invulnerable tail. The
 * jump timer places the boss below ground near the player, aims it upward within a limited cone,
 * sets its speed and pulls every part to the boss. Update plays a dirt burst and screen shake when
 * the head enters the ground. Once the boss is out of the scene and falling, with every part deep
 * enough, Update schedules the next jump.
 */
using System;
using Microsoft.Xna.Framework;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles.EnemyObjects
{
    public class Enorm : Boss
    {
        private bool newLocation = true;
        private bool splash;
        private Timer jumpTimer;

        public Enorm(BattleScene scene, Vector2 position)
            : base(scene, position, Enemies.Enorm)
        {
            this.Sprite = SpriteLibrary.Get("Enemies/Enorm");
            this.Life = 1000f;
            this.moveTowardTarget = false;
            this.Damage = 15;
            this.dropConstantMoney = true;
            this.CooldownTime = 45;
            this.StopMoveWhenAttacked = false;
            this.PushbackPossible = false;
            this.MovementImages = 1;
            this.VariableSize = false;
            this.changeScaleY = false;
            this.UnitDamageFactor = 0.6f;
            this.cannotCrossGround = false;
            this.deathSound = "BossDie";
            this.updateGotoPoint = false;
            this.Gravity = 0.25f;

            EnormPart nextEnormPart = null;
            // With a difficulty factor of 2 this builds 14 parts. Each new part follows the
            // previously built one, and that part in turn gets the new one as its follower.
            for (int i = 0; i < 7 * GameEngine.GetDifficultyFactor(GameEngine.Difficulty); i++)
            {
                var enormPart = new EnormPart(BattleScene, this.Position);
                enormPart.DepthValue = this.DepthValue - 1;
                if (nextEnormPart != null)
                {
                    enormPart.FollowPart = nextEnormPart;
                    nextEnormPart.FollowerPart = enormPart;
                }
                else
                {
                    enormPart.FollowPart = this;
                }

                nextEnormPart = enormPart;
            }

            // The last part built is the end of the chain. It gets its own frame, a vertical flip,
            // the ability to attack and invulnerability.
            nextEnormPart.FrameIndex = 3;
            nextEnormPart.SpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipVertically;
            nextEnormPart.Life = 1000f;
            nextEnormPart.AttackPossible = true;
            nextEnormPart.Invulnerable = true;

            this.AudioPlayer.ChangeMusic("Enorm");
            BattleScene.BrightnessFactorGoto = 0.5f;

            this.jumpTimer = new Timer(this, this);
            this.jumpTimer.Start(590);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // The sprite rotation follows the travel direction so the head points where it is
            // moving.
            this.Angle = Direction;

            // A vertical speed between -3 and 3 while above ground means the arc is near its top.
            // This re-arms the splash so it plays again when the head lands.
            if (SpeedVector.Y < 3f && SpeedVector.Y > -3f && Position.Y < BattleScene.GROUND_LEVEL)
            {
                this.splash = true;
            }

            if (this.splash && Position.Y >= BattleScene.GROUND_LEVEL)
            {
                this.splash = false;
                this.AudioPlayer.PlaySound("Enorm", this);

                // Spreads 20 dirt particles 10 pixels apart from X - 100 to X + 90. Their
                // directions fan from -0.5 to 0.45 in steps of 0.05, and all move at the boss's
                // own speed.
                for (int i = 0; i < 20; i++)
                {
                    var particle = BattleScene.CreateParticle(new Vector2(this.Position.X - 100 + 10 * i, BattleScene.GROUND_LEVEL), ParticleTypes.Dirt);
                    particle.Speed = Speed;
                    particle.Direction = -0.5f + i * 0.05f;
                }

                BattleScene.Shake = Speed;
            }

            if (IsOutsideScene)
            {
                // A new round may start only when every part is at least 160 below GROUND_LEVEL,
                // so no part of the chain is left above ground.
                bool newRound = true;
                foreach (EnormPart enormPart in Scene.GetEntities(typeof(EnormPart)))
                {
                    if (enormPart.Position.Y < BattleScene.GROUND_LEVEL + 160)
                    {
                        newRound = false;
                        break;
                    }
                }

                // newLocation stops a jump from being scheduled again on every frame after the
                // first one. The delay shrinks as speed grows: a speed of 20 gives 15.
                if (!newLocation && SpeedVector.Y > 0f)
                {
                    if (newRound)
                    {
                        newLocation = true;
                        this.jumpTimer.Start((int)(300f / Speed));
                    }
                }
            }
        }

        public override void OnTimerSignal(Timer timer)
        {
            if (timer == this.jumpTimer)
            {
                if (!Appeared)
                {
                    Appeared = true;
                }

                var target = this.Scene.Nearest(Position, typeof(Player));
                if (target != null)
                {
                    // difference is how far the player stands above the emerge height. For a
                    // difference of 300, X lands between target X - 510 and target X + 509, and
                    // the boss starts below GROUND_LEVEL + 60 by half its frame height.
                    float difference = BattleScene.GROUND_LEVEL + 60 - target.Position.Y;
                    Position = new Vector2(
                        target.Position.X - (500f + difference / 30f) + GameEngine.Random.Next(1000 + (int)(difference / 15f)), 
                        BattleScene.GROUND_LEVEL + 60 + Sprite.FrameHeight / 2
                    );

                    Direction = HelpFunctions.Angle(Position, target.Position);
                    // Keeps Direction within 0.6 radians of 0 on either side of the wrap at 2π.
                    if (Direction < (float)Math.PI)
                    {
                        if (Direction > 0.6f)
                        {
                            Direction = 0.6f;
                        }
                    }
                    else if (Direction < (float)Math.PI * 2 - 0.6f)
                    {
                        Direction = (float)Math.PI * 2 - 0.6f;
                    }

                    // Players standing lower than 300 above the emerge height get a random tilt of
                    // up to ±0.1.
                    if (difference < 300f)
                    {
                        Direction += 0.1f - (float)GameEngine.Random.NextDouble() * 0.2f;
                    }

                    // A direction within 0.25 of 0 is pushed out to 0.25 or -0.25, chosen at
                    // random.
                    if (Direction < 0.25f || Direction > (float)Math.PI * 2 - 0.25f)
                    {
                        Direction = 0.25f - GameEngine.Random.Next(2) * 0.5f;
                    }

                    // Speed rises as life falls. At full life, with a zero random part and zero
                    // difference, it is (14 - 2) × 1.5 = 18. Near zero life the same values give
                    // 21.
                    Speed = (14f - Life / LifeMax * 2f + (float)GameEngine.Random.NextDouble() * 3f + difference / 125f) * 1.5f;

                    // Every part is moved to the new head position so the chain leaves the ground
                    // from the same point.
                    foreach (EnormPart enormPart in Scene.GetEntities(typeof(EnormPart)))
                    {
                        enormPart.Position = this.Position;
                    }

                    newLocation = false;
                    // The head is still at or below GROUND_LEVEL here, so the next Update plays
                    // the burst for the boss's exit from the ground.
                    splash = true;
                }
            }

            base.OnTimerSignal(timer);
        }

        protected override void OnDestroyed()
        {
            this.AudioPlayer.ChangeMusic("Battle");

            // Stops every remaining part from spawning poison once the boss is gone.
            foreach (EnormPart enormPart in Scene.GetEntities(typeof(EnormPart)))
            {
                enormPart.SpawnPoison = false;
            }

            base.OnDestroyed();
        }
    }
}
