/*
 * Defines a main-menu button for one difficulty. It shows that difficulty's frame of a shared
 * sprite and, while hovered, an info box with four title and text rows. The constructor fills the
 * texts from the difficulty, taking the health and damage percentages from the Balance
 * multipliers, and sets Active only for Normal. Draw adds the box and rows only when Blending
 * equals HOVER_COLOR, then lets the base button draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using TheDefender2.GameData;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles.MainMenu
{
    public class DifficultyButton : Button
    {
        private Difficulties difficulty;
        public Difficulties Difficulty
        {
            get { return difficulty; }
            private set { difficulty = value; }
        }

        private Sprite infoBox;
        private SpriteFont titleFont;
        private SpriteFont textFont;

        private string[] infoTitles = { "Enemies:", "Bosses:", "Ending:", "Extra:" };
        /// <summary>
        /// Entries line up by index with infoTitles and titleColors. Draw loops over all four rows,
        /// so the three arrays must keep the same length.
        /// </summary>
        private string[] infoTexts = new string[4];

        private Color[] titleColors = { new Color(120, 0, 0), new Color(160, 60, 0), new Color(0, 100, 40), new Color(0, 50, 50) };

        public DifficultyButton(MenuScene scene, Vector2 position, Difficulties difficulty) :
            base(scene, position)
        {
            Difficulty = difficulty;

            infoBox = SpriteLibrary.Get("Menu/DifficultyInfo");
            titleFont = GameEngine.Content.Load<SpriteFont>("Fonts/DifficultyInfoTitle");
            textFont = GameEngine.Content.Load<SpriteFont>("Fonts/DifficultyInfoText");

            Sprite = SpriteLibrary.Get("Menu/Difficulties");
            Scale = new Vector2(2f, 2f);

            // The Difficulties value is used as the frame index, so the enum order must match the
            // frame order in the sprite.
            FrameIndex = (int)Difficulty;

            switch (Difficulty)
            {
                case Difficulties.Normal:

                    infoTexts[0] = "100 % health and damage";
                    infoTexts[1] = "Normal";
                    infoTexts[2] = "Bad";
                    infoTexts[3] = "None";

                    Active = true;
                    break;

                case Difficulties.Hard:

                    // Worked example: 100 * 1.25 rounds to 125, giving "125 % health and damage".
                    // Impossible gives 150.
                    infoTexts[0] = Math.Round(100 * Balance.DIFFICULT_MULTIPLIER_HARD) + " % health and damage";
                    infoTexts[1] = "Special attack";
                    infoTexts[2] = "Normal";
                    infoTexts[3] = "Small evils";

                    break;

                case Difficulties.Impossible:

                    infoTexts[0] = Math.Round(100 * Balance.DIFFICULT_MULTIPLIER_IMPOSSIBLE) + " % health and damage";
                    infoTexts[1] = "Special attack";
                    infoTexts[2] = "The end";
                    infoTexts[3] = "Evil evils";


                    break;
            }
        }
        
        
        public override void Draw(GameTime gameTime)
        {
            // Hover is detected by comparing the current blend color with HOVER_COLOR, not by a
            // separate flag.
            if (Blending == HOVER_COLOR)
            {
                // Offsets are in unscaled units multiplied by Scale, so the layout holds at scale
                // 2. The box sits 0.0000002 and the text 0.0000003 below the button's Depth.
                SpriteBatch.Draw(infoBox.Texture, Position + new Vector2(30f, -270f) * Scale, infoBox.GetSourceRectangle(0), Color.White, 0f, infoBox.GetOrigin(SpriteEffects.None), Scale, SpriteEffects.None, Depth - 0.0000002f);
                for (int i = 0; i < infoTitles.Length; i++)
                {
                    SpriteBatch.DrawString(titleFont, infoTitles[i], Position + new Vector2(80f, -230 + 50 * i) * Scale, titleColors[i], 0f, Vector2.Zero, Scale, SpriteEffects.None, Depth - 0.0000003f);
                    // Each text starts 10 units right of its title's measured width and 2 units
                    // lower. Rows are 50 units apart.
                    SpriteBatch.DrawString(textFont, infoTexts[i], Position + new Vector2(90f + titleFont.MeasureString(infoTitles[i]).X, -228 + 50 * i) * Scale, Color.Black, 0f, Vector2.Zero, Scale, SpriteEffects.None, Depth - 0.0000003f);
                }
            }
            base.Draw(gameTime);
        }
    }
}
