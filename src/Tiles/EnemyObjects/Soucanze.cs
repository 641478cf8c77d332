/*
 * Defines the Soucanze boss, which carries 14 eyes and cycles between moving and attacking.
 * Attacks come from timer signals: a random teleport leads into a fire event, which chooses either
 * a laser or an eye volley. BackToNormal then restores movement. While attacking it can follow the
 * nearest player, and Update also adds random speed bursts that decay.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TheDefender2.Tiles.EnemyObjects
{
    public class Soucanze : Boss
    {
        /// <summary>
        /// Extra speed still left to remove from MoveSpeed after a burst; it counts down by 0.25
        /// per update.
        /// </summary>
        private float moveSpeedBonus;
        /// <summary>
        /// Slots 0 to 6 are outer eyes at fixed offsets. Slots 7 to 13 are inner eyes derived from
        /// them.
        /// </summary>
        private SoucanzeEye[] eyes = new SoucanzeEye[14];
        private Timer fireEventTimer;
        private bool shooting;
        private Laser laser;
        /// <summary>
        /// The player the boss hovers above during a fire event; null when not stalking.
        /// </summary>
        private Player stalk;

        public Soucanze(TheDefender2.Scenes.BattleScene scene, Vector2 position)
            : base(scene, position, Enemies.Soucanze)
        {
            Sprite = SpriteLibrary.Get("Enemies/Soucanze");
            // Ignores the given position and always enters at the top centre of the scene.
            Position = new Vector2(Scene.Width / 2, 0);
            fireEventTimer = new Timer(this, this);
            Life = 850;
            MoveSpeed = 7;
            // Contact damage grows with player count, for example 7 with two players.
            Damage = 5 + GameEngine.Players;
            dropConstantMoney = true;
            CooldownTime = 45;
            StopMoveWhenAttacked = false;
            PushbackPossible = false;
            MovementImages = 1;
            VariableSize = false;
            changeScaleY = false;
            UnitDamageFactor = 0.6f;
            for (int i = 0; i < 7; i++)
            {
                eyes[i] = new SoucanzeEye(BattleScene, Position, this);
                eyes[i].DepthValue = DepthValue - 1;
            }
            {
                int eyeIndex = 0;
                eyes[eyeIndex++].Position += new Vector2(5, 84);
                eyes[eyeIndex++].Position += new Vector2(-35, 75);
                eyes[eyeIndex++].Position += new Vector2(-70, 45);
                eyes[eyeIndex++].Position += new Vector2(-75, -10);
                eyes[eyeIndex++].Position += new Vector2(-65, -68);
                eyes[eyeIndex++].Position += new Vector2(-5, -85);
                eyes[eyeIndex++].Position += new Vector2(25, -80);
            }
            for (int i = 7; i < 14; i++)
            {
                // Turns each outer eye's offset into a polar angle and distance from the boss
                // centre. The matching inner eye goes 0.26 rad further round and 5 units closer,
                // and is drawn at a higher depth value than the body.
                eyes[i - 7].EyeAngle = HelpFunctions.Angle(Position, eyes[i - 7].Position);
                eyes[i - 7].EyeDistance = Vector2.Distance(Position, eyes[i - 7].Position);
                eyes[i] = new SoucanzeEye(BattleScene, Position, this);
                eyes[i].DepthValue = DepthValue + 2;
                eyes[i].EyeAngle = eyes[i - 7].EyeAngle + 0.26f;
                eyes[i].EyeDistance = eyes[i - 7].EyeDistance - 5;
            }
            AudioPlayer.FadeOutMusic();
            BattleScene.BrightnessFactorGoto = 0.5f;
        }

        protected override void OnDestroyed()
        {
            if (laser != null)
            {
                laser.Destroy();
            }
            foreach (SoucanzeEye eye in eyes.Where(x => !x.IsDestroyed))
            {
                // Eyes that are still alive lose a third of their life when the boss dies.
                eye.Life /= 1.5f;
            }
            base.OnDestroyed();
        }

        public override void OnTimerSignal(Timer timer)
        {
            if (timer == turnVulnerableTimer)
            {
                // On each vulnerability signal there is a 1-in-7 chance to start a fire event, but
                // only while the boss is moving and no fire event is already running.
                if (GameEngine.Random.Next(7) == 0 && Move
                    && (!fireEventTimer.IsRunning))//Shoot some beams
                {
                    fireEventTimer.Start(40);
                    AudioPlayer.PlaySound("Teleport", this);
                    // Fades out and back in at the same rate. The fade back in happens in
                    // switchEvent, 15 ticks later, when the boss also locks onto the nearest
                    // player and stops moving.
                    CommonTileFunctions.FadeTo(this, 0, 0.02f / 0.3f);
                    Timer switchEvent = new Timer(this);
                    switchEvent.Alarm += new Timer.TimerEventHandler((Timer sender) =>
                        {
                            CommonTileFunctions.FadeTo(this, 1, 0.02f / 0.3f);
                            stalk = (Player)Scene.Nearest(Position, typeof(Player));
                            Angle = MathHelper.PiOver2;
                            Move = false;
                            GoTowardsGotoAngle = false;
                            FrameIndex = 0;
                        });
                    switchEvent.Start(15);
                }
            }
            else if (timer == fireEventTimer)
            {
                // A tinted overlay left from a laser is cleared first, and the choice is retried
                // 30 ticks later.
                if (Scene.Overlay.GotoAlpha != 0)
                {
                    Scene.Overlay.GotoAlpha = 0;
                    fireEventTimer.Start(30);
                }
                else if (!shooting)
                {
                    // Outside Normal difficulty there is a 50% chance of a laser. Otherwise all
                    // eyes fire for 200 ticks, after which this timer fires again with shooting
                    // set and ends the attack. The laser branch does not restart the timer; the
                    // attack ends when the laser's Destroyed event calls BackToNormal.
                    if ((GameEngine.Difficulty != Difficulties.Normal) && GameEngine.Random.Next(2) == 0)
                    {
                        Scene.Overlay.GotoAlpha = 0.25f;
                        Scene.Overlay.GotoColor = Color.Red;
                        laser = new Laser(BattleScene, Position + new Vector2(0, 50));
                        laser.DepthValue = DepthValue - 1;
                        AudioPlayer.PlaySound("Laser", this);
                        FrameIndex = 1;
                        laser.Destroyed += new TileEventHandler((Tile sender) =>
                            {
                                BackToNormal();
                                laser = null;
                            });
                    }
                    else
                    {
                        foreach (SoucanzeEye eye in eyes)
                        {
                            eye.LetFire = true;
                        }
                        fireEventTimer.Start(200);
                    }
                    shooting = true;
                }
                else
                {
                    BackToNormal();
                    foreach (SoucanzeEye eye in eyes)
                    {
                        eye.LetFire = false;
                    }
                }
            }
            base.OnTimerSignal(timer);
        }

        /// <summary>
        /// Shared exit from a fire event: movement and steering resume, stalking stops, and the
        /// overlay is cleared.
        /// </summary>
        private void BackToNormal()
        {
            shooting = false;
            Move = true;
            GoTowardsGotoAngle = true;
            stalk = null;
            Scene.Overlay.GotoAlpha = 0;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // The boss music starts the first time the boss enters the view.
            if (!Appeared)
            {
                if (Scene.View.Area.Intersects(BoundingBox))
                {
                    AudioPlayer.ChangeMusic("Soucanze");
                    Appeared = true;
                }
            }
            //Start that ever-hated speeding up
            if (GameEngine.Random.Next(300) == 0
                && moveSpeedBonus <= 0)
            {
                moveSpeedBonus = 15;
                MoveSpeed += moveSpeedBonus;
            }
            if (moveSpeedBonus > 0)
            {
                MoveSpeed -= 0.25f;
                moveSpeedBonus -= 0.25f;
            }
            //Stalking behaviour
            if (stalk != null && laser == null)
            {
                Position = stalk.Position - new Vector2(0, 400);
            }
        }
    }
}
