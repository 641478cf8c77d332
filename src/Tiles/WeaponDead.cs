/*
 * A dropped player weapon that turns its Angle toward its Direction each update, by a step of
 * Gravity × 3 × 0.0175 radians. With zero gravity the step is zero, so it only turns while
 * falling.
 */
using Microsoft.Xna.Framework;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles
{
    public class WeaponDead : BrightnessObject
    {
        public WeaponDead(BattleScene scene, Vector2 position)
            : base(scene, position)
        {
            this.Sprite = SpriteLibrary.Get("Player/Weapon");
        }

        public override void Update(GameTime gameTime)
        {
            this.Angle = HelpFunctions.PointAngleTowardsAngle(this.Angle, this.Direction, this.Gravity * 3 * 0.0175f);

            base.Update(gameTime);
        }
    }
}
