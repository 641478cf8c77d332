/*
 * Enemy that falls under gravity until it touches a player, then sticks to that player. It records
 * its distance and angle from a point 50 units above the player's position. At the end of each
 * update it re-places itself at that offset, mirrored to match the player's facing. It lets go
 * when the player is destroyed or disabled, and dies once below the ground level.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles.EnemyObjects
{
    public class Stiggy : Enemy
    {
        /// <summary>
        /// The player this enemy is attached to; null while falling free.
        /// </summary>
        private Player stickToPlayer;
        /// <summary>
        /// Distance and angle from the player's centre, captured at first contact. The angle is
        /// stored negated if the player was flipped at that moment.
        /// </summary>
        private float stickOffset;
        private float stickOffsetAngle;

        public Stiggy(BattleScene scene, Vector2 position)
            : base(scene, position, Enemies.NoDrops)
        {
            Sprite = SpriteLibrary.Get("Enemies/Stiggy");
            Life = 20;
            MoveSpeed = 0;
            Damage = 4;
            Weight = 15;
            CooldownTime = 120;
            Move = false;
            PushbackPossible = false;

            attackSound = "StiggyAttack";
            deathSound = "Splaff";
            goThroughMovementImages = false;
            afterAttackImage = 1;
            GoTowardsGotoAngle = false;
            CountsAsKill = false;
            cannotCrossGround = false;
            changeScaleY = false;

            Gravity = 0.5f;
            Friction = 0;
        }
        
        public override void UpdateEnd(GameTime gameTime)
        {
            if (stickToPlayer != null)
            {
                // The player is released first, so the attached branch below never follows a
                // destroyed or disabled player.
                if (stickToPlayer.IsDestroyed || !stickToPlayer.Enabled)
                {
                    stickToPlayer = null;
                }
            }
            if (stickToPlayer != null)
            {
                // SpriteEffects.None (0) gives 1 and FlipHorizontally (1) gives -1. This
                // multiplier mirrors the stored offset and angle to the player's current facing.
                int effect = 1 - (int)stickToPlayer.SpriteEffect * 2;
                Vector2 fromPos = stickToPlayer.Position - new Vector2(0, 50);
                float angle = MathHelper.Pi - stickOffsetAngle;
                
                // Placed stickOffset units from the player's centre along the mirrored angle, so
                // it moves and turns with the player.
                Position = HelpFunctions.GetPosition(fromPos, angle * -effect, stickOffset);
                Angle = HelpFunctions.ToZeroToTwoPiFormat(stickOffsetAngle * effect);
                // Keeps its depth one below the player's so their draw order stays fixed while
                // attached.
                DepthValue = stickToPlayer.DepthValue - 1;

                // Angles in the upper half of the circle flip the sprite vertically.
                if (Angle > MathHelper.Pi)
                {
                    SpriteEffect = SpriteEffects.FlipVertically;
                }
                else
                {
                    SpriteEffect = SpriteEffects.None;
                }
            }
            else
            {
                // Free-falling state: first frame, gravity restored, and the image pointing along
                // the travel direction.
                FrameIndex = 0;
                Gravity = 0.5f;
                Angle = Direction;
            }

            if (Position.Y > BattleScene.GROUND_LEVEL)
            {
                Kill();
            }
            
            base.UpdateEnd(gameTime);
        }

        protected override void TouchingPlayer(Player player)
        {
            // Only the first contact attaches; later touches while stuck keep the original offset.
            if (stickToPlayer == null)
            {
                stickToPlayer = player;
                Vector2 playerCenter = stickToPlayer.Position - new Vector2(0, 50);
                stickOffset = Vector2.Distance(Position, playerCenter);
                stickOffsetAngle = HelpFunctions.Angle(Position, playerCenter);
                if (player.SpriteEffect == SpriteEffects.FlipHorizontally)
                {
                    // Negating the angle when the player faces the other way stores the offset
                    // relative to the player's facing. The effect multiplier in UpdateEnd
                    // re-applies that facing.
                    stickOffsetAngle *= -1;
                }
                FrameIndex = 1;
                // Frame 1 and zero gravity mark the attached state; UpdateEnd restores both when
                // it lets go.
                Gravity = 0;
            }
            base.TouchingPlayer(player);
        }
    }
}
