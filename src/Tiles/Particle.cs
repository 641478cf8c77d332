using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles
{
	/// <summary>
	/// Small objects that are created when a player or a enemy dies.
	/// </summary>
	public class Particle : BrightnessObject
	{
		private static readonly string BLOOD_SPRITE_PATH = "Blood";
		private static readonly string DIRT_SPRITE_PATH = "Dirt";
		private static readonly string GHOST_PART_SPRITE_PATH = "GhostPart";

		/// <summary>
		/// Creates a new particle object.
		/// </summary>
		/// <param name="scene">Scene to which this object belongs.</param>
		/// <param name="position">Position of the object.</param>
		public Particle(BattleScene scene, Vector2 position)
			: base(scene, position)
		{
			// A random direction in [0, 2π), rerolled again by SetType.
			Direction = (float)GameEngine.Random.NextDouble() * (float)(Math.PI * 2);
			Gravity = 0.5f;
		}

		/// <summary>
		/// Changes the particle to another particle sprite.
		/// </summary>
		/// <param name="type">New particle type.</param>
		public void SetType(ParticleTypes type)
		{
			// For an unlisted type the previous sprite and depth are kept.
			switch (type)
			{
				case ParticleTypes.Blood:
					Sprite = SpriteLibrary.Get(BLOOD_SPRITE_PATH);
					DepthValue = -10;
					break;
				case ParticleTypes.Dirt:
					Sprite = SpriteLibrary.Get(DIRT_SPRITE_PATH);
					DepthValue = -10;
					break;
				case ParticleTypes.GhostPart:
					Sprite = SpriteLibrary.Get(GHOST_PART_SPRITE_PATH);
					DepthValue = 0;
					break;
			}

			// Re-enables the particle, shows it and resets its scale, undoing what Update does
			// when the scale runs out.
			Angle = (float)GameEngine.Random.NextDouble() * (float)(Math.PI * 2);
			Direction = (float)GameEngine.Random.NextDouble() * (float)(Math.PI * 2);
			Enabled = true;
			Visible = true;
			Scale = Vector2.One;
		}

		public override void Update(GameTime gameTime)
		{
			// Rotation follows the direction every update, so the random Angle from SetType only
			// lasts until the first update.
			Angle = Direction;
			// Shrinks by 0.05 per update, so a particle at scale 1 disappears after 20 updates.
			Scale = new Vector2(Scale.X - 0.05f, Scale.Y - 0.05f);

			if (Scale.X <= 0)
			{
				Enabled = false;
				Visible = false;
				BattleScene.KillParticle(this);
			}
			base.Update(gameTime);
		}
	}
}
