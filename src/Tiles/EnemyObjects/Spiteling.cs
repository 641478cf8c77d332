/*
 * Enemy that never steers or moves on its own. It falls under gravity with no friction, keeps its
 * image turned along its path, and fades in. It kills itself on passing the ground level or
 * touching a player, drops nothing, and does not count as a kill.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles.EnemyObjects
{
    public class Spiteling : Enemy
    {
        public Spiteling(BattleScene scene, Vector2 position) :
            base(scene, position, Enemies.NoDrops)
        {
            Sprite = SpriteLibrary.Get("Enemies/Spiteling");

            Friction = 0;
            Gravity = 0.25f;
            FrameSpeed = .25f;

            Life = 1;
            MoveSpeed = 0;
            Damage = 5;
            Weight = 1;
            CooldownTime = 30;
            
            deathSound = "Splaff";
            stopMovementImagesWhenNotMoving = false;
            Move = false;
            moveTowardsImageAngle = false;
            SnapImageAngle = false;
            VariableSize = false;
            CountsAsKill = false;
            cannotCrossGround = false;
            gotoAngleSpeed = MathHelper.Pi;
            GoTowardsGotoAngle = false;
        }

        protected override void OnAngleChange()
        {
            base.OnAngleChange();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Recomputed every update, so the target angle follows Direction as gravity bends the
            // path.
            GotoAngle = Direction - MathHelper.PiOver2;

            if (Alpha < 1)
            {
                // Fades in by 0.075 per update, so from 0 it is opaque after 14 updates.
                Alpha = HelpFunctions.PointVariableTowardsVariable(Alpha, 1, 0.075f);
            }

            if (Position.Y > BattleScene.GROUND_LEVEL)
            {
                // Before Kill runs, the death burst is given a third of the current speed and the
                // hurt sound is switched.
                deathExplosionSpeed = Speed / 3;
                hurtSound = "Splaff";
                Kill();
            }
        }

        protected override void TouchingPlayer(Player player)
        {
            // Dies on any player contact, and the base contact handling still runs afterwards.
            Kill();
            base.TouchingPlayer(player);
        }
    }
}
