/*
 * Bouncing sheep that crosses the scene. It launches left or right at a random speed under
 * gravity, bleats on each bounce off the ground, and removes itself once fully past either side. A
 * bullet hit after its first bounce kills it, leaving money and blood. On Impossible difficulty
 * the kill also releases four Stiggies.
 */
using System;
using Microsoft.Xna.Framework;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles
{
    public class Sheep : BrightnessObject
    {
        private bool touchedGround;

        public Sheep(BattleScene scene, Vector2 position)
            : base(scene, position)
        {
            Sprite = SpriteLibrary.Get("CheapSheep");
            // Speed is uniform in [6, 9).
            Speed = 6 + (float)GameEngine.Random.NextDouble() * 3;
            // Half the time it moves left and uses frame 1.
            if (GameEngine.Random.NextDouble() < 0.5f)
            {
                FrameIndex = 1;
                Direction = -MathHelper.PiOver2;
            }
            else
            {
                Direction = MathHelper.PiOver2;
            }
            Gravity = 0.5f;
            AudioPlayer.PlaySound("Sheep", this);
            DepthValue = 350;
        }

        public override void Update(GameTime gameTime)
        {
            // Bounces only when below ground and still moving down, so it is not launched again
            // while rising back out.
            if (Position.Y > BattleScene.GROUND_LEVEL && SpeedVector.Y > 0)
            {
                AudioPlayer.PlaySound("Sheep", this);
                // Keeps its horizontal speed and gets an upward speed between 8 and 16.
                SpeedVector = new Vector2(SpeedVector.X, -8 - (float)GameEngine.Random.NextDouble() * 8);
                touchedGround = true;
            }

            // Destroyed once its centre is half a bounding-box width past either scene edge.
            if (Position.X < -BoundingBox.Width / 2 || Position.X > Scene.Width + BoundingBox.Width / 2)
            {
                Destroy();
            }
            
            base.Update(gameTime);
        }

        public void Collide(Bullet other)
        {
            // Only bullets with Attack set count, and only after the sheep has touched the ground
            // once; other hits leave it alive.
            if (other.Attack && touchedGround)
            {
                AudioPlayer.PlaySound("SheepDead", this);

                // Money worth 75 appears 35 units above the sheep.
                new Money(BattleScene, Position - new Vector2(0, 35), 75);
                for (int i = 0; i < 15; i++)
                {
                    Particle particle = BattleScene.CreateParticle(new Vector2(Position.X, Position.Y - 25), ParticleTypes.Blood);
                    particle.Speed = 10;
                }
                if (GameEngine.Difficulty == Difficulties.Impossible)
                {
                    AudioPlayer.PlaySound("StiggyEgg", this);
                    for (int i = 0; i < 4; i++)
                    {
                        Timer timer;
                        Enemy stiggy = new EnemyObjects.Stiggy(BattleScene, Position);
                        // Each Stiggy gets a random direction in [-Pi/2, Pi/2) and a speed of 15.
                        stiggy.Direction = (float)GameEngine.Random.NextDouble() * MathHelper.Pi - MathHelper.PiOver2;
                        stiggy.Speed = 15;
                        stiggy.AttackPossible = false;
                        stiggy.Invulnerable = true;
                        // stiggy is declared inside the loop, so each delegate captures its own
                        // instance. That instance cannot attack and is invulnerable until its
                        // timer, started with 25, fires.
                        timer = new Timer(stiggy);
                        timer.Alarm += delegate(Timer sender)
                        {
                            stiggy.AttackPossible = true;
                            stiggy.Invulnerable = false;
                        };
                        timer.Start(25);
                    }
                }

                Destroy();
            }
        }
    }
}
