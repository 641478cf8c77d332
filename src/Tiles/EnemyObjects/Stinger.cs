/*
 * A boss part that drops nothing and does not count as a kill. When spawned at or beyond the
 * scene's left or right edge, it is moved horizontally near a random player. It dives towards a
 * point below ground level, then turns upward once it gets low enough. It fades in, and after its
 * timer fires it fades out and destroys itself.
 */
using Microsoft.Xna.Framework;
using System;
using System.Linq;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles.EnemyObjects
{
    public class Stinger : Enemy
    {
        #region Fields

        bool fadeAway;
        Timer fadeAwayTimer;

        #endregion

        #region Constructor

        public Stinger(BattleScene scene, Vector2 position)
            : base(scene, position, Enemies.NoDrops)
        {
            Sprite = SpriteLibrary.Get("Enemies/Stinger");

            updateGotoPoint = false;

            CountsAsKill = false;

            Life = 10f;
            MoveSpeed = 15f;
            Damage = 5f;
            Weight = 25f;
            CooldownTime = 30;

            BossPart = true;

            // Only an edge spawn is moved, and only when a player exists; otherwise it keeps its
            // given X.
            if (Position.X <= 0f || Position.X >= Scene.Width)
            {
                if (BattleScene.GetEntities(typeof(Player)).Count > 0)
                {
                    Player randomPlayer = (Player)BattleScene.GetEntities(
                        typeof(Player))[GameEngine.Random.Next(
                        BattleScene.GetEntities(typeof(Player)).Count)];
                    // Next(600) yields 0 to 599, so X lands anywhere from 300 left to 299 right of
                    // the chosen player.
                    Position = new Vector2(randomPlayer.Position.X - 300f + GameEngine.Random.Next(600), Position.Y);
                }
            }

            gotoPosition = new Vector2(Position.X + 150f, BattleScene.GROUND_LEVEL + 60);
            GotoAngle = HelpFunctions.Angle(Position, gotoPosition);
            gotoAngleSpeed = 10f;

            Alpha = 0f;

            fadeAwayTimer = new Timer(this, this);
            fadeAwayTimer.Start(200);
        }

        #endregion

        #region Update

        public override void Update(GameTime gameTime)
        {
            if (Position.Y > BattleScene.GROUND_LEVEL - 90)
            {
                // The target is x 150 further along the sign of the offset from StartPosition, and
                // y 0, so the stinger keeps moving away horizontally as it climbs. With zero
                // offset, the target is straight above it.
                gotoPosition = new Vector2(Position.X + Math.Sign(Position.X - StartPosition.X) * 150, 0f);
                GotoAngle = HelpFunctions.Angle(Position, gotoPosition);
            }

            if (Alpha < 1f && !fadeAway)
            {
                // The fade-in at 0.05 per update takes about 20 updates. It is skipped once
                // fadeAway is set, so the fade-out is never countered.
                Alpha += 0.05f;
            }

            if (fadeAway)
            {
                Alpha -= 0.05f;
                if (Alpha <= 0f)
                {
                    Destroy();
                }
            }

            base.Update(gameTime);
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Only the stinger's own fadeAwayTimer starts the fade. Every timer is still passed on to
        /// the base handler.
        /// </summary>
        public override void OnTimerSignal(Timer timer)
        {
            if (timer == fadeAwayTimer)
            {
                fadeAway = true;
            }

            base.OnTimerSignal(timer);
        }

        #endregion
    }
}
