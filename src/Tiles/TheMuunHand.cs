/*
 * Drives one of the Muun's grabbing hands at the end of a two-segment arm attached to the boss
 * body. Each Update either steers the arm toward the nearest ungrabbed player, building a pull
 * that drags them closer, or, while holding someone, carries them and swings the arm outward. Arm
 * angles come from a brute-force two-segment solve in the GotoPoint setter. Collide performs the
 * actual grab; DropGrabbed releases and disables grabbing until a timer turns it back on. Draw
 * shows the pull as a red glow and a tether line.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles
{
    public class TheMuunHand : Attachable
    {
        /// <summary>
        /// Unscaled length of one arm segment; each segment's reach is this times its X scale, e.g.
        /// 265 × 1.25 = 331.25 for the inner arm.
        /// </summary>
        private const int ARM_LENGTH = 265;

        private Sprite glow;

        private Side side;

        private Player grabbed;

        private Player target;

        private float pullPower = 0;

        private bool grab;

        private Timer grabAgainTimer;

        private bool seekTarget;

        #region "parts"

        private Attachable shoulder;

        private TheMuunArm innerArm;

        private Attachable armBall;

        private TheMuunArm outerArm;

        #endregion

        /// <summary>
        /// The values double as sign multipliers that mirror the arm's sweep and rest positions for
        /// the right hand.
        /// </summary>
        public enum Side
        {
            Left = 1,
            Right = -1
        }

        public Player Grabbed
        {
            get { return grabbed; }
            // Clears the grabbed flag on the previously held player and resets the pull, so
            // callers must set the new player's flag after assigning.
            private set
            {
                if (Grabbed != null)
                    Grabbed.Grabbed = false;
                grabbed = value;
                PullPower = 0;
            }
        }

        public Player Target
        {
            get { return target; }
            private set { target = value; }
        }

        public float PullPower
        {
            get { return pullPower; }
            private set { pullPower = value; }
        }

        public bool Grab
        {
            get { return grab; }
            set { grab = value; }
        }

        public bool SeekTarget
        {
            get { return seekTarget; }
            set { seekTarget = value; }
        }

        public Vector2 GotoPoint
        {
            set
            {
                // The target is measured relative to the inner arm's root and clamped to the
                // combined segment reach.
                Vector2 offset = value - innerArm.Position;

                float fullLength = ARM_LENGTH * outerArm.Scale.X + ARM_LENGTH * innerArm.Scale.X;

                if (offset.Length() > fullLength)
                {
                    offset.Normalize();
                    offset *= fullLength;
                }

                // Tries inner-arm angles in half-degree steps over a full turn, mirrored by side.
                // It takes the first elbow point whose distance to the target matches the outer
                // segment's length within 5 units; if none matches, the arm keeps its previous
                // goal angles.
                for (int i = 0; i < 720; i++)
                {
                    float ang = -MathHelper.ToRadians(i / 2.0f) * (int)side;

                    Vector2 middle =  HelpFunctions.GetPosition(
                        Vector2.Zero, ang, ARM_LENGTH * innerArm.Scale.X);

                    float dist = Vector2.Distance(middle, offset);

                    if (Math.Abs(dist - ARM_LENGTH * outerArm.Scale.X) < 5)
                    {
                        innerArm.GotoAngle = ang - MathHelper.PiOver2;
                        outerArm.GotoAngle = HelpFunctions.Angle(middle, offset) - MathHelper.PiOver2;
                        break;
                    }
                }
            }
        }

        public TheMuunHand(BattleScene scene, Vector2 position, Side side, TheMuunBody creator)
            : base(scene, position)
        {
            this.side = side;

            glow = SpriteLibrary.Get("Glow");

            // When this timer fires, it re-enables grabbing after DropGrabbed turned it off.
            grabAgainTimer = new Timer(Scene, this);
            grabAgainTimer.Alarm += delegate(Timer sender)
            {
                Grab = true;
            };

            // The parts are first laid out in a straight vertical chain, shoulder to hand, before
            // being attached; the hand sits 25 units short of the outer segment's end.
            innerArm = new TheMuunArm(BattleScene, Position);
            innerArm.Scale = new Vector2(1.25f);

            outerArm = new TheMuunArm(BattleScene, innerArm.Position + new Vector2(0, ARM_LENGTH * innerArm.Scale.X));

            armBall = new Attachable(BattleScene, outerArm.Position + new Vector2(0, 25));
            armBall.Sprite = SpriteLibrary.Get("Enemies/TheMuunArmBall");
            // The arm ball turns with the outer segment, offset by an eighth of a turn.
            outerArm.AngleChanged += delegate(Tile sender)
            {
                armBall.Angle = sender.Angle - MathHelper.PiOver4;
            };

            shoulder = new Attachable(BattleScene, innerArm.Position);
            shoulder.Sprite = SpriteLibrary.Get("Enemies/TheMuunShoulder");

            if (side == Side.Right)
                shoulder.SpriteEffect = SpriteEffects.FlipHorizontally;

            Sprite = SpriteLibrary.Get("Enemies/TheMuunHand");

            Angle = MathHelper.PiOver2;
            Scale = new Vector2(0.65f);

            Position = outerArm.Position + new Vector2(0, ARM_LENGTH * outerArm.Scale.X - 25);
            // The hand's own angle follows the outer segment, so Angle-based offsets in Update and
            // Draw point along the arm.
            outerArm.AngleChanged += delegate(Tile sender)
            {
                Angle = sender.Angle;
            };

            if (side == Side.Right)
                SpriteEffect = SpriteEffects.FlipVertically;

            // Attachment chain: inner arm to the body, shoulder and outer arm to the inner arm,
            // ball and hand to the outer arm.
            innerArm.AttachedTo = creator;
            shoulder.AttachedTo = innerArm;
            armBall.AttachedTo = outerArm;
            outerArm.AttachedTo = innerArm;

            AttachedTo = outerArm;

            DepthValue = 0;
        }

        protected override void  OnDepthChange()
        {
            // Guards against depth changes arriving before the arm parts exist; otherwise the
            // parts stack at fixed offsets above the hand's own depth value.
            if (innerArm != null)
            {
                innerArm.DepthValue = DepthValue + 9;
                outerArm.DepthValue = DepthValue + 8;
                shoulder.DepthValue = DepthValue + 7;
                armBall.DepthValue = DepthValue + 6;
            }

            base.OnDepthChange();
        }

        public override void Update(GameTime gameTime)
        {
            if (Grabbed != null)
            {
                // A destroyed or disabled player is let go, which also resets the pull through the
                // setter.
                if (Grabbed.IsDestroyed || !Grabbed.Enabled)
                    Grabbed = null;
            }

            if (Grabbed == null)
            {
                if (SeekTarget)
                {
                    // Only players not already held by a hand are considered.
                    Target = (Player)Scene.Nearest(Position, typeof(Player), x => !((Player)x).Grabbed);

                    if (Target != null)
                    {
                        // Aims 50 units above the target's position.
                        GotoPoint = Target.Position - new Vector2(0, 50);
                        
                        if (Grab)
                        {
                            PullPower = HelpFunctions.PointVariableTowardsVariable(PullPower, 1, 0.0025f);

                            // Dragging starts once the pull exceeds 0.5 and moves the player
                            // PullPower × 20 units toward the hand, e.g. 10 units at 0.5 and 20 at
                            // full pull; it pauses while the player is on a stair.
                            if (PullPower > 0.5f && !Target.GoingInStair)
                                Target.Position = HelpFunctions.GetPosition(Target.Position,
                                    HelpFunctions.Angle(Target.Position, Position), PullPower * 20);
                        }
                    }
                    else
                        GotoStandard();
                }
                else
                    GotoStandard();

                // The arm moves slowly while searching or resting and twice as fast while carrying
                // a player.
                innerArm.GotoAngleSpeed = 0.01f;
                outerArm.GotoAngleSpeed = 0.025f;
            }
            else
            {
                // The held player is placed 60 units out from the hand plus 40 down, with gravity
                // and speed zeroed so they hang there.
                Grabbed.Position = HelpFunctions.GetPosition(Position, Angle + MathHelper.PiOver2, 60) + new Vector2(0, 40);
                Grabbed.Gravity = 0;
                Grabbed.Speed = 0;
                Grabbed.DepthValue = DepthValue + 1;

                innerArm.GotoAngleSpeed = 0.02f;
                outerArm.GotoAngleSpeed = 0.05f;
                // While holding, the arm swings 200 units outward to the hand's side, level with
                // the shoulder.
                GotoPoint = innerArm.Position + new Vector2(200 * ((int)side), 0);
            }

            
            
            base.Update(gameTime);
        }

        private void GotoStandard()
        {
            // Resting pose: 700 units below the shoulder and 100 units inward of it.
            GotoPoint = innerArm.Position + new Vector2(-100 * (int)side, 700);
            PullPower = 0;
        }

        public void Collide(Player other)
        {
            if (Grab && SeekTarget && Grabbed == null && !other.Grabbed)
            {
                // Damage is applied before the grab, because assigning Grabbed resets PullPower to
                // zero.
                if (PullPower >= 0.5f)
                {
                    other.TakeDamage(PullPower * 10);
                }

                AudioPlayer.PlaySound("HandsyAttack");
                Grabbed = other;
                Grabbed.Grabbed = true;
            }
        }

        public void DropGrabbed()
        {
            if (Grabbed != null)
            {
                Grabbed = null;
                // Grabbing stays off until grabAgainTimer fires, so a dropped player is not
                // re-grabbed at once.
                grab = false;
                grabAgainTimer.Start(60);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            //glow around the hand, showing the pullpower
            SpriteBatch.Draw(glow.Texture, HelpFunctions.GetPosition(Position,
                Angle + MathHelper.PiOver2, 60), glow.GetSourceRectangle(0),
                new Color(1, 0, 0, PullPower * 0.5f), Angle, glow.GetOrigin(SpriteEffects.None),
                new Vector2(7, 7), SpriteEffects.None, Depth + 0.0000001f);

            // The tether fades in above a pull of 0.25, reaching about 0.28 alpha at full pull.
            if (PullPower >= 0.25f)
            {
                SpriteBatch.DrawLine(Position, Target.Position - new Vector2(0, 50),
                    new Color(1, 0, 0, (PullPower - 0.25f) * 0.75f / 2), 50,
                    Depth + 0.0000002f);
            }

            base.Draw(gameTime);
        }
    }
}
