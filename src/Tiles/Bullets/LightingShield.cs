using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles.Bullets
{
	/// <summary>
	/// A shield of lighting around a player.
	/// </summary>
	public class LightingShield : Bullet
	{
		/// <summary>
		/// Rotation angle of the shield.
		/// </summary>
		public float RotationAngle {
			get {
				return rotationAngle;
			}
			set {
				rotationAngle = value;
			}
		}

		/// <summary>
		/// Change of rotation angle each update.
		/// </summary>
		public float AngleChange {
			get {
				return angleChange;
			}
			set {
				angleChange = value;
			}
		}

		private float rotationAngle = 0;
		private float angleChange = 0;

		/// <summary>
		/// Distance from the player.
		/// </summary>
		public float Distance {
			get {
				return distance;
			}
			set {
				distance = value;
			}
		}

		private float distance = 100;

		/// <summary>
		/// Creates a new lighting shield bullet.
		/// </summary>
		/// <param name="scene">Scene to which this object belongs.</param>
		/// <param name="position">Position of the object.</param>
		/// <param name="player">Player that created this object.</param>
		public LightingShield(BattleScene scene, Vector2 position, Player player) : base(scene, position, player)
		{
			Sprite = SpriteLibrary.Get("Bullets/LightingShield");
			HitSound = "LightingHit";
			targets = 1;
			CooldownTime = 45;
			Damage = 30;
			MultipleTargets = true;
			destroyOnHit = false;
			HitTargetOnce = false;
			BadVersusBoss = true;
			Scale = Vector2.Zero;
		}

		public override void Update (GameTime gameTime)
		{
			// Scale starts at zero and grows 0.05 per update, so the shield reaches full size in
			// about 20 updates.
			if (Scale.X < 1)
				Scale += Vector2.One * 0.05f;
			if (!Player.IsDestroyed) {
				rotationAngle += angleChange;
				// The sprite spins at twice the orbit rate.
				Angle += angleChange * 2;
				// Orbits at radius distance around a point 50 above the player; Sin is subtracted
				// because screen Y grows downward. Example: rotationAngle π/2 and distance 100 put
				// the shield 150 above the player.
				Position = Player.Position + new Vector2 ((float)Math.Cos (rotationAngle) * distance, -50 - (float)Math.Sin (rotationAngle) * distance);
				DepthValue = Player.DepthValue;
			} else {
				ExistTime = 0;
			}

			base.Update (gameTime);
		}
	}
}
