using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TheDefender2.Tiles.EnemyObjects
{
	/// <summary>
	/// This is the BUTTERFLY LORD MOTHERFUCKERS!! SEE WHAT WE'RE FIGHTING NOW!!!
	/// </summary>
	public class ButterflyLord : EvilButterfly
	{
		private float dangerFactor;
		/// <summary>
		/// How powerfully intense this butterfly is, 1 being normal.
		/// </summary>
		public float DangerFactor
		{
			get { return dangerFactor; }
			set
			{
				dangerFactor = value;
				// Each assignment overwrites the stat outright, so setting this mid-fight also
				// refills Life. With DangerFactor 16: scale 3, life 120, damage 80, speed 20,
				// frame speed 5.6.
				Scale = new Vector2(1.5f * (float)Math.Sqrt(Math.Sqrt(DangerFactor)));
				Life = 30 * (float)Math.Sqrt(DangerFactor);
				Damage = 5 * DangerFactor;
				MoveSpeed = 5 * (float)Math.Sqrt(DangerFactor);
				FrameSpeed = 0.35f * DangerFactor;
			}
		}

		private string name = "";
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		private SpriteFont font;
		/// <summary>
		/// This is the BUTTERFLY LORD MOTHERFUCKERS!! SEE WHAT WE'RE FIGHTING NOW!!!
		/// </summary>
		public ButterflyLord(Scenes.BattleScene scene, Vector2 position)
			: base(scene, position)
		{
			font = Game.Content.Load<SpriteFont>("Fonts/ButterflyLord");
		}

		public override void  Draw(GameTime gameTime)
		{
			// The name is centred horizontally 50 pixels above Position, at a depth just off the
			// sprite's own.
			SpriteBatch.DrawString(font, Name, Position -
				new Vector2(font.MeasureString(Name).X / 2, 50), new Color(0, 0, 0, Alpha), 0,
				Vector2.Zero, 1, SpriteEffects.None, Depth - 0.000001f);

			base.Draw(gameTime);
		}
	}
}
