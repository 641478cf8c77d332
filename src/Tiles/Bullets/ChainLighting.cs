using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles.Bullets
{
	/// <summary>
	/// A powerful bullet that creates lighting that travels between enemies.
	/// </summary>
	public class ChainLighting : Bullet
	{
		/// <summary>
		/// Amount of transfers left.
		/// </summary>
		public int Chains {
			get {
				return chains;
			}
			set {
				chains = value;
			}
		}

		/// <summary>
		/// Timer used for chaining lighting from one enemy to the next.
		/// </summary>
		private Timer createNextTimer;

		/// <summary>
		/// Amount of transfars left.
		/// </summary>
		private int chains = 10;

		/// <summary>
		/// Last hit enemy. Prevents lighting from touching enemy, it just hit, again.
		/// </summary>
		private Enemy lastHit;

		/// <summary>
		/// Creates a new chain lighting bullet.
		/// </summary>
		/// <param name="scene">Scene to which this object belongs.</param>
		/// <param name="position">Position of the object.</param>
		/// <param name="player">Player that created this object.</param>
		public ChainLighting(BattleScene scene, Vector2 position, Player player) : base(scene, position, player)
		{
			Sprite = SpriteLibrary.Get("Bullets/ChainLighting");
			HitSound = "LightingHit";
			destroyOnHit = false;
			MultipleTargets = true;
			HitTargetOnce = true;
			Damage = 70;
			// Unless it touches an enemy within 2 updates, Bullet.Update destroys it.
			ExistTime = 2;
			StopAttackOnHit = true;
			createNextTimer = new Timer (this, this);
			Visible = false;
		}

		public override void Update (GameTime gameTime)
		{
			if (GameEngine.Random.Next (2) == 0) {
				if (SpriteEffect == SpriteEffects.FlipVertically)
					SpriteEffect = SpriteEffects.None;
				else
					SpriteEffect = SpriteEffects.FlipVertically;
			}
			base.Update (gameTime);
		}

		protected override void TouchingEnemy (Enemy other)
		{
			// Stretches the bolt to reach the enemy. For example, 200 pixels with a FrameWidth of
			// 50 gives an X scale of 4. The quarter-turn removed from the angle here is added back
			// when the bolt's end point is computed.
			Scale = new Vector2 (Vector2.Distance (Position, other.Position) / Sprite.FrameWidth, Scale.Y);
			Angle = HelpFunctions.Angle (Position, other.Position) - (float)(Math.PI / 2);
			// The next hop happens after 3 updates. ExistTime -1 stops the bolt from expiring
			// while it waits.
			createNextTimer.Start (3);
			ExistTime = -1;
			lastHit = other;
			// Leaves a ChainLightingDead copy with the same stretch and angle at each hit.
			ChainLightingDead dead = new ChainLightingDead (BattleScene, Position);
			dead.Scale = Scale;
			dead.Angle = Angle;
			base.TouchingEnemy (other);
		}

		public override void OnTimerSignal (Timer timer)
		{
			if (timer == createNextTimer) {
				// StopAttackOnHit switched Attack off at the hit, so it is turned back on for the
				// next hop.
				Attack = true;
				if (Chains > 0) {
					// The end of the stretched bolt, which is the position of the enemy just hit.
					Vector2 nextLighting = HelpFunctions.GetPosition (Position, Angle + (float)(Math.PI / 2), Sprite.FrameWidth * Scale.X);
					// Takes the nearest enemy not already in hitList. It is accepted only if it is
					// closer than 500 pixels.
					Enemy next = (Enemy)Scene.Nearest (nextLighting, typeof(Enemy), hitList.Items);
					if (next != null && Vector2.Distance (nextLighting, next.Position) < 500) {
						Chains--;
						Position = nextLighting;
						Angle = HelpFunctions.Angle (Position, next.Position) - (float)(Math.PI / 2);
						Scale = new Vector2 (Vector2.Distance (Position, next.Position) / Sprite.FrameWidth, Scale.Y);
						// Gives the bolt 2 updates to touch the new target. Chains starts at 10,
						// so a bolt makes at most 10 hops after its first hit.
						ExistTime = 2;
					} else {
						Destroy ();
					}
				} else
					Destroy ();
			}
			base.OnTimerSignal (timer);
		}

		protected override void OnDestroyed ()
		{
			// A copy is left where the bolt ends as well.
			ChainLightingDead dead = new ChainLightingDead (BattleScene, Position);
			dead.Scale = Scale;
			dead.Angle = Angle;
			base.OnDestroyed ();
		}
	}
}
