/*
 * A skull that steers toward a point 450 units above the nearest player, keeps raising wave enemy
 * counts, and grows in sound pitch and eye glow over time. When a 2150 timer fires without a
 * GameOverController present, it falls, clears every wave count, makes each enemy self-destruct
 * and adds a WaveMaxImpossible to each player. Landing shakes the scene, and a 250 timer then
 * fades the overlay to black, after which the ending starts.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles
{
	public class TheMuunSkull : BrightnessObject
	{
		private const float SPEED_LIMIT = 10;

		private int time = 0;

		private float eyeAlpha = 0;

		private bool fall = false;

		public TheMuunSkull(BattleScene scene, Vector2 position)
			: base(scene, position)
		{
			Sprite = SpriteLibrary.Get("Enemies/TheMuunHead");
			FrameIndex = 2;
			Timer t = new Timer(Scene);
			t.Alarm += delegate(Timer sender)
			{
				if (!Scene.GetEntities(typeof(GameOverController)).Any())
				{
					fall = true;
					Gravity = 0.5f;
					Angle = -0.25f;
					for (int i = 0; i < BattleScene.WaveEnemies.Length; i++)
					{
						BattleScene.WaveEnemies[i] = 0;
					}
					foreach (Enemy e in Scene.GetEntities(typeof(Enemy)))
					{
						e.RandomSelfdestruct(250);
					}
					foreach (Player p in Scene.GetEntities(typeof(Player)))
					{
						GameEngine.GetPlayerInfo(p.Index).WaveMaxImpossible++;
					}
					AudioPlayer.PlaySound("TheMuunSkullFail");
					AudioPlayer.FadeOutMusic(150);
				}
			};
			t.Start(2150);
		}

		public override void Update(GameTime gameTime)
		{
			time++;
			Tile player = Scene.Nearest(Position, typeof(Player));
			if (!fall)
			{
				if (player != null)
				{
					float direction = HelpFunctions.Angle(Position, player.Position - new Vector2(0, 450));

					Vector2 nextSpeedVector = HelpFunctions.GetPosition(Vector2.Zero, direction, 0.5f);
					// Adds 0.5 per update toward the target and clamps each velocity axis
					// separately to plus or minus 10.
					SpeedVector = new Vector2(MathHelper.Clamp(SpeedVector.X + nextSpeedVector.X, -SPEED_LIMIT, SPEED_LIMIT), MathHelper.Clamp(SpeedVector.Y + nextSpeedVector.Y, -SPEED_LIMIT, SPEED_LIMIT));
				}

				Angle = -SpeedVector.X * 0.0175f;
			}

			// Zeroing Gravity on landing keeps the sound, shake and overlay timer from firing
			// again, since the fall alarm is the only place here that sets it.
			if (Gravity > 0 && Position.Y > BattleScene.GROUND_LEVEL + 15)
			{
				Gravity = 0;
				Speed = 0;
				AudioPlayer.PlaySound("Dong", this);
				BattleScene.Shake = 50;
				Timer t = new Timer(Scene);
				t.Alarm += delegate(Timer sender)
				{
					BattleScene.Overlay.Visible = true;
					BattleScene.Overlay.Blending = Color.Black;
					BattleScene.Overlay.GotoAlpha = 1;
				};
				t.Start(250);
			}

			if (fall)
			{
				if (eyeAlpha > 0)
					eyeAlpha -= 0.05f;
			}
			else
			{
				// Every tenth update plays the sound, with pitch rising from 0.85 by 0.15 per 1800
				// updates, e.g. 0.925 at update 900.
				if (time % 10 == 0)
					AudioPlayer.PlaySound("TheMuunSkull", this, 0.85f + time / 1800f * 0.15f);

				if (eyeAlpha < 0.5f + time / 1800f * 0.5f)
					eyeAlpha += 0.01f;

				// Wave type i becomes eligible after 135*i updates, with a 1 in 50+15i chance per
				// update. Type 0 starts at once at 1 in 50, and type 10 starts at 1350 at 1 in
				// 200.
				for (int i = 0; i < 11; i++)
				{
					if (time > 135 * i && GameEngine.Random.Next(50 + i * 15) == 0)
					{
						BattleScene.WaveEnemies[i]++;
					}
				}
			}

			if (BattleScene.Overlay.Alpha >= 1)
			{
				GameEngine.GotoEnding();
			}

			base.Update(gameTime);
		}

		public override void Draw(GameTime gameTime)
		{
			// Frame 3 is drawn as an extra layer whose alpha is 0.9 times eyeAlpha.
			SpriteBatch.Draw(Sprite.Texture, Position, Sprite.GetSourceRectangle(3), HelpFunctions.ChangeAlpha(Blending, eyeAlpha * 0.9f), Angle, Sprite.GetOrigin(SpriteEffect), Scale, SpriteEffect, Depth - 1e-7f);
			base.Draw(gameTime);
		}
	}
}
