using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles
{
	/// <summary>
	/// Particle-like player, that moves to ground when player dies. It's kind of player's ghost.
	/// </summary>
	public class PlayerDead : BrightnessObject
	{
		/// <summary>
		/// Id of player's head image.
		/// </summary>
		private int headImage;

		/// <summary>
		/// Id of player's body image.
		/// </summary>
		private int bodyImage;

		/// <summary>
		/// Angle of player's body image.
		/// </summary>
		private float bodyAngle;

		/// <summary>
		/// Id of player's arm image.
		/// </summary>
		private int armImage;

		/// <summary>
		/// Angle of player's arm image.
		/// </summary>
		private float armAngle;

		/// <summary>
		/// Id of player's feet image.
		/// </summary>
		private int feetImage;

		/// <summary>
		/// Angle of player's foot image.
		/// </summary>
		private float legAngle;

		/// <summary>
		/// Angle multiplier of player's foot image.
		/// </summary>
		private int legAngleSecondMultiplier;

		private Sprite armSprite;

		private Sprite legSprite;

		private Sprite bodySprite;

		private Sprite capeSprite;

		private Sprite capeBackgroundSprite;

		/// <summary>
		/// Boolean, that keeps track when player's body parts should be put into ground-holding position.
		/// </summary>
		private bool changeAngle = true;
		private float changeAngleSpeed = 0.02f;

		/// <summary>
		/// Creates a new PlayerDead object (the object that traces killed player's position).
		/// </summary>
		/// <param name="scene">Scene to which this object belongs.</param>
		/// <param name="creator">Player that created this object.</param>
		public PlayerDead(BattleScene scene, Player creator)
			: base(scene, creator.Position)
		{
			bodySprite = SpriteLibrary.Get("Player/Body");
			armSprite = SpriteLibrary.Get("Player/Arm");
			legSprite = SpriteLibrary.Get("Player/Leg");
			capeSprite = SpriteLibrary.Get("Player/Cape");
			capeBackgroundSprite = SpriteLibrary.Get("Player/CapeBackground");

			headImage = creator.HeadImage;
			bodyImage = creator.BodyImage;
			bodyAngle = creator.BodyAngle;
			armImage = creator.ArmImage;
			armAngle = creator.ArmAngle;
			feetImage = creator.FeetImage;
			legAngle = creator.LegAngle;
			legAngleSecondMultiplier = creator.LegAngleSecondMultiplier;
			SpriteEffect = creator.SpriteEffect;
			// The horizontal move speed is added so the ghost keeps drifting the way the player
			// was walking, not only with the player's physical speed.
			SpeedVector = creator.SpeedVector + new Vector2(creator.MoveSpeedX, 0);
			// Heavier players fall faster; for example, a weight of 200 gives a gravity of 1.
			Gravity = creator.Weight / 200;
			Blending = creator.RealBlending;
		}

		public override void Update(GameTime gameTime)
		{
			// Once the ghost has sunk 30 below ground level it stops moving, and the body parts
			// turn five times faster towards their resting angles.
			if (Position.Y > BattleScene.GROUND_LEVEL + 30)
			{
				Speed = 0;
				Gravity = 0;
				changeAngleSpeed = 0.1f;
				// Rotation stops only when the body angle has reached exactly 3π/2; until then all
				// three parts keep turning every update.
				if (bodyAngle == (float)(3f * Math.PI / 2))
				{
					changeAngle = false;
				}
			}

			if (changeAngle)
			{
				// Resting pose: body at 3π/2, arm at π/2, legs at 0, each moved by at most
				// changeAngleSpeed per update.
				bodyAngle = HelpFunctions.PointAngleTowardsAngle(bodyAngle, (float)(3f * Math.PI / 2), changeAngleSpeed);
				armAngle = HelpFunctions.PointAngleTowardsAngle(armAngle, MathHelper.PiOver2, changeAngleSpeed);
				legAngle = HelpFunctions.PointAngleTowardsAngle(legAngle, 0, changeAngleSpeed);
			}

			// The ghost fades by 0.005 per update, so an alpha of 1 is gone after 200 updates.
			Alpha -= 0.005f;
			if (Alpha <= 0)
			{
				// base.Update still runs after Destroy in the same update.
				Destroy();
			}

			base.Update(gameTime);
		}

		public override void Draw(GameTime gameTime)
		{
			// SpriteEffects.None gives 1 and FlipHorizontally gives -1, mirroring the offsets and
			// angles below for a left-facing player.
			int direction = 1 - (int)SpriteEffect * 2;

			// The arm joint sits on a circle around the body centre that turns with the body
			// angle, 30 out for the back arm and 20 for the front arm.
			float newArmAngle = MathHelper.PiOver2 + (bodyAngle * -direction);
			// Each part gets a slightly smaller depth than the one before, fixing the layer order:
			// cape background, back arm, back leg, front leg, body, cape, front arm.
			SpriteBatch.Draw(capeBackgroundSprite.Texture, new Vector2(Position.X, Position.Y - 45), capeBackgroundSprite.GetSourceRectangle(headImage), Blending, bodyAngle * direction, capeBackgroundSprite.GetOrigin(SpriteEffect), Vector2.One, SpriteEffect, Depth - 1e-07f);
			SpriteBatch.Draw(armSprite.Texture, new Vector2(Position.X - 3 * direction + (float)Math.Cos(newArmAngle) * 30, Position.Y - 45 - (float)Math.Sin(newArmAngle) * 30), armSprite.GetSourceRectangle(armImage), Blending, (-armAngle + 0.175f) * direction, armSprite.GetOrigin(SpriteEffect), Vector2.One, SpriteEffect, Depth - 2e-07f);
			SpriteBatch.Draw(legSprite.Texture, new Vector2(Position.X - 5 * direction, Position.Y - 45), legSprite.GetSourceRectangle(feetImage), Blending, bodyAngle * direction + legAngle * direction, legSprite.GetOrigin(SpriteEffect), Vector2.One, SpriteEffect, Depth - 3e-07f);
			// The second leg's angle is scaled by legAngleSecondMultiplier, so it can swing
			// against the first leg.
			SpriteBatch.Draw(legSprite.Texture, new Vector2(Position.X + 5 * direction, Position.Y - 40), legSprite.GetSourceRectangle(feetImage), Blending, bodyAngle * direction + legAngle * direction * legAngleSecondMultiplier, legSprite.GetOrigin(SpriteEffect), Vector2.One, SpriteEffect, Depth - 4e-07f);
			SpriteBatch.Draw(bodySprite.Texture, new Vector2(Position.X, Position.Y - 45), bodySprite.GetSourceRectangle(bodyImage), Blending, bodyAngle * direction, bodySprite.GetOrigin(SpriteEffect), Vector2.One, SpriteEffect, Depth - 5e-07f);
			SpriteBatch.Draw(capeSprite.Texture, new Vector2(Position.X, Position.Y - 45), capeSprite.GetSourceRectangle(headImage), Blending, bodyAngle * direction, capeSprite.GetOrigin(SpriteEffect), Vector2.One, SpriteEffect, Depth - 6e-07f);
			SpriteBatch.Draw(armSprite.Texture, new Vector2(Position.X + (float)Math.Cos(newArmAngle) * 20, Position.Y - 45 - (float)Math.Sin(newArmAngle) * 20), armSprite.GetSourceRectangle(armImage), Blending, -armAngle * direction, armSprite.GetOrigin(SpriteEffect), Vector2.One, SpriteEffect, Depth - 9e-07f);
		}
	}
}
