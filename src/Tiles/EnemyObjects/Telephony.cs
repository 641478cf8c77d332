/*
 * An enemy that stays put and casts while it has full life and a player is within 400 units, and
 * otherwise moves. When a bullet overlaps it, it may fade out while invulnerable, reappear at a
 * random spot above the nearest player, and fade back in. alphaGoto is the alpha target that
 * drives the fade in each direction.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles.EnemyObjects
{
	/// <summary>
	/// Lazy, annoying servant that teleports away from attacks.
	/// </summary>
	public class Telephony : Enemy
	{
		private float alphaGoto = 1;

		/// <summary>
		/// Creates new Telephony.
		/// </summary>
		/// <param name="scene">Scene to which this object belongs.</param>
		/// <param name="position">Position of the object.</param>
		public Telephony(BattleScene scene, Vector2 position)
			: base(scene, position, Enemies.Telephony)
		{
			Sprite = SpriteLibrary.Get("Enemies/Telephony");
			Life = 50;
			MoveSpeed = 8;
			Damage = 8;
			Weight = 35;
			UnitDamageFactor = 0.75f;
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			Tile player = Scene.Nearest(Position, typeof(Player));
			// Moving needs a player, full opacity, and either a distance over 400 or any lost
			// life, so it never moves while faded.
			Move = (player != null && (Vector2.Distance(Position, player.Position) > 400 || Life < LifeMax) && Alpha >= 1);

			AttackPossible = (!Invulnerable);

			// Idle casting gives a 1 in 10 chance per update of a MindMagic 80 units ahead of its
			// facing, and a 1 in 50 chance of a GhostIllusion 750 units away on the upper half
			// circle, whose vanish distance is 75 plus 10 per Perception point, e.g. 125 at
			// Perception 5.
			if (!Move && Life >= LifeMax)
			{
				FrameIndex = 0;

				Player p = (Player)Scene.Nearest(Position, typeof(Player));

				if (GameEngine.Random.Next(10) == 0)
				{
					float direction = (float)(Math.PI / 2) - Angle;
					if (SpriteEffect == SpriteEffects.FlipVertically)
						direction += (float)Math.PI;
					MindMagic newMagic = new MindMagic(BattleScene, Position + new Vector2((float)Math.Cos(direction) * 80, (float)-Math.Sin(direction) * 80));
					newMagic.DepthValue = DepthValue - 1;
					AudioPlayer.PlaySound("MindMagic", this);
				}
				if (GameEngine.Random.Next(50) == 0 && p != null)
				{
					float direction = (float)GameEngine.Random.NextDouble() * (float)Math.PI;
					GhostIllusion gi = new GhostIllusion(BattleScene, Position + new Vector2((float)Math.Cos(direction) * 750, (float)-Math.Sin(direction) * 750));
					gi.DissapearDistance = 75 + p.Perception * 10;
				}
			}

			Tile closeBullet = Scene.Nearest(Position, typeof(Bullet));

			bool teleport = closeBullet != null && BoundingBox.Intersects(closeBullet.BoundingBox) && GameEngine.Random.Next(10) == 0;
			// A Weapon only allows the teleport when it is attached and its player is not
			// attacking.
			if (teleport && closeBullet is Weapon)
			{
				if (((Weapon)closeBullet).Player.Attacking || !((Weapon)closeBullet).Attached)
				{
					teleport = false;
				}
			}

			if (teleport && Alpha >= 1)
			{
				AudioPlayer.PlaySound("Teleport", this);
				Invulnerable = true;
				alphaGoto = 0;
			}

			// At 0.05 per update the fade out takes 20 updates; at zero the target flips back to 1
			// and, if there is a player, it moves 200 to 499 units from that player at a random
			// upper angle.
			if (Alpha > alphaGoto)
			{
				Alpha -= 0.05f;
				if (Alpha <= 0)
				{
					alphaGoto = 1;
					if (player != null)
					{
						float direction = (float)GameEngine.Random.NextDouble() * (float)Math.PI;
						float randomDistance = 200 + GameEngine.Random.Next(300);
						Position = player.Position + new Vector2((float)Math.Cos(direction) * randomDistance, (float)-Math.Sin(direction) * randomDistance);
					}
				}
			}

			// Invulnerability ends only once it has fully faded back in.
			if (Alpha < alphaGoto)
			{
				Alpha += 0.05f;
				if (Alpha >= 1)
				{
					Invulnerable = false;
				}
			}
		}
	}
}
