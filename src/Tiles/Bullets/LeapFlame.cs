using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles.Bullets
{
	/// <summary>
	/// A bullet with flames on one end that deals fire damage to enemies that touch it.
	/// </summary>
	public class LeapFlame : Bullet
	{
		public float AlphaGoto {
			get {
				return alphaGoto;
			}
			set {
				alphaGoto = value;
			}
		}

		private float alphaGoto = 1;

		/// <summary>
		/// Creates a new leap flame object.
		/// </summary>
		/// <param name="scene">Scene to which this object belongs.</param>
		/// <param name="position">Position of the object.</param>
		/// <param name="player">Player that created this object.</param>
		public LeapFlame(BattleScene scene, Vector2 position, Player player) : base(scene, position, player)
		{
			Sprite = SpriteLibrary.Get("Bullets/LeapFlame");
			HitSound = "FireballHit";
			destroyOnHit = false;
			MultipleTargets = true;
			HitTargetOnce = true;
			Damage = 30;
			Alpha = 0;
		}

		public override void Update (GameTime gameTime)
		{
			// The fade step runs before the destroy check below; the flame starts at Alpha 0, so
			// swapping them would destroy it on its first update.
			if (Alpha != alphaGoto)
				Alpha = HelpFunctions.PointVariableTowardsVariable (Alpha, alphaGoto, 0.1f);
			// Once alphaGoto drops to 0, nothing in Update sets it back, so a stop or losing the
			// player ends the leap for good.
			if (!Player.IsDestroyed && Player.Visible && alphaGoto == 1) {
				if (Player.SpeedVector.Length () > 1) {
					Position = Player.Position - new Vector2 (0, 50);
					Angle = Player.Direction - (float)(Math.PI / 2);
					Player.LegAngleSecondMultiplier = 1;
					Player.LegAngle = -0.5f;
				} else {
					alphaGoto = 0;
				}
			} else {
				alphaGoto = 0;
			}
			if (Alpha <= 0)
				Destroy ();

			base.Update (gameTime);
		}

		protected override void OnDestroyed ()
		{
			Player.AbilityInUse = false;
			Player.Invulnerable = false;
			base.OnDestroyed ();
		}
	}
}
