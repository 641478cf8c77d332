/*
 * Butterflies drift toward a random side of the battle scene and are destroyed once they leave the
 * left, right or bottom edge. A collision sets Stage to 1. The next Update turns that into a
 * one-time fall: gray, fast, unanimated, Stage 2. The first attacking bullet to hit a flying
 * butterfly adds to its player's kill count, and certain counts spawn a ButterflyLord. On
 * difficulties above Normal, touching an enemy turns the butterfly into an EvilButterfly.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Scenes;
using TheDefender2.Tiles.Bullets;
using TheDefender2.Tiles.EnemyObjects;

namespace TheDefender2.Tiles
{
    public class Butterfly : BrightnessObject
    {
        /// <summary>
        /// 0 is flying, 1 is hit and waiting for Update, 2 is falling.
        /// </summary>
        int stage = 0;

        public int Stage { get => stage; private set => stage = value; }

        public Butterfly(BattleScene scene, Vector2 position)
            : base(scene, position)
        {
            this.Sprite = this.SpriteLibrary.Get("Butterfly");

            // Random size factor in [0.5, 0.75).
            this.Scale *= 0.5f + (float)this.GameEngine.Random.NextDouble() * 0.25f;
            this.FrameSpeed = 0.25f;

            // The target X is either 0 or the scene width. The target Y lies within -200 to +199
            // of the current height, but never greater than GROUND_LEVEL - 90.
            this.Direction = HelpFunctions.Angle(this.Position, new Vector2( this.GameEngine.Random.Next(2) * this.Scene.Width, Math.Min(this.Position.Y - 200 + this.GameEngine.Random.Next(400), BattleScene.GROUND_LEVEL - 90)));
            // Speed in [1, 2).
            this.Speed = 1f + (float)this.GameEngine.Random.NextDouble();
            this.Angle = this.Direction - MathHelper.PiOver2;

            if (this.Direction > MathHelper.Pi)
                this.SpriteEffect = SpriteEffects.FlipHorizontally;
        }

        public override void Update(GameTime gameTime)
        {
            // Stage 1 is advanced to 2 at once, so this fall setup runs a single time.
            if (this.Stage == 1)
            {
                this.Blending = Color.Gray;
                // Floor(Direction / Pi) is 0 for a direction in [0, Pi) and 1 in [Pi, 2Pi). The
                // factor (1 - 2k) is therefore +1 or -1, giving Pi - 0.35 or Pi + 0.35.
                this.Direction = MathHelper.Pi - (1 - (int)Math.Floor(this.Direction / MathHelper.Pi) * 2) * 0.35f;
                this.Speed = 10;
                this.Angle = this.Direction - MathHelper.PiOver2;
                this.FrameSpeed = 0;

                this.Stage = 2;
            }

            // Nothing checks the top edge, so a butterfly above the scene is kept.
            if (this.Position.X < 0 || this.Position.X > this.Scene.Width || this.Position.Y > this.Scene.Height)
                this.Destroy();

            base.Update(gameTime);
        }

        /// <summary>
        /// Will be called by a Arrow.
        /// </summary>
        /// <param name="other">The Arrow.</param>
        public void Collide(Bullet other)
        {
            // Only a flying butterfly counts. Once Stage leaves 0, later bullets add no kills.
            if (this.Stage == 0 && other.Attack)
            {
                this.AudioPlayer.PlaySound("ButterflyHit", this);
                this.Stage = 1;
                IncreaseButterfliesSlain(this.BattleScene, other.Player);
            }
        }

        /// <summary>
        /// Increments the player's tally, then spawns a ButterflyLord when the new total equals a
        /// listed milestone. Counts not listed spawn nothing.
        /// </summary>
        public static void IncreaseButterfliesSlain(BattleScene scene, Player player)
        {
            scene.GameEngine.GetPlayerInfo(player.Index).ButterfliesKilled += 1;
            // The count is read after incrementing, so the 10th butterfly brings the first lord.
            switch (scene.GameEngine.GetPlayerInfo(player.Index).ButterfliesKilled)
            {
                case 10:
                    // Every case spawns at x -50, 140 above GROUND_LEVEL; only DangerFactor and
                    // Name differ.
                    ButterflyLord protector = new ButterflyLord(scene, new Vector2(-50, scene.GROUND_LEVEL - 140));
                    protector.DangerFactor = 1;
                    protector.Name = "Butterfly protector";
                    break;
                case 15:
                    ButterflyLord elite = new ButterflyLord(scene, new Vector2(-50, scene.GROUND_LEVEL - 140));
                    elite.DangerFactor = 1.5f;
                    elite.Name = "Butterfly elite";
                    break;
                case 20:
                    ButterflyLord royal = new ButterflyLord(scene, new Vector2(-50, scene.GROUND_LEVEL - 140));
                    royal.DangerFactor = 2f;
                    royal.Name = "Butterfly royal";
                    break;
                case 25:
                    ButterflyLord queen = new ButterflyLord(scene, new Vector2(-50, scene.GROUND_LEVEL - 140));
                    queen.DangerFactor = 3f;
                    queen.Name = "Butterfly queen";
                    break;
                case 30:
                    ButterflyLord lastDefender = new ButterflyLord(scene, new Vector2(-50, scene.GROUND_LEVEL - 140));
                    lastDefender.DangerFactor = 4f;
                    lastDefender.Name = "Butterfly last defender";
                    break;
                case 50:
                    ButterflyLord god = new ButterflyLord(scene, new Vector2(-50, scene.GROUND_LEVEL - 140));
                    god.DangerFactor = 6f;
                    god.Name = "Butterfly GOD";
                    break;
                case 100:
                    ButterflyLord wtf = new ButterflyLord(scene, new Vector2(-50, scene.GROUND_LEVEL - 140));
                    wtf.DangerFactor = 10;
                    wtf.Name = "Butterfly WTF";
                    break;
                case 1337:
                    ButterflyLord leet = new ButterflyLord(scene, new Vector2(-50, scene.GROUND_LEVEL - 140));
                    leet.DangerFactor = 30;
                    leet.Name = "1337";
                    break;
            }
        }

        /// <summary>
        /// Will be called by an enemy.
        /// </summary>
        /// <param name="other">The enemy.</param>
        public void Collide(Enemy other)
        {
            // Below that difficulty the butterfly just falls, and no player's tally is increased.
            if (this.GameEngine.Difficulty > Difficulties.Normal)
            {
                new EvilButterfly(this.BattleScene, this.Position);
                this.Destroy();
            }
            else
                this.Stage = 1;
        }
    }
}
