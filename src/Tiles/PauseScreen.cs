/*
 * An interface overlay, hidden at creation, that dims the view and shows a pause title, or a
 * countdown while the player is leaving the battle. It names the players whose controllers are
 * disconnected. It also draws a controls picture scaled to the safe area's height and anchored at
 * its bottom centre. The same scale factor applies to all text, so the layout follows the safe
 * area's size.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TheDefender2.Tiles
{
    public class PauseScreen : Tile
    {
        SpriteFont pauseFont;
        SpriteFont infoFont;

        public PauseScreen(Scene scene) : base(scene, Vector2.Zero)
        {
            InterfaceItem = true;

            Sprite = SpriteLibrary.Get("Controls");
            // One frame is scaled to the full safe area height.
            Scale = new Vector2((float)Scene.View.SafeArea.Height / Sprite.FrameHeight);

            pauseFont = Game.Content.Load<SpriteFont>("Fonts/Pause");
            infoFont = Game.Content.Load<SpriteFont>("Fonts/PauseInfo");

            Position = new Vector2(Scene.View.SafeArea.Center.X - Sprite.FrameWidth * Scale.X / 2,
                Scene.View.SafeArea.Bottom - (Sprite.FrameHeight * Scale.Y));

            DepthValue = -1500;

            Visible = false;
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch.DrawRectangleFilled(Scene.View.Bounds,
                new Color(1, 1, 1, 0.75f), Depth + 0.000001f);

            string text = "Game paused";
            // When GameEngine.BackValue is 5 or lower, the title becomes a countdown that shows
            // it.
            if (GameEngine.BackValue <= 5)
                text = "Leaving battle... " + GameEngine.BackValue + "...";
            
            SpriteBatch.DrawString(
                pauseFont, text, new Vector2(Scene.View.Width/2 - pauseFont.MeasureString(text).X/2*Scale.X,
                    Scene.View.SafeArea.Top+15*Scale.Y),
                new Color(0, 0, 0, Alpha), Angle, Vector2.Zero, Scale, SpriteEffect, Depth);

            // Only players whose pad reports IsConnected as false are listed.
            var players = Scene.GetEntities<Player>().Where(x => !GamePad.GetState(((Player)x).Index).IsConnected);

            string[] names = new string[players.Count()];
            int j = 0;
            Color col = Color.Black;
            foreach (Player player in players)
                names[j++] = GameEngine.GetPlayerInfo(player.Index).Name;

            if (names.Length == 0)
            {
                // All players have connected controllers, normal pause screen.
                text = "Press START to unpause";
            }
            else
            {
                text = "Can't start until ";
                // Names are joined as a list: one name stands alone, two give "A and B", and three
                // give "A, B and C".
                for (int i = 0; i < names.Length; i++)
                {
                    if (i == names.Length - 1 && names.Length > 1)
                        text += " and ";
                    text += names[i];
                    if (i < names.Length - 2)
                        text += ", ";
                }

                text += " has connected the controller";
                // Red marks that unpausing is held back by a missing controller.
                col = Color.Red;
            }

            SpriteBatch.DrawString(
                infoFont, text, new Vector2(Scene.View.Width / 2 - infoFont.MeasureString(text).X / 2 * Scale.X,
                    Scene.View.SafeArea.Top + 130 * Scale.Y),
                HelpFunctions.ChangeAlpha(col, Alpha), Angle, Vector2.Zero, Scale, SpriteEffect, Depth);

            text = "Hold BACK to go back to main menu";

            SpriteBatch.DrawString(
                infoFont, text, new Vector2(Scene.View.Width / 2 - infoFont.MeasureString(text).X / 2 * Scale.X,
                    Scene.View.SafeArea.Top + 150 * Scale.Y),
                new Color(0, 0, 0, Alpha), Angle, Vector2.Zero, Scale, SpriteEffect, Depth);

            base.Draw(gameTime);
        }
    }
}
