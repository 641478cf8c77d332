/*
 * Boss that walks on two separately drawn legs and roars now and then. Update lets the base logic
 * run first, then advances the gait: one foot swings ahead, the body follows until it reaches the
 * leading foot, and then the other foot swings past. Each footfall shakes the screen. A roar fires
 * only while both legs are level. It raises the body angle, rains stingers (and Handsy enemies on
 * Hard or above) around the nearest player, and starts soundWaveTimer, whose signals keep emitting
 * sound waves while the cooldown stays high. Draw puts the back leg behind the body and the front
 * leg in front of it.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Scenes;

namespace  TheDefender2.Tiles.EnemyObjects
{
    public class Diepede : Boss
    {
        private bool legMovingBack;
        /// <summary>
        /// World X of the front foot; legBackX is the same for the back foot. The body's X always
        /// moves between the two.
        /// </summary>
        private float legFrontX;
        private float legAngleBack = 270;
        private Vector2 legEndBack;
        private float legBackX;
        private bool legMovingFront = true;
        private float legAngleFront = 270;
        private Vector2 legEndFront;
        private bool moving;
        private bool walk;
        private int legLength = 120;
        private int directionMultiplier = 1;
        /// <summary>
        /// Which leg steps next once the body has caught up with the leading foot.
        /// </summary>
        private bool nextLegIsFront;
        private bool roar;
        /// <summary>
        /// Grows by one with each roar, so every roar drops one more stinger than the last.
        /// </summary>
        private int extraStinger;
        private Timer soundWaveTimer;
        private Sprite leg;


        /// <summary>
        /// Both feet start at the body's position, so the first step begins with the legs straight
        /// under it.
        /// </summary>
        public Diepede(BattleScene scene, Vector2 position)
            : base(scene, position, Enemies.Diepede)
        {
            Sprite = SpriteLibrary.Get("Enemies/Walker");
            leg = SpriteLibrary.Get("Enemies/WalkerLeg");
            legFrontX = Position.X;
            legBackX = Position.X;
            legEndBack = Position;
            legEndFront = Position;
            dropConstantMoney = true;
            PushbackPossible = false;
            StopMoveWhenAttacked = false;
            moveTowardTarget = false;
            MovementImages = 1;
            VariableSize = false;
            UnitDamageFactor = 0.6f;
            deathSound = "BossDie";

            Life = 375;
            MoveSpeed = 15;
            Damage = 5;
            Weight = 500;
            CooldownTime = 40;

            soundWaveTimer = new Timer(this, this);
            
        }

        public override void OnTimerSignal(Timer timer)
        {
            // Each signal from turnVulnerableTimer gives a 1 in 7 chance of queuing a roar.
            if (timer == turnVulnerableTimer)
            {
                if (GameEngine.Random.Next(7) == 0)
                {
                    roar = true;
                }
            }
            else if (timer == soundWaveTimer)
            {
                // With SpriteEffects.None the wave direction is the body angle plus a quarter
                // turn; when flipped horizontally it is the body angle itself. The wave spawns 170
                // px from the body along that direction.
                float angle = Angle + (float)Math.PI / 2f * (1 - (int)SpriteEffect);
                SoundWave sw = new SoundWave(BattleScene, (Position + new Vector2(170 * (float)Math.Cos(angle), -20 - 170 * (float)Math.Sin(angle))));
                sw.Speed = 15; sw.Direction = Angle + (float)Math.PI / 2f; sw.Angle = Angle; sw.DepthValue = DepthValue+1;
                // Waves repeat every 3 timer units until cooldown drops to 25 or below.
                if (cooldown > 25)
                {
                    soundWaveTimer.AlarmTime = 3;
                    soundWaveTimer.Start();
                }
            }
 	        base.OnTimerSignal(timer);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // The legs count as reset when both feet are within 5 px in height and their angles
            // are within 0.09 rad of each other.
            bool legsAreReset = Math.Abs(legEndBack.Y - legEndFront.Y) < 5 && Math.Abs(legAngleFront - legAngleBack) < 0.09f;
            // Walking starts only if the target is over 80 px away horizontally, the cooldown is
            // zero and a player exists. It stops only once the legs are reset, so a step that has
            // begun is always finished.
            if (Math.Abs(gotoPosition.X - Position.X) > 80 && cooldown == 0 && (BattleScene.GetEntities(typeof(Player)).Count > 0))
                walk = true;
            else if (legsAreReset)
                walk = false;

            // Direction is chosen only between steps, so the boss never reverses in the middle of
            // a stride.
            if (legsAreReset) // Not moving
                directionMultiplier = Math.Sign(gotoPosition.X - Position.X); 

            Player p = (Player)BattleScene.Nearest(Position, typeof(Player));
            // A player more than 300 px above the boss and within 500 px horizontally forces a
            // roar.
            if (p != null && (Position.Y-p.Position.Y) > 300f && Math.Abs(Position.X - p.Position.X) < 500f)
                roar = true;

            if (roar && legsAreReset)
            {
                updateGotoPoint = false;
                walk = false;
                // The target tilt is π/4 when unflipped and 0 when flipped.
                GotoAngle = (1 - (int)SpriteEffect) * (float)Math.PI / 4f;
                // The roar triggers once the angle is locked, the roar frame is not yet showing
                // and the cooldown is zero. It freezes the roar frame and sets the cooldown to
                // 100.
                if (LockedAngle && FrameIndex != MovementImages && cooldown == 0)
                {
                    FrameIndex = MovementImages; FrameSpeed = 0;
                    goThroughMovementImages = false;
                    AudioPlayer.PlaySound("Roar", this);
                    extraStinger++;
                    cooldown = 100;

                    soundWaveTimer.AlarmTime = 1;
                    soundWaveTimer.Start();
                    
                    p = (Player)BattleScene.Nearest(Position, typeof(Player));
                    if (p != null)
                    {
                        // The first roar drops 26 stingers, the second 27. Each one appears up to
                        // 1000 px to either side of the player and 750 px above.
                        for (int i = 0; i < 25 + extraStinger; i++)
                        {
                            new Stinger(BattleScene, p.Position + new Vector2(-1000 + GameEngine.Random.Next(2000), -750));
                        }
                        // This also holds for Impossible, which comes after Hard in Difficulties.
                        if (GameEngine.Difficulty >= Difficulties.Hard)
                        {
                            for (int i = 0; i < 5 ; i++)
                            {
                                new Handsy(BattleScene, p.Position + new Vector2(-1000 + GameEngine.Random.Next(2000), BattleScene.GROUND_LEVEL + 160));
                            }
                        }
                    }
                }
                else if (FrameIndex == MovementImages && cooldown == 0)
                {
                    this.roar = false;
                    updateGotoPoint = true;
                    goThroughMovementImages = true;
                    FrameIndex = 0;
                }
            }

            if (walk)
            {
                if (legMovingFront)
                {
                    legFrontX += MoveSpeed * directionMultiplier;

                    // A foot stops swinging once it is more than 150 px ahead of the body in the
                    // walking direction. At 15 px per update that takes 11 updates (165 px).
                    if ((legFrontX - Position.X) * directionMultiplier > 150)
                    {
                        legMovingFront = false;
                        moving = true;
                        nextLegIsFront = false;
                    }
                }
                if (moving)
                {
                    Position += new Vector2(MoveSpeed * directionMultiplier, 0);

                    // The body stops when it reaches the outer foot. The other leg then starts to
                    // swing.
                    if (Position.X >= Math.Max(legFrontX, legBackX) || Position.X <= Math.Min(legFrontX, legBackX))
                    {
                        moving = false;
                        legMovingBack = !nextLegIsFront;
                        legMovingFront = nextLegIsFront;

                        float factor = 1f;
                        // Inside the view the shake is 20. Outside it, the shake fades linearly
                        // over 1500 px; for example, 750 px beyond the left edge gives 0.5 × 20 =
                        // 10.
                        if (Position.X < BattleScene.View.Area.Left)
                            factor = Math.Max(0f, (1500f - (BattleScene.View.Area.Left - Position.X)) / 1500f);
                        else if (Position.X > BattleScene.View.Area.Right)
                            factor = Math.Max(0, (1500f - (Position.X - BattleScene.View.Area.Right)) / 1500f);
                        BattleScene.Shake = factor * 20;
                        AudioPlayer.PlaySound("Dong", this);

                        // The first footfall seen on screen switches to the boss music, which
                        // OnDestroyed switches back.
                        if (Scene.View.Area.Intersects(BoundingBox) && !Appeared)
                        {
                            AudioPlayer.ChangeMusic("Walker");
                            Appeared = true;
                        }
                    }
                }
                if (legMovingBack)
                {
                    legBackX += MoveSpeed * directionMultiplier;

                    if ((legBackX - Position.X)*directionMultiplier > 150)
                    {
                        legMovingBack = false;
                        moving = true;
                        nextLegIsFront = true;
                    }
                }

                // Each leg angle points from the body toward a spot legLength below its foot's X.
                // legEnd is then the joint offset, legLength along that angle.
                legAngleBack = HelpFunctions.Angle(Position, new Vector2(legBackX, Position.Y + legLength)) - (float)Math.PI / 2f;
                legEndBack = new Vector2(legLength * (float)Math.Cos(legAngleBack), legLength * (float)Math.Sin(legAngleBack));

                legAngleFront = HelpFunctions.Angle(Position, new Vector2(legFrontX, Position.Y + legLength)) - (float)Math.PI / 2f;
                legEndFront = new Vector2(legLength * (float)Math.Cos(legAngleFront), legLength * (float)Math.Sin(legAngleFront));

                // Sets the height so that the lower of the two joints sits legLength + 10 px above
                // GROUND_LEVEL, which makes the body bob as the legs swing.
                Position = new Vector2(Position.X, BattleScene.GROUND_LEVEL - 10 - legLength - Math.Max(legEndBack.Y,legEndFront.Y));
            }
        }

        protected override void OnDestroyed()
        {
            AudioPlayer.ChangeMusic("Battle");
	        base.OnDestroyed();
        }

        public override void Draw(GameTime gameTime)
        {
            // Each leg has three pieces: an upper segment rotated by the leg angle, a lower
            // segment hanging straight down from the joint, and a joint piece 10 px higher at the
            // average of the two angles. The depth offsets sort the back leg to one side of the
            // body's depth and the front leg to the other.
            SpriteBatch.Draw(leg.Texture, Position, leg.GetSourceRectangle(0), Blending, legAngleBack, leg.GetOrigin(SpriteEffect), Scale, SpriteEffect, Depth + 3e-6f);
            SpriteBatch.Draw(leg.Texture, Position + legEndBack, leg.GetSourceRectangle(1), Blending, (float)Math.PI / 2f, leg.GetOrigin(SpriteEffect), Scale, SpriteEffect, Depth + 2e-6f);
            SpriteBatch.Draw(leg.Texture, Position + legEndBack - new Vector2(0, 10), leg.GetSourceRectangle(2), Blending, ((float)Math.PI / 2f + legAngleBack) / 2f, leg.GetOrigin(SpriteEffect), Scale, SpriteEffect, Depth + 1e-6f);

            base.Draw(gameTime);

            SpriteBatch.Draw(leg.Texture, Position, leg.GetSourceRectangle(0), Blending, legAngleFront, leg.GetOrigin(SpriteEffect), Scale, SpriteEffect, Depth - 1e-6f);
            SpriteBatch.Draw(leg.Texture, Position + legEndFront, leg.GetSourceRectangle(1), Blending, (float)Math.PI / 2f, leg.GetOrigin(SpriteEffect), Scale, SpriteEffect, Depth - 2e-6f);
            SpriteBatch.Draw(leg.Texture, Position + legEndFront - new Vector2(0, 10), leg.GetSourceRectangle(2), Blending, ((float)Math.PI / 2f + legAngleFront) / 2f, leg.GetOrigin(SpriteEffect), Scale, SpriteEffect, Depth - 3e-6f);
        }
    }
}
