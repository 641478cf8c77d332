#region File Description
//-----------------------------------------------------------------------------
// EnormPart.cs
//
//
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TheDefender2.Scenes;
#endregion

namespace TheDefender2.Tiles.EnemyObjects
{
    /// <summary>
    /// Enorm boss part object.
    /// </summary>
    public class EnormPart : Enemy
    {
        /// <summary>
        /// The part this one chases. Update steers toward it every frame and kills this part once
        /// it is null or destroyed.
        /// </summary>
        private Enemy followPart;
        /// <summary>
        /// The part that chases this one. It is only read in OnDestroyed, to relink the chain
        /// around this part.
        /// </summary>
        private EnormPart followerPart;
        public Enemy FollowPart
        {
            get
            {
                return followPart;
            }
            set
            {
                followPart = value;
            }
        }
        public EnormPart FollowerPart
        {
            get
            {
                return followerPart;
            }
            set
            {
                followerPart = value;
            }
        }
        /// <summary>
        /// Defaults to true. When cleared, destroying this part never starts the poison rain,
        /// whatever the difficulty.
        /// </summary>
        private bool spawnPoison = true;
        public bool SpawnPoison 
        {
            get
            {
                return spawnPoison;
            }
            set
            {
                spawnPoison = value;
            }
        }


        /// <summary>
        /// Initializes a new EnormPart object.
        /// </summary>
        public EnormPart(BattleScene scene, Vector2 position)
            : base(scene, position, Enemies.NoDrops)
        {
            Sprite = SpriteLibrary.Get("Enemies/Enorm");

            // Next(250) returns 0 to 249, so base life is 250 to 499 before the difficulty
            // division. For example, a roll of 100 gives 350 divided by the current difficulty
            // factor.
            Life = (250 + GameEngine.Random.Next(250)) / GameEngine.GetDifficultyFactor(GameEngine.Difficulty);
            // Update sets Angle, Direction and Speed itself from FollowPart, so the part's own
            // targeting, attacking and pushback are switched off.
            moveTowardTarget = false;
            AttackPossible = false;
            Damage = 10;
            CooldownTime = 45;
            StopMoveWhenAttacked = false;
            PushbackPossible = false;
            MovementImages = 3;
            afterAttackImage = 3;
            VariableSize = false;
            changeScaleY = false;
            UnitDamageFactor = 0.6f;
            cannotCrossGround = false;
            goThroughMovementImages = false;
            updateGotoPoint = false;
            BossPart = true;
            // Frame 2 is the only frame in which Update lets a part drop poison.
            FrameIndex = 2;
        }

        /// <summary>
        /// Called if the enemy object was destroyed.
        /// </summary>
        protected override void OnDestroyed()
        {
            // The follower is handed this part's leader, and that leader, if it is an EnormPart,
            // gets the follower back. Without this, the follower would find its FollowPart
            // destroyed on its next Update and kill itself.
            if (followerPart != null)
            {
                FollowerPart.FollowPart = FollowPart;
                if(FollowPart is EnormPart)
                    ((EnormPart)FollowPart).FollowerPart = FollowerPart;
            }

            // Poison rain happens only off Normal difficulty and only while SpawnPoison is still
            // set.
            if (GameEngine.Difficulty != Difficulties.Normal && SpawnPoison)
            {
                AudioPlayer.PlaySound("Poison");
                // With no player in the scene the sound still plays, but no drops are created.
                Player target = ((Player)Scene.Nearest(Position, typeof(Player)));
                if (target != null)
                {
                    // Thirty drops at random X across the scene width. Next(300) gives 0 to 299,
                    // so each drop starts 500 to 799 units above the target's Y.
                    for (int i = 0; i < 30; i++)
                    {
                        Spiteling p = new Spiteling(BattleScene, new Vector2(GameEngine.Random.Next(Scene.Width),
                            target.Position.Y - 500 - GameEngine.Random.Next(300)));
                        p.Sprite = SpriteLibrary.Get("Enemies/Poison");
                        p.Direction = MathHelper.Pi;
                        p.Angle = MathHelper.PiOver2;
                        p.DepthValue = DepthValue - 30;
                        p.GoTowardsGotoAngle = false;
                        // The drops start invisible, and their damage is twice the Spiteling's own
                        // value.
                        p.Alpha = 0;
                        p.Damage *= 2;
                        p.BossPart = true;
                    }
                }
            }

            base.OnDestroyed();
        }

        /// <summary>
        /// Updates the enemy object.
        /// </summary>
        /// <param name="gameTime">Game time.</param>
        public override void Update(GameTime gameTime)
        {
            // Base update runs first, so the chain steering below overrides whatever it set for
            // angle, direction and speed.
            base.Update(gameTime);

            if (followPart != null && !followPart.IsDestroyed)
            {
                Angle = HelpFunctions.Angle(Position, followPart.Position);

                // Catch-up threshold is a third of frame width times the summed X scales. For
                // example, width 90 and both scales 1 gives 60. Beyond that the part heads for its
                // leader 5% faster than it; closer in, speed decays 5% per update so the parts
                // don't pile up.
                if (Vector2.Distance(Position, followPart.Position) > Sprite.FrameWidth * (Scale.X + followPart.Scale.X) / 3)
                {
                    Direction = HelpFunctions.Angle(Position, FollowPart.Position);
                    Speed = FollowPart.Speed * 1.05f;
                }
                else if (Speed > 0)
                {
                    Speed *= 0.95f;
                }
            }
            else
            {
                Kill();
            }
            // Random drip: only when more than 90 units above ground level, in frame 2, and with a
            // 1-in-75 chance per update.
            if (Position.Y < BattleScene.GROUND_LEVEL - 90 && FrameIndex == 2 && GameEngine.Random.Next(75) == 0)
            {
                Spiteling p = new Spiteling(BattleScene, Position);
                p.Sprite = SpriteLibrary.Get("Enemies/Poison");
                p.Direction = MathHelper.Pi;
                p.Angle = MathHelper.PiOver2;
                p.DepthValue = DepthValue - 30;
                p.GoTowardsGotoAngle = false;
                p.BossPart = true;
            }
        }
    }
}
