/*
 * An attached arm whose angle is turned toward GotoAngle each update via
 * HelpFunctions.PointAngleTowardsAngle, with a step of GotoAngleSpeed. Both its starting and
 * target angle are PiOver2.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles
{
    public class TheMuunArm : Attachable
    {
        float gotoAngle = MathHelper.PiOver2;
        float gotoAngleSpeed = 0.05f;

        public TheMuunArm(BattleScene scene, Vector2 position)
            : base(scene, position)
        {
            this.Sprite = this.SpriteLibrary.Get("Enemies/TheMuunArm");

            this.Angle = MathHelper.PiOver2;
        }

        public float GotoAngle
        {
            get { return gotoAngle; }
            set { gotoAngle = value; }
        }

        public float GotoAngleSpeed
        {
            get { return gotoAngleSpeed; }
            set { gotoAngleSpeed = value; }
        }


        public override void Update(GameTime gameTime)
        {
            // This turns only the arm's own Angle. Its position still follows the tile it is
            // attached to, through Attachable.
            this.Angle = HelpFunctions.PointAngleTowardsAngle(this.Angle, this.GotoAngle, this.GotoAngleSpeed);
            
            base.Update(gameTime);
        }
    }
}
