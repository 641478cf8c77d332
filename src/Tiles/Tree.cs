/*
 * Tree that sways when hit by a charged weapon and may release a creature on that hit. Setting
 * Shake sets the sway target and starts shaking, and Update decays Shake and swings Angle side to
 * side until it settles at zero.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Tiles.EnemyObjects;

namespace TheDefender2.Tiles
{
	/// <summary>
	/// Chop it chop it chop it!
	/// </summary>
	public class Tree : BrightnessObject
	{
		private float shake;
		/// <summary>
		/// How much the tree shakes.
		/// </summary>
		public float Shake
		{
			get { return shake; }
			set
			{
				shake = value;
				gotoAngle = Shake;
				shaking = true;
			}
		}

		private bool shaking;
		private float gotoAngle;

		/// <summary>
		/// Chop it chop it chop it!
		/// </summary>
		public Tree(Scenes.BattleScene scene, Vector2 position)
		    :base(scene, position)
		{
			Sprite = SpriteLibrary.Get("Tree");
			DepthValue = 300;
			Scale = Vector2.One * (0.5f + (float)GameEngine.Random.NextDouble() * 0.5f);
			TransparentOnFreeze = false;

			// Roll 0-5: 0-1 hide a sheep, 2-3 a ghost only above Normal difficulty, 4 a Faddy only
			// above Hard, and otherwise the tree holds Nothing.
			switch (GameEngine.Random.Next(6))
			{
				case 0:
				case 1:
					contains = Containables.Sheep;
					break;
				case 2:
				case 3:
				    if (GameEngine.Difficulty > Difficulties.Normal)
						contains = Containables.Ghost;
				    break;
				case 4:
					if (GameEngine.Difficulty > Difficulties.Hard)
						contains = Containables.Faddy;
					break;
			}
		}

		private enum Containables
		{
			Nothing,
			Sheep,
			Ghost,
			Faddy
		}

		private Containables contains;

		/// <summary>
		/// Get hit!!... I mean.. Collide...
		/// </summary>
		public void Collide(Weapon other)
		{
			// A hit counts only when WeaponGlow is at least 0.25 and the previous sway has fully
			// decayed. The creature is released once, then cleared.
			if (other.Player.Attacking && other.Player.WeaponGlow >= 0.25 && Shake <= 0)
			{
				AudioPlayer.PlaySound("HitTree", this);
				Shake = 0.05f + other.Player.WeaponGlow / 5;

				switch (contains)
				{
					case Containables.Sheep:
						new Sheep(BattleScene, Position - new Vector2(0, 130) * Scale);
						break;
					case Containables.Ghost:
						new Ghost(BattleScene, Position - new Vector2(0, 200) * Scale);
						break;
					case Containables.Faddy:
						new Faddy(BattleScene, Position - new Vector2(0, 200) * Scale);
						break;
				}

				contains = Containables.Nothing;
			}
		}

		public override void  Update(GameTime gameTime)
		{
			if (shaking)
			{
				if (Shake > 0)
					shake -= 0.005f;

				// On reaching the target, the next one flips side. With Shake 0.1 and target 0.1,
				// Sign(0.1 - π) is -1, so the new target is 2π - 0.1, and the one after that
				// returns to the now smaller positive Shake.
				if (Math.Abs(Angle - gotoAngle) < 0.001)
					gotoAngle = HelpFunctions.ToZeroToTwoPiFormat(Shake * Math.Sign(gotoAngle - Math.PI));
				else
				{
					Angle = HelpFunctions.PointAngleTowardsAngle(Angle, gotoAngle, 0.1f);

					if (Angle == 0 && Shake <= 0)
						shaking = false;
				}
			}

			base.Update(gameTime);
		}
	}
}
