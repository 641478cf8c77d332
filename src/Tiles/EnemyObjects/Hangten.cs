/*
 * A two-armed boss that hovers above the nearest player and swings its arms so the attached hands
 * sweep at players. On Normal difficulty or higher it sometimes dives into the ground, which
 * shakes the scene and hurts grounded players. The constructor creates two arm tiles and two
 * HangtenHand tiles and keeps them in arrays. Each UpdateEnd steers the body, runs the dive stages
 * or the arm swings, turns each arm toward its target angle, then repositions arms and hands from
 * the body. After both hands are destroyed, the boss roams around the player at higher speed;
 * destroying the boss also destroys its arms and hands.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles.EnemyObjects
{
    public class Hangten : Boss
    {
        /// <summary>
        /// Resting arm turn step passed to PointAngleTowardsAngle. A hand can attack only while its
        /// arm turns faster than this.
        /// </summary>
        const float ARM_SPEED_START = 0.1f;

        float shoulderDepth;
        /// <summary>
        /// 0 means no dive, 1 raises the arms and climbs to y 0, and 2 drops toward the ground
        /// until the impact resets it to 0.
        /// </summary>
        int diveStage;
        Tile[] arms = new Tile[2];
        float[] armAngleGoto = new float[2];
        float[] armSpeed = new float[2];
        HangtenHand[] hands = new HangtenHand[2];

        public Hangten(BattleScene scene, Vector2 position)
            : base(scene, position, Enemies.Hangten)
        {
            Sprite = SpriteLibrary.Get("Enemies/Hangten");

            Position = new Vector2(Scene.Width / 2, 0);
            Life = 350;
            MoveSpeed = 7;
            Damage = 3;
            dropConstantMoney = true;
            CooldownTime = 45;
            PushbackPossible = false;
            StopMoveWhenAttacked = false;
            MovementImages = 1;
            VariableSize = false;
            UnitDamageFactor = 0.4f;
            goThroughMovementImages = false;
            GoTowardsGotoAngle = false;
            moveTowardsImageAngle = false;
            SnapImageAngle = false;
            updateGotoPoint = false;
            deathSound = "BossDie";

            for (int i = 0; i < 2; i++)
            {
                arms[i] = new BrightnessObject(BattleScene, Vector2.Zero);
                arms[i].Sprite = SpriteLibrary.Get("Enemies/HangtenArm");
                // Arms sit one depth step on one side of the body and hands one step on the other.
                arms[i].DepthValue = DepthValue+1;
                arms[i].Angle = MathHelper.PiOver2;
                armAngleGoto[i] = MathHelper.PiOver2;
                armSpeed[i] = ARM_SPEED_START;

                hands[i] = new HangtenHand(BattleScene, Vector2.Zero);
                hands[i].DepthValue = DepthValue-1;
                // The second hand is flipped vertically so the pair mirror each other.
                if (i == 1)
                    hands[i].SpriteEffect = SpriteEffects.FlipVertically;
            }

            UpdateArmPositions();
            AudioPlayer.FadeOutMusic();
            BattleScene.BrightnessFactorGoto = 0.5f;
            // Uses the same depth value as the hands, on the opposite side of the body from the
            // arms; Draw places the extra shoulder frame at this depth.
            shoulderDepth = GetDepth(DepthValue - 1);
        }

        void UpdateArmPositions()
        {
            for (int i = 0; i < 2; i++)
            {
                // Arms sit at fixed offsets from the body: i = 0 at 100 to the left, i = 1 at 100
                // to the right.
                arms[i].Position = Position+new Vector2(i*200-100, 0);
                if (!hands[i].IsDestroyed)
                {
                    // The hand sits 200 from the shoulder along the arm. Negating the angle and
                    // subtracting the sine give positions in screen coordinates, where Y grows
                    // downward; e.g. at PiOver2 the hand is 200 straight below the shoulder.
                    float angle = -arms[i].Angle;
                    hands[i].Position = new Vector2(arms[i].Position.X + (float)Math.Cos(angle) * 200,
                        arms[i].Position.Y - (float)Math.Sin(angle) * 200);
                    hands[i].Angle = arms[i].Angle;
                    // A hand hurts only during a fast swing, such as the 0.2 return stroke, and
                    // never during a dive.
                    hands[i].AttackPossible = armSpeed[i] > ARM_SPEED_START && diveStage == 0;
                }
            }
        }

        protected override void OnDestroyed()
        {
            foreach (Tile arm in arms)
                arm.Destroy();

            foreach (Tile hand in hands)
                hand.Destroy();

            AudioPlayer.ChangeMusic("Battle");
            base.OnDestroyed();
        }

        public override void UpdateEnd(GameTime gameTime)
        {
            // The boss counts as appeared once the first hand enters the view, which also starts
            // its music; dives can only begin after that.
            if (!Appeared)
            {
                if (Scene.View.Area.Intersects(hands[0].BoundingBox))
                {
                    AudioPlayer.ChangeMusic("Hangten");
                    Appeared = true;
                }
            }
            else
            {
                // Random.Next(300) makes a dive a 1 in 300 chance per update while no dive is
                // running.
                if (GameEngine.Difficulty >= Difficulties.Normal &&
                    diveStage == 0 && GameEngine.Random.Next(300) == 0)
                {
                    diveStage = 1;
                }
            }

            // With both hands gone, the boss switches to frame 3 once and raises its speed to 20.
            // Each time it reaches its target, it picks a new random point within 500 horizontally
            // and 400 vertically of the nearest player, with Y capped at GROUND_LEVEL - 90.
            if (hands[0].IsDestroyed && hands[1].IsDestroyed)
            {
                if (afterAttackImage != 3)
                {
                    afterAttackImage = 3;
                    FrameIndex = afterAttackImage;
                    MoveSpeed = 20;
                    Move = true;
                }

                Tile player = Scene.Nearest(Position, typeof(Player));
                if (player != null && Vector2.Distance(Position, gotoPosition) <= MoveSpeed)
                {
                    gotoPosition = new Vector2(player.Position.X - 500 + GameEngine.Random.Next(1000),
                        Math.Min(BattleScene.GROUND_LEVEL - 90, player.Position.Y - 400 + GameEngine.Random.Next(800)));
                    GotoAngle = HelpFunctions.Angle(Position, gotoPosition);
                }
            }
            else
            {
                Tile player = Scene.Nearest(Position, typeof(Player));
                if (player != null)
                {
                    // While a hand survives, the boss tracks a point 400 above the nearest player
                    // and stops moving once within one step of it.
                    gotoPosition = new Vector2(player.Position.X, player.Position.Y-400);
                    GotoAngle = HelpFunctions.Angle(Position, gotoPosition);
                    Move = Vector2.Distance(Position, gotoPosition) > MoveSpeed;
                }
                else
                {
                    gotoPosition = StartPosition;
                }
            }

            if (diveStage > 0)
            {
                switch (diveStage)
                { 
                    case 1:
                        bool armsMoving = false;
                        for (int i = 0; i < 2; i++)
                        {
                            // Stage 1 raises both arms almost level: i = 0 targets PiOver2 +
                            // (PiOver2 - 0.1), about Pi - 0.1, and i = 1 targets 0.1.
                            float gotoAngle = MathHelper.PiOver2+(MathHelper.PiOver2-0.1f)*(1-i*2);
                            armAngleGoto[i] = gotoAngle;
                            armSpeed[i] = ARM_SPEED_START;
                            // The stage advances once both arms are within ARM_SPEED_START of
                            // their targets; meanwhile the body climbs toward y 0.
                            if (Math.Abs(arms[i].Angle - gotoAngle) > ARM_SPEED_START)
                                armsMoving = true;
                        }

                        gotoPosition = new Vector2(Position.X, 0);

                        if (!armsMoving)
                            diveStage = 2;

                        break;
                    case 2:
                        // Stage 2 aims far below the ground at five times the starting speed and
                        // treats reaching GROUND_LEVEL - 45 as the impact.
                        gotoPosition = new Vector2(Position.X, BattleScene.GROUND_LEVEL+560);
                        MoveSpeed = moveSpeedStart * 5;

                        if (Position.Y >= BattleScene.GROUND_LEVEL - 45)
                        {
                            diveStage = 0;
                            // Speed returns to 20 if the hands are gone and to the starting speed
                            // otherwise.
                            MoveSpeed = afterAttackImage == 3 ? 20 : moveSpeedStart;
                            AudioPlayer.PlaySound("Dong", this);
                            BattleScene.Shake = 35;

                            // Only players standing on the ground are hit: each is pushed with
                            // speed 20 at direction 0 and takes 5 damage.
                            foreach (Player player in Scene.GetEntities<Player>().Where(x => ((Player)x).OnGround))
                            {
                                player.Speed = 20;
                                player.Direction = 0;
                                player.TakeDamage(5);
                            }
                        }

                        break;
                }

                GotoAngle = HelpFunctions.Angle(Position, gotoPosition);
            }
            else
            {
                for (int i = 0; i < 2; i++)
                {
                    // Each arm at rest (exactly PiOver2) starts a swing with a 1 in (hand count ×
                    // 25) chance per update; e.g. with two hands alive, the chance is 1 in 50.
                    if (GameEngine.Random.Next(Scene.GetEntities(typeof(HangtenHand)).Count * 25) == 0 && arms[i].Angle == MathHelper.PiOver2)
                    {
                        // The swing first winds back slowly: i = 0 toward Pi, i = 1 toward 0.
                        armAngleGoto[i] = MathHelper.PiOver2 + MathHelper.PiOver2 * (1 - i * 2);
                        armSpeed[i] = ARM_SPEED_START;
                    }

                    // Once wound back more than 1.3 past rest, the arm reverses toward the
                    // opposite side at 0.2, which is what lets its hand attack.
                    if ((i==0 && arms[i].Angle > MathHelper.PiOver2+1.3f) ||
                        (i==1 && arms[i].Angle < MathHelper.PiOver2-1.3f))
                    {
                        armAngleGoto[i] = MathHelper.PiOver2 - MathHelper.PiOver2 * (1 - i * 2);
                        armSpeed[i] = 0.2f;
                    }

                    // After passing 0.4 beyond rest on the far side, the arm returns to rest at
                    // the start speed, which ends the attack window.
                    if ((i==0 && arms[i].Angle < MathHelper.PiOver2-0.4f) ||
                        (i==1 && arms[i].Angle > MathHelper.PiOver2+0.4f))
                    {
                        armAngleGoto[i] = MathHelper.PiOver2;
                        armSpeed[i] = ARM_SPEED_START;
                    }
                }
            }

            for (int i = 0; i < 2; i++)
            {
                // Arms turn toward their targets on every update, whether or not a dive is
                // running.
                arms[i].Angle = HelpFunctions.PointAngleTowardsAngle(arms[i].Angle, armAngleGoto[i], armSpeed[i]);
            }
            
            // Positions are set after the angles change, so the hands follow this update's arm
            // angles.
            UpdateArmPositions();
            base.UpdateEnd(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // Draws frame 2 of the boss sprite again at shoulderDepth, after the base draw.
            SpriteBatch.Draw(
                Sprite.Texture, Position, Sprite.GetSourceRectangle(2), Blending, Angle, Sprite.GetOrigin(SpriteEffect),
                Scale, SpriteEffect, shoulderDepth);
        }
    }
}
