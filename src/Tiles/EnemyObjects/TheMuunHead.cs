/*
 * Runs the Muun boss head: it is pinned to a separate body object, stays invulnerable to pushback,
 * tracks the nearest player with its irises and now and then spits a fan of poison projectiles.
 * The constructor builds the body and subscribes to its angle changes, so the head rotates with
 * it. On difficulties other than Normal, a self-restarting timer keeps spawning rings of ghosts.
 * Taking damage makes every hand drop its grabbed player. Destruction drops the body and branches
 * by difficulty into the ending, a wave unlock, or a skull follow-up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles.EnemyObjects
{
    public class TheMuunHead : Boss
    {
        /// <summary>
        /// Rotation applied to both irises in Draw; Update recomputes it toward the nearest player.
        /// </summary>
        private float eyeAngle = MathHelper.Pi;

        private TheMuunBody body;

        /// <summary>
        /// Iris offsets from the head's centre, rebuilt each Update so they turn with the head's
        /// Angle.
        /// </summary>
        Vector2 eyeLeft, eyeRight;

        /// <summary>
        /// Extra distance added to the head's 600-unit offset from the body; set on a spit or on
        /// touching a player, then reduced by 1 per Update.
        /// </summary>
        private float mouthGap;

        /// <summary>
        /// While true, Update may fire spit volleys; a timer started in OnTimerSignal switches it
        /// on and off.
        /// </summary>
        private bool spit;

        private Sprite eye;

        private Sprite iris;

        public TheMuunHead(BattleScene scene, Vector2 position)
            : base(scene, position, Enemies.TheMuun)
        {
            eye = SpriteLibrary.Get("Enemies/TheMuunEye");
            iris = SpriteLibrary.Get("Enemies/TheMuunIris");
            Sprite = SpriteLibrary.Get("Enemies/TheMuunHead");

            // The body is placed 100 units right of the church's horizontal centre and 660 below
            // ground level.
            body = new TheMuunBody(BattleScene, new Vector2(
                BattleScene.Church.Position.X + BattleScene.Church.Sprite.FrameWidth / 2 + 100, BattleScene.GROUND_LEVEL + 660));
            // Keeps the head turned a quarter turn from the body, so eye offsets and spit aim
            // follow the body's motion.
            body.AngleChanged += delegate(Tile sender)
            {
                Angle = sender.Angle + MathHelper.PiOver2;
            };

            // One less than the body's depth value, so the head layers relative to the body.
            DepthValue = body.DepthValue - 1;
            Life = 1000;
            MoveSpeed = 0;
            Damage = 10;
            CooldownTime = 45;

            PushbackPossible = false;
            MovementImages = 0;
            VariableSize = false;
            changeScaleY = false;
            updateGotoPoint = false;
            GoTowardsGotoAngle = false;
            moveTowardsImageAngle = false;
            cannotCrossGround = false;
            AttackPossible = false;
            afterAttackImage = 0;

            Invulnerable = true;
            FrameSpeed = 0;
            Appeared = true;

            // Ghost waves are skipped only on Normal difficulty.
            if (GameEngine.Difficulty != Difficulties.Normal)
            {
                Timer createGhostsTimer = new Timer(this);
                createGhostsTimer.Alarm += delegate(Timer sender)
                {
                    // Lower remaining life means more ghosts: a life ratio of 1 gives 15 - 10 = 5
                    // ghosts, a ratio of 0.5 gives 10, and near zero gives 15.
                    int amount = 15 - (int)(Life / LifeMax * 10);
                    for (int i = 0; i < amount; i++)
                    {
                        Ghost aGhost = new Ghost(BattleScene, BattleScene.Church.Position + new Vector2(220, 480))
                        {
                            CountsAsKill = false,
                            Worth = 0,
                            Alpha = 0f
                        };

                        // Spreads the ghosts evenly around a full circle, so with 5 ghosts they
                        // sit 2π/5 apart.
                        aGhost.Direction = MathHelper.TwoPi / amount * i;
                        aGhost.Angle = aGhost.Direction - MathHelper.PiOver2;
                        // Pushes each ghost 100 units out along its own direction from the spawn
                        // point near the church.
                        aGhost.Position += HelpFunctions.GetPosition(Vector2.Zero, aGhost.Direction, 100);

                        aGhost.FadeTo(1, 0.1f);
                        aGhost.SnapImageAngle = false;

                        // Image-angle snapping stays off until this per-ghost timer fires, so the
                        // ghost keeps its hand-set outward angle for that span.
                        Timer snapTimer = new Timer(aGhost);

                        snapTimer.Alarm += delegate(Timer theTimer)
                        {
                            aGhost.SnapImageAngle = true;
                        };

                        snapTimer.Start(100);
                    }

                    AudioPlayer.PlaySound("GetReady");
                    // Re-arms its own timer, so waves repeat; the gap shrinks with life, e.g. 300
                    // at full life and 200 at half.
                    createGhostsTimer.Start(100 + (int)(Life / LifeMax * 200));
                };
                createGhostsTimer.Start(300);
            }
        }

        protected override void OnDestroyed()
        {
            // Lets the body fall; the Normal skull copies this gravity, so the line must stay
            // before that copy.
            body.Gravity = 0.5f;

            if (GameEngine.Difficulty == Difficulties.Normal || GameEngine.Difficulty == Difficulties.Hard)
            {
                foreach (Enemy e in Scene.GetEntities(typeof(Enemy)))
                {
                    e.RandomSelfdestruct(100);
                }
            }

            if (GameEngine.Difficulty == Difficulties.Normal)
            {
                // Speed and direction are set before the skull copies body.SpeedVector, so the
                // skull leaves with the same motion.
                body.Speed = 10;
                body.Direction = 0;

                var Skull = new BrightnessObject(BattleScene, Position);
                Skull.Sprite = Sprite;
                Skull.DepthValue = body.DepthValue - 1;
                Skull.Gravity = body.Gravity;
                Skull.Angle = Angle;
                Skull.FrameIndex = 1;
                Skull.SpeedVector = body.SpeedVector;

                AudioPlayer.PlaySound("Uhh");

                foreach (Player p in Scene.GetEntities(typeof(Player)))
                {
                    GameEngine.GetPlayerInfo(p.Index).WaveMaxNormal += 1;
                }

                AudioPlayer.FadeOutMusic(150);

                // The ending starts once the falling skull drops past 560 below ground level.
                Skull.PositionChanged += delegate(Tile sender)
                {
                    if (sender.Position.Y > BattleScene.GROUND_LEVEL + 560)
                    {
                        GameEngine.GotoEnding();
                    }
                };
            }
            else if (GameEngine.Difficulty == Difficulties.Hard)
            {
                foreach (Player p in Scene.GetEntities(typeof(Player)))
                {
                    GameEngine.GetPlayerInfo(p.Index).WaveMaxHard += 1;
                }

                AudioPlayer.PlaySound("TheMuun");
                AudioPlayer.FadeOutMusic(150);
            }
            else if (GameEngine.Difficulty == Difficulties.Impossible)
            {
                var Skull = new TheMuunSkull(BattleScene, Position);
                Skull.Angle = Angle;
                AudioPlayer.PlaySound("TheMuun");
            }

            base.OnDestroyed();
        }

        public override void TakeDamage(float damage)
        {
            base.TakeDamage(damage);

            // Every hit, not only a killing one, makes each hand release its grabbed player.
            foreach (TheMuunHand hand in Scene.GetEntities(typeof(TheMuunHand)))
            {
                hand.DropGrabbed();
            }
        }

        public override void OnTimerSignal(Timer timer)
        {
            // Spitting can start only on the base class's vulnerability timer, once life is at or
            // below two thirds, with a 1-in-4 chance.
            if (timer == turnVulnerableTimer && Life / LifeMax <= 0.6666667f && GameEngine.Random.Next(4) == 0)
            {
                spit = true;
                // Grabbing is switched off for the spit phase and restored when the phase timer
                // fires.
                body.SetGrabbing(false);

                Timer stopSpitTimer = new Timer(this);
                stopSpitTimer.Alarm += delegate(Timer sender)
                {
                    spit = false;
                    body.SetGrabbing(true);
                };
                stopSpitTimer.Start(250);
            }

            base.OnTimerSignal(timer);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // The two irises sit 110 units from the centre at slightly different angles, one on
            // each side.
            float theAngle = Angle + 1.85f - MathHelper.PiOver2;
            eyeLeft = HelpFunctions.GetPosition(Vector2.Zero, theAngle, 110);
            theAngle = Angle + 1.31f - MathHelper.PiOver2;
            eyeRight = HelpFunctions.GetPosition(Vector2.Zero, theAngle, 110);

            Tile player = Scene.Nearest(Position, typeof(Player));

            if (player != null)
            {
                eyeAngle = HelpFunctions.Angle(Position, player.Position) - MathHelper.PiOver2;

                // Each volley needs the spit phase, the base class allowing attacks, an expired
                // cooldown, and a 1-in-40 roll per Update.
                if (spit && AttackPossible && cooldown <= 0 && GameEngine.Random.Next(40) == 0)
                {
                    AudioPlayer.PlaySound("SpiteSpit", this);

                    mouthGap = 35;
                    cooldown = 60;

                    theAngle = HelpFunctions.Angle(Position, player.Position);

                    for (int i = 0; i < 10; i++)
                    {
                        var spiteling = new Spiteling(BattleScene, Position);
                        spiteling.Speed = 15.0f;
                        spiteling.Sprite = SpriteLibrary.Get("Enemies/Poison");

                        spiteling.Damage = Damage / 3;

                        // Ten projectiles fan out in 0.07-radian steps from 0.35 below the player
                        // angle to 0.28 above it.
                        spiteling.Direction = theAngle - 0.35f + 0.07f * i;
                        spiteling.Angle = spiteling.Direction - MathHelper.PiOver2;
                        spiteling.BossPart = true;
                    }
                }
            }

            if (mouthGap > 0)
            {
                mouthGap--;
            }
        }

        public override void UpdateEnd(GameTime gameTime)
        {
            // Position is rebuilt from the body every UpdateEnd, so anything that moves the head
            // elsewhere is overwritten; mouthGap briefly pushes it farther out.
            Position = HelpFunctions.GetPosition(body.Position, body.Angle + MathHelper.PiOver2, 600 + mouthGap);

            base.UpdateEnd(gameTime);
        }

        protected override void TouchingPlayer(Player player)
        {
            mouthGap = 25;

            base.TouchingPlayer(player);
        }

        public override void Draw(GameTime gameTime)
        {
            // The eye and both irises use small depth offsets from the head's own depth, so the
            // three layers stay distinct from the head sprite.
            SpriteBatch.Draw(eye.Texture, Position, eye.GetSourceRectangle(0),
                Blending, Angle, eye.GetOrigin(SpriteEffect), Scale, SpriteEffect, Depth + 0.0000002f);

            SpriteBatch.Draw(iris.Texture, Position + eyeLeft, iris.GetSourceRectangle(0),
                           Blending, eyeAngle, iris.GetOrigin(SpriteEffect), Scale, SpriteEffect, Depth + 0.0000001f);

            SpriteBatch.Draw(iris.Texture, Position + eyeRight, iris.GetSourceRectangle(0),
                           Blending, eyeAngle, iris.GetOrigin(SpriteEffect), Scale, SpriteEffect, Depth + 0.0000001f);

            base.Draw(gameTime);
        }
    }
}
