using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles.EnemyObjects
{
	/// <summary>
	/// A larger enemy.
	/// </summary>
	public class Biffy : Enemy
	{
		/// <summary>
		/// Creates a new biffy.
		/// </summary>
		/// <param name="scene">Scene to which this object belongs.</param>
		/// <param name="position">Position of the object.</param>
		public Biffy(BattleScene scene, Vector2 position)
			: base(scene, position, Enemies.Biffy)
		{
			Sprite = SpriteLibrary.Get("Enemies/Biffy");
			// This also raises LifeMax to 175 through the Life setter.
			Life = 175;
			UnitDamageFactor = 0.6f;
			MoveSpeed = 5;
			Damage = 15;
			CooldownTime = 50;
			// Friction becomes 5.
			Weight = 500;
			deathSound = "BiffyDie";
			attackSound = "BiffyAttack";
			StopMoveWhenAttacked = false;
		}
	}
}
