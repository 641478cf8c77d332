using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TheDefender2.Tiles.EnemyObjects
{
	/// <summary>
	/// This is the butterfly that tries to sabotage your defenses
	/// </summary>
	public class EvilButterfly : Enemy
	{
		/// <summary>
		/// This is the butterfly that tries to sabotage your defenses
		/// </summary>
		public EvilButterfly(Scenes.BattleScene scene, Vector2 position)
			: base(scene, position, Enemies.NoDrops)
		{
			Sprite = SpriteLibrary.Get("Butterfly");

			Life = 1;
			MoveSpeed = 10;
			Damage = 1;
			// Worth 0, together with NoDrops, means no money.
			Worth = 0;
			Weight = 25;
			FrameSpeed = 0.5f;
			MovementImages = 4;
			CountsAsKill = false;
			hurtSound = "ButterflyHit";
			deathSound = "ButterflyHit";
			attackSound = "ButterflyAttack";
			Blending = Color.Red;
		}

		protected override void OnDestroyed()
		{
			// Counts toward butterflies slain only when a player's bullet kills it; CountsAsKill
			// false keeps it out of enemies slain.
			if (LastHitBullet != null && LastHitBullet.Player != null)
				Butterfly.IncreaseButterfliesSlain(BattleScene, LastHitBullet.Player);

			base.OnDestroyed();
		}
	}
}
