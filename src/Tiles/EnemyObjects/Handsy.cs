/*
 * Hand enemy that hides below ground, surfaces beside a random player and pins one player it
 * touches. Update sets Position directly, and grabbedTarget is held in place until DropGrabbed
 * releases it on death or when the target is destroyed or disabled.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TheDefender2.Tiles.EnemyObjects
{
	/// <summary>
	/// A hand that grabs you not please.
	/// </summary>
	public class Handsy : Enemy
	{
		private Player grabbedTarget;
		private bool newPosition = true;

		/// <summary>
		/// A hand that grabs you not please.
		/// </summary>
		public Handsy(Scenes.BattleScene scene, Vector2 position)
			: base(scene, position, Enemies.Handsy)
		{
			Sprite = SpriteLibrary.Get("Enemies/Handsy");
			Position = new Vector2(Position.X, BattleScene.GROUND_LEVEL + 60 + Sprite.FrameHeight);

			Life = 10;
			MoveSpeed = 0;
			Damage = 1;
			Weight = 75;
			CooldownTime = 60;
			Move = false;
			PushbackPossible = false;
			attackSound = "HandsyAttack";

			updateGotoPoint = false;
			GotoAngle = 0;
			changeScaleY = false;
			cannotCrossGround = false;
		}

		protected override void OnDestroyed()
		{
			DropGrabbed();
			base.OnDestroyed();
		}

		/// <summary>
		/// Drop the grabbed target onto the ground!
		/// </summary>
		private void DropGrabbed()
		{
			if (grabbedTarget != null)
			{
				grabbedTarget.Speed = 0;
				grabbedTarget.Grabbed = false;
				grabbedTarget.Gravity = 0.5f;
				// Clamping Y to GROUND_LEVEL keeps a player released below ground from staying
				// there, and gravity 0.5 lets them fall again.
				grabbedTarget.Position = new Vector2(grabbedTarget.Position.X,
					Math.Min(grabbedTarget.Position.Y, BattleScene.GROUND_LEVEL));
				grabbedTarget = null;
			}
		}

		/// <summary>
		/// Each update, GotoAngle is re-rolled with chance 1 in 5 to a value between 2.3561945 and
		/// π/2 less than that, and the sprite flips with chance 1 in 30.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			// Target gone? Drop him.
			if (grabbedTarget != null)
				if (grabbedTarget.IsDestroyed || !grabbedTarget.Enabled)
					DropGrabbed();

			// Change angle sometimes :3
			if (GameEngine.Random.Next(5) < 1)
				GotoAngle = 2.3561945f - (float)GameEngine.Random.NextDouble() * MathHelper.PiOver2;

			// Change direction sometimes :33
			if (GameEngine.Random.Next(30) < 1)
			{
				if (SpriteEffect == SpriteEffects.FlipHorizontally)
					SpriteEffect = SpriteEffects.None;
				else
					SpriteEffect = SpriteEffects.FlipHorizontally;
			}

			// Get new position? 333
			if (!newPosition)
			{
				Player player = (Player)Scene.Nearest(Position, typeof(Player));

				// While surfaced, a 1-in-300 chance per update, or the nearest player being more
				// than 500 units away horizontally, sends the hand back down to relocate.
				if (GameEngine.Random.Next(300) < 1 ||
					(player != null && Math.Abs(Position.X - player.Position.X) > 500))
				{
					newPosition = true;
					AudioPlayer.PlaySound("HandsyEnter", this);
				}
			}

			// A relocating hand sinks 2 per update to hidden depth, then jumps beside a random
			// player at an X offset of -100 to +99 and rises 5 per update. A hand holding someone
			// keeps rising instead.
			if (newPosition && grabbedTarget == null)
			{
				ReadOnlyCollection<Tile> players = Scene.GetEntities(typeof(Player));

				if (Position.Y < BattleScene.GROUND_LEVEL + 60 + Sprite.FrameHeight)
				{
					Position = new Vector2(Position.X,
						Position.Y + 2);
				}
				else if (players.Count != 0)
				{
					Player player = (Player)players[GameEngine.Random.Next(players.Count)];

					// Pick a position to move to!3333
					Position = new Vector2(player.Position.X - 100 + GameEngine.Random.Next(200), Position.Y);
					newPosition = false;
					AudioPlayer.PlaySound("HandsyEnter", this);
				}
			}
			else if (Position.Y > BattleScene.GROUND_LEVEL + 5)
				Position = new Vector2(Position.X,
					Position.Y - 5);

			// Hold the target in position
			if (grabbedTarget != null)
			{
				FrameIndex = 1;
				// The target is placed 70 units from the hand along Angle + HALF_PI and 50 lower,
				// with gravity and speed zeroed each update so it cannot fall away.
				grabbedTarget.Position = new Vector2(Position.X - (float)Math.Cos(Angle + Tile.HALF_PI) * 70,
					Position.Y - (float)Math.Sin(Angle + Tile.HALF_PI) * 70 + 50);
				grabbedTarget.Gravity = 0;
				grabbedTarget.Speed = 0;
				grabbedTarget.ShakeValue = 0.375f;
			}
			else
				FrameIndex = 0;

			base.Update(gameTime);
		}

		/// <summary>
		/// Grab the player!333 >w>
		/// </summary>
		protected override void TouchingPlayer(Player player)
		{
			// The Grabbed flag stops two hands from sharing one player.
			if (!player.Grabbed && !player.GoingInStair && grabbedTarget == null)
			{
				grabbedTarget = player;
				grabbedTarget.Grabbed = true;
			}

			base.TouchingPlayer(player);
		}
	}
}
