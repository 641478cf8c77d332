/*
 * Serves as the base of every boss enemy: it creates a BossLife bar bound to itself and fades that
 * bar out on destruction. Enemy and Bullet check for this type to skip speed randomization, apply
 * boss scaling and cut damage.
 */
using Microsoft.Xna.Framework;
using TheDefender2.GameData;
using TheDefender2.Tiles;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles.EnemyObjects
{
	public abstract class Boss : Enemy
	{
		private BossLife lifeBar;
		private bool appeared;
		public bool Appeared
		{
			get
			{
				return appeared;
			}
			protected set
			{
				appeared = value;
			}
		}

		public Boss(BattleScene scene, Vector2 position, Enemies type) : base(scene, position, type)
		{
			lifeBar = new BossLife(Scene, this);
		}

		protected override void OnDestroyed()
		{
			lifeBar.FadeAway();

			base.OnDestroyed();
		}
	}
}
