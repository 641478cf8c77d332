/*
 * Drives a glowing orb that wanders near its player and repeatedly damages enemies. The
 * constructor makes it a six-hit, multi-target bullet with a 15-frame cooldown that may hit the
 * same enemy again and is weakened against bosses. Each Update pulses its size, picks new random
 * headings, pushes it back up from below ground and pulls it back when it strays from the player.
 * Destruction subtracts PerceptionValue from the player.
 */
using System;
using Microsoft.Xna.Framework;
using TheDefender2.GameData;
using TheDefender2.Scenes;
using TheDefender2.Tiles;

namespace TheDefender2.Tiles.Bullets
{
	public class Brightling : Bullet
	{
		private float perceptionValue;
		public float PerceptionValue
		{
			get
			{
				return perceptionValue;
			}
			set
			{
				perceptionValue = value;
			}
		}
		private float lightStrength = .25f;
		public float LightStrength
		{
			get
			{
				return lightStrength;
			}
			set
			{
				lightStrength = value;
			}
		}
		private float glow;
		private float glowChange = 1f;
		private float glowChangeValue;

		public Brightling(BattleScene scene, Vector2 position, Player player)
			: base(scene, position, player)
		{
			this.Sprite = SpriteLibrary.Get("Bullets/Brightling");
			HitSound = "BrightlingHit";
			targets = 6;
			CooldownTime = 15;
			Damage = 20;
			MultipleTargets = true;
			destroyOnHit = false;
			HitTargetOnce = false;
			BadVersusBoss = true;

			// Starts invisible; the first Update sets the real scale from glow.
			Scale = Vector2.Zero;

			Friction = .25f;

			// Per-orb pulse speed in the range 0.75 to 1.25, so orbs pulse out of step.
			glowChangeValue = .75f + (float)GameEngine.Random.NextDouble() * .5f;
		}
		public override void Update(GameTime gameTime)
		{
			// glow starts at 0 and rises until it passes 1.25, then swings between 0.75 and 1.25;
			// at glow 1 with LightStrength 0.25 the scale is 0.25.
			glow += .05f * glowChange;

			if (glow < .75f)
			{
				glowChange = glowChangeValue;
			}
			if (glow > 1.25f)
			{
				glowChange = -glowChangeValue;
			}

			Scale = new Vector2(glow * LightStrength);

			// A 1-in-30 chance each frame, or coming to rest under friction, launches it at speed
			// 15 in a random direction.
			if (GameEngine.Random.Next(30) == 0 || Speed == 0)
			{
				Speed = 15;
				Direction = HelpFunctions.Angle(Vector2.Zero
					, new Vector2(-200 + GameEngine.Random.Next(400), -200 + GameEngine.Random.Next(400)));
			}
			// Below ground level it is relaunched with a Y component between -200 and -101,
			// sending it back up.
			if(Position.Y > BattleScene.GROUND_LEVEL)
			{
				Speed = 15;
				Direction = HelpFunctions.Angle(Vector2.Zero
					, new Vector2(-200 + GameEngine.Random.Next(400), -100 - GameEngine.Random.Next(100)));
			}
			if (!Player.IsDestroyed)
			{
				if (Vector2.Distance(Position, Player.Position) > 350)
				{
					Speed = 15;
					Direction = HelpFunctions.Angle(Position
						, Player.Position + new Vector2(-200 + GameEngine.Random.Next(400), -200 + GameEngine.Random.Next(400)));
				}
			}
			else
			{
				// Setting ExistTime every frame resets fadeTimer to 0, but Update raises it to 1,
				// which is still at least 0, so the orb fades each frame.
				ExistTime = 0;
			}

			base.Update(gameTime);
		}
		protected override void OnDestroyed()
		{
			Player.Perception -= perceptionValue;

			base.OnDestroyed();
		}
	}
}
