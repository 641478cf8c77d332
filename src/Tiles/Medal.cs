#region File Description
//-----------------------------------------------------------------------------
// Medal.cs
//
//
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace TheDefender2.Tiles
{
    /// <summary>
    /// MedalBox for viewing achievement and not being able to purchase anything.
    /// </summary>
    public class MedalBox : ShopPart
    {
        /// <summary>
        /// Font for the achievement description line.
        /// </summary>
        SpriteFont font;
        /// <summary>
        /// Smaller font for the progress counters shown under the description.
        /// </summary>
        SpriteFont progressFont;

        /// <summary>
        /// The index is used both as an AchievementList value and as an offset into the icon sheet.
        /// </summary>
        int achievementIndex;
        /// <summary>
        /// Icon sheet: frame 0 is drawn for every box, and frame 1 + index is drawn only for
        /// unlocked achievements.
        /// </summary>
        Sprite icons;
        public int AchievementIndex
        {
            get
            {
                return achievementIndex;
            }
            private set
            {
                achievementIndex = value;
            }
        }

        /// <summary>
        /// Set once by the constructor's switch. It stays unset for an index that none of its cases
        /// match.
        /// </summary>
        string text;
        
        /// <summary>
        /// Initializes a new MedalBox object.
        /// </summary>
        public MedalBox(Scene scene, Vector2 position, Player owner, int achievementIndex)
            :base(scene, position, owner)
        {
            AchievementIndex = achievementIndex;

            icons = SpriteLibrary.Get("Shop/Medals");
            // Both fonts are loaded through the content manager each time a box is constructed.
            font = Game.Content.Load<SpriteFont>("Fonts/MedalObjective");
            progressFont = Game.Content.Load<SpriteFont>("Fonts/MedalProgress");           

            // Picks the description for the achievement. Line breaks are written into the strings
            // by hand with \n.
            switch (achievementIndex)
            {
                case (int)AchievementList.StartGame:
                    text = "Started a game";
                    break;
                case (int)AchievementList.FinishTrialMode:
                    text = "Unlocked trial mode, because\nthe game is so good =)";
                    break;
                case (int)AchievementList.KillTenButterflies:
                    text = "Killed at least ten butterflies";
                    break;
                case (int)AchievementList.KillWithoutTakingDamageOnce:
                    text = "50 kills without taking damage";
                    break;
                case (int)AchievementList.TankAThousandDamage:
                    text = "Tanked 1000 hit points without dying";
                    break;
                case (int)AchievementList.UseThreeAndAHalfThousandManaPoints:
                    text = "Have used over 3500 mana";
                    break;
                case (int)AchievementList.StrikeTheMoon:
                    text = "Struck the moon";
                    break;
                case (int)AchievementList.Parry50Projectiles:
                    text = "Parried 50 enemy projectiles";
                    break;
                case (int)AchievementList.Kill1000Enemies:
                    text = "Killed at least 1000 enemies";
                    break;
                case (int)AchievementList.WinNormal:
                    text = "Won the game on Normal\ndifficulty";
                    break;
                case (int)AchievementList.WinHard:
                    text = "Won the game on Hard\ndifficulty";
                    break;
                case (int)AchievementList.WinImpossible:
                    text = "Won the game on Impossible\ndifficulty";
                    break;
            }
        }

        /// <summary>
        /// Draws the MedalBox for viewing achievements.
        /// </summary>
        /// <param name="gameTime">Game time.</param>
        public override void Draw(GameTime gameTime)
        {
            // Frame 0 is drawn for every box at offset (97, 55), scaled like the box. The depth
            // offsets 0.000002 and 0.000001 keep the two icon layers apart from each other and
            // from the text drawn at Depth.
            SpriteBatch.Draw(icons.Texture, Position +
                 new Vector2(97, 55) * Scale,
                 icons.GetSourceRectangle(0), Blending,
                 Angle, icons.GetOrigin(SpriteEffect), Scale, SpriteEffect, Depth + 0.000002f);

            // The medal image comes from the owner's saved player info. For example, index 0 uses
            // frame 1 and index 3 uses frame 4.
            if (GameEngine.GetPlayerInfo(Owner.Index).AchievementUnlocked(AchievementIndex))
            {
                SpriteBatch.Draw(icons.Texture, Position +
                    new Vector2(97, 55) * Scale,
                    icons.GetSourceRectangle(1  + AchievementIndex), Blending,
                    Angle, icons.GetOrigin(SpriteEffect), Scale, SpriteEffect, Depth + 0.000001f);
            }

            // Base draws the shop box itself between the icons and the text.
            base.Draw(gameTime);

            // Text is green when the owner has the achievement and white otherwise.
            Color color = Color.White;
            if (GameEngine.GetPlayerInfo(Owner.Index).AchievementUnlocked(AchievementIndex))
            {
                color = Color.Green;
            }
            // Alpha 0..1 is mapped to a byte. For example, 0.5 gives 127, since the cast drops the
            // .5.
            color.A = (byte)(Alpha * 255); 

            SpriteBatch.DrawString(font, text, Position + 
                new Vector2(140, 40) * Scale, color, Angle, Vector2.Zero,
                Scale, SpriteEffect, Depth);

            // Only achievements with a countable goal get a progress line; the rest show just the
            // description. Green values come from the saved player info. Yellow values are the
            // owner's current run, and beside each one a green best is drawn further right at X
            // 305.
            switch (achievementIndex)
            {
                case (int)AchievementList.KillTenButterflies:
                    SpriteBatch.DrawString(progressFont, GameEngine.GetPlayerInfo(Owner.Index).ButterfliesKilled + " kills", Position +
                        new Vector2(140, 70) * Scale, new Color(0, 1, 0, Alpha), Angle, Vector2.Zero,
                        Scale, SpriteEffect, Depth);
                    break;
                case (int)AchievementList.KillWithoutTakingDamageOnce:
                    SpriteBatch.DrawString(progressFont, "Current: " + Owner.KillingStreak + " kills", Position +
                        new Vector2(140, 70) * Scale, new Color(1, 1, 0, Alpha), Angle, Vector2.Zero,
                        Scale, SpriteEffect, Depth);
                    SpriteBatch.DrawString(progressFont, "Best: " + GameEngine.GetPlayerInfo(Owner.Index).MaxKillingStreak + " kills", Position +
                        new Vector2(305, 70) * Scale, new Color(0, 1, 0, Alpha), Angle, Vector2.Zero,
                        Scale, SpriteEffect, Depth);
                    break;
                case (int)AchievementList.TankAThousandDamage:
                    // The int casts drop fractions from the damage totals, so 999.9 shows as 999.
                    SpriteBatch.DrawString(progressFont, "Current: " + (int)Owner.Tanked + " hp", Position +
                        new Vector2(140, 70) * Scale, new Color(1, 1, 0, Alpha), Angle, Vector2.Zero,
                        Scale, SpriteEffect, Depth);
                    SpriteBatch.DrawString(progressFont, "Best: " + (int)GameEngine.GetPlayerInfo(Owner.Index).DamageTanked + " hp", Position +
                        new Vector2(305, 70) * Scale, new Color(0, 1, 0, Alpha), Angle, Vector2.Zero,
                        Scale, SpriteEffect, Depth);
                    break;
                case (int)AchievementList.UseThreeAndAHalfThousandManaPoints:
                    // Mana used is also truncated to an int before display.
                    SpriteBatch.DrawString(progressFont, (int)GameEngine.GetPlayerInfo(Owner.Index).ManaUsed + " mana used", Position +
                        new Vector2(140, 70) * Scale, new Color(0, 1, 0, Alpha), Angle, Vector2.Zero,
                        Scale, SpriteEffect, Depth);
                    break;
                case (int)AchievementList.Parry50Projectiles:
                    SpriteBatch.DrawString(progressFont, GameEngine.GetPlayerInfo(Owner.Index).ProjectilesParried + " parries", Position +
                        new Vector2(140, 70) * Scale, new Color(0, 1, 0, Alpha), Angle, Vector2.Zero,
                        Scale, SpriteEffect, Depth);
                    break;
                case (int)AchievementList.Kill1000Enemies:
                    SpriteBatch.DrawString(progressFont, GameEngine.GetPlayerInfo(Owner.Index).EnemiesSlain + " slain", Position +
                        new Vector2(140, 70) * Scale, new Color(0, 1, 0, Alpha), Angle, Vector2.Zero,
                        Scale, SpriteEffect, Depth);
                    break;
            }
        }   
    }
}
