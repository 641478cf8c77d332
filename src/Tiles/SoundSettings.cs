/*
 * A corner slider for either sound or music volume. The constructor places it at the bottom right
 * of the view's safe area and shifts the music slider left by 1.15 frame widths, so the two sit
 * side by side. A visible cursor that presses on it holds it as its active object until release,
 * and meanwhile the cursor's horizontal position sets the volume. Draw shows that volume as a
 * filled bar beside the audio icon, and adds an off icon at zero.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles
{
	/// <summary>
	/// Sound setting slider.
	/// </summary>
	public class SoundSettings : Tile
	{
		/// <summary>
		/// Which audio this slider controls.
		/// </summary>
		public enum Audios
		{
			Sound,
			Music
		}

		/// <summary>
		/// Which audio this slider controls.
		/// </summary>
		public Audios Controls
		{
			get
			{
				return controls;
			}
			// Setting this also picks the icon, and any value other than Sound gets the music
			// icon.
			private set
			{
				controls = value;
				if (Controls == Audios.Sound)
				{
					icon = SpriteLibrary.Get("SoundSettingsIcon");
				}
				else
				{
					icon = SpriteLibrary.Get("MusicSettingsIcon");
				}
			}
		}

		private Audios controls;

		private Sprite icon;

		private Sprite offIcon;

		private Vector2 lastScale = new Vector2(1);

		/// <summary>
		/// Creates a new SoundSettings object.
		/// </summary>
		/// <param name="scene">Scene to which this object belongs.</param>
		/// <param name="controls">Sound/Music.</param>
		public SoundSettings(Scene scene, Audios controls)
			: base(scene, Vector2.Zero)
		{
			Sprite = SpriteLibrary.Get("SoundSettings");
			offIcon = SpriteLibrary.Get("OffIcon");
			InterfaceItem = true;
			Controls = controls;
			Scale *= 0.75f;
			DepthValue = 10;
			Position = new Vector2(Scene.View.SafeArea.Right - 25 * Scale.X - Sprite.FrameWidth * Scale.X, Scene.View.SafeArea.Bottom - 25 * Scale.Y - Sprite.FrameHeight * Scale.Y);
			if (controls == Audios.Music)
			{
				Position -= new Vector2((float)Sprite.FrameWidth * 1.15f * Scale.X, 0);
			}
		}

		protected override void OnScaleChange()
		{
			// Shifts by the size lost relative to lastScale, so the right and bottom edges stay
			// put. For example, with a frame width of 200, going from scale 1 to 0.75 moves it 50
			// units right.
			Position += (lastScale - Scale) * new Vector2(Sprite.FrameWidth, Sprite.FrameHeight);
			base.OnScaleChange();
		}

		public override void Update(GameTime gameTime)
		{
			// Only a cursor with no active object can grab the slider, so a drag that began on
			// another object never takes it over.
			foreach (Cursor cursor in Scene.GetEntities(typeof(Cursor)).Where(x => x.Visible))
			{
				if (cursor.ActiveObject == null && HelpFunctions.ContainsPoint(BoundingBox, cursor.Position) && GameEngine.Input.Get(Input.Cursor, InputState.Pressed, cursor.Owner))
				{
					cursor.ActiveObject = this;
				}
				if (cursor.ActiveObject == this && GameEngine.Input.Get(Input.Cursor, InputState.Released, cursor.Owner))
				{
					cursor.ActiveObject = null;
				}
				if (cursor.ActiveObject == this)
				{
					// The bar starts 60 scaled units in and spans 150. At scale 0.75, a cursor
					// 56.25 units past the bar start gives 56.25 / 112.5 = 0.5, and positions
					// outside the bar clamp to 0 or 1.
					float volume = MathHelper.Clamp((cursor.Position.X - (Position.X + 60 * Scale.X)) / (150 * Scale.X), 0, 1);
					if (Controls == Audios.Sound)
					{
						AudioPlayer.SoundVolumeSetting = volume;
						AudioPlayer.PlaySound("Volume");
					}
					else
					{
						AudioPlayer.MusicVolumeSetting = volume;
					}
				}
			}
			base.Update(gameTime);
		}

		public override void Draw(GameTime gameTime)
		{
			int x = (int)(Position.X + 60 * Scale.X);
			int y = (int)(Position.Y + 20 * Scale.Y);
			float volume = 0;
			if (Controls == Audios.Sound)
			{
				volume = AudioPlayer.SoundVolumeSetting;
			}
			else
			{
				volume = AudioPlayer.MusicVolumeSetting;
			}
			// At zero volume, an off icon is drawn at the same spot and size as the audio icon.
			if (volume <= 0)
			{
				SpriteBatch.Draw(offIcon.Texture, Position + new Vector2(30, 45) * Scale, offIcon.GetSourceRectangle(0), Blending, Angle, offIcon.GetOrigin(SpriteEffect), Scale * 0.75f, SpriteEffect, Depth - 2E-6f);
			}
			SpriteBatch.Draw(icon.Texture, Position + new Vector2(30, 45) * Scale, icon.GetSourceRectangle(0), Blending, Angle, icon.GetOrigin(SpriteEffect), Scale * 0.75f, SpriteEffect, Depth - 1E-6f);

			base.Draw(gameTime);
			// The blue fill is 150 scaled units times the volume wide and lies on a full-width
			// black bar at a larger depth. Both fade with Alpha.
			SpriteBatch.DrawRectangleFilled(new Rectangle(x, y, (int)(150 * Scale.X * volume), (int)(50 * Scale.Y)), new Color(0, 0.4f, 0.75f, Alpha), Depth + 1E-6f);
			SpriteBatch.DrawRectangleFilled(new Rectangle(x, y, (int)(150 * Scale.X), (int)(50 * Scale.Y)), new Color(0, 0, 0, Alpha), Depth + 2E-6f);
		}
	}
}
