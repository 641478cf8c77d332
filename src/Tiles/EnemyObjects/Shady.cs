/*
 * Sets the Shady enemy's sprite, stats and attack sound, and creates a ShadyShade tied to it.
 */
using Microsoft.Xna.Framework;
using TheDefender2.Tiles.PlaceableObjects;
using TheDefender2.Tiles.Bullets;

namespace TheDefender2.Tiles.EnemyObjects
{
    public class Shady : Enemy
    {
        public Shady(Scenes.BattleScene scene, Vector2 position)
            : base(scene, position, Enemies.Shady)
        {
            this.Sprite = this.SpriteLibrary.Get("Enemies/Shady");

            this.Life = 35;
            this.MoveSpeed = 5f;
            this.Damage = 5;
            this.Weight = 75;
            this.CooldownTime = 50;
            this.attackSound = "ShadyAttack";

            // The shade is not kept in a field; it is given this enemy and left to the scene.
            new ShadyShade(this.BattleScene, this);
        }
    }
}
