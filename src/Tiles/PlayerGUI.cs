/*
 * Draws one player's battle HUD tag: life and mana bars, name and money text, and a carousel of
 * ability icons. Update slides the tile toward GotoPosition at a speed tied to its vertical scale.
 * Draw sizes each bar from the owner's maximum relative to 130 points and fills it by the current
 * fraction. It marks the cost of the current ability on the mana bar and lays out the icons from
 * Owner.AbilityChange. DrawAbility draws each icon with its name label.
 */
using Microsoft.Xna.Framework;
using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles
{
    public class PlayerGUI : Tile
    {
        private Player owner;
        public Player Owner
        {
            get { return owner; }
            private set { owner = value; }
        }

        private Vector2 gotoPosition;
        public Vector2 GotoPosition
        {
            get { return gotoPosition; }
            set { gotoPosition = value; }
        }


        private Sprite abilityImages;
        private Sprite abilityTextBackground;
        private Sprite bar;
        private SpriteFont nameFont;
        private SpriteFont moneyFont;
        private SpriteFont abilityTextFont;

        /// <summary>
        /// The screen length of a bar whose maximum is 130 points. It is halved in a single-player
        /// game.
        /// </summary>
        private float barMaxLength;

        public PlayerGUI(BattleScene scene, Vector2 position, Player owner, float barMaxLength)
            : base(scene, position)
        {
            Owner = owner;

            abilityImages = SpriteLibrary.Get("AbilityImage");
            abilityTextBackground = SpriteLibrary.Get("AbilityTextBackground");
            bar = SpriteLibrary.Get("TopBar");

            nameFont = Game.Content.Load<SpriteFont>("Fonts/NameTag");
            moneyFont = Game.Content.Load<SpriteFont>("Fonts/NameTagMoney");
            abilityTextFont = Game.Content.Load<SpriteFont>("Fonts/AbilityName");

            Sprite = SpriteLibrary.Get("NameTag");

            DepthValue = 200;
            InterfaceItem = true;
            Blending = Owner.RealBlending;

            gotoPosition = position;

            this.barMaxLength = barMaxLength;

            if (GameEngine.Players == 1)
                this.barMaxLength /= 2f;
        }

        public override void Update(GameTime gameTime)
        {
            if (Position != GotoPosition)
                Position = HelpFunctions.MoveTowards(Position, GotoPosition, 5f * Scale.Y);

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Worked example: with barMaxLength 200, LifeMax 130 gives a 200-long bar and LifeMax
            // 65 gives 100. The int cast truncates.
            int lifeBarLength = (int)(Owner.LifeMax / 130f * barMaxLength);
            int manaBarLength = (int)(Owner.ManaMax / 130f * barMaxLength);

            // Frame 0 of the bar sprite is stretched horizontally to the bar length for the bar
            // bodies. Frame 1, drawn unstretched at the bar's length, caps the end of each bar.
            SpriteBatch.Draw(bar.Texture, new Vector2(Position.X + 49f * Scale.X, Position.Y + 25f * Scale.Y), bar.GetSourceRectangle(0), Blending, Angle, bar.GetOrigin(SpriteEffect), new Vector2((float)lifeBarLength / bar.FrameWidth, Scale.Y), SpriteEffect, Depth);
            SpriteBatch.Draw(bar.Texture, new Vector2(Position.X + 49f * Scale.X, Position.Y + 50f * Scale.Y), bar.GetSourceRectangle(0), Blending, Angle, bar.GetOrigin(SpriteEffect), new Vector2((float)manaBarLength / bar.FrameWidth, Scale.Y), SpriteEffect, Depth);

            SpriteBatch.Draw(bar.Texture, Position + new Vector2(47f * Scale.X + lifeBarLength, 25f * Scale.Y), bar.GetSourceRectangle(1), Blending, Angle, bar.GetOrigin(SpriteEffect), Scale, SpriteEffect, Depth);
            SpriteBatch.Draw(bar.Texture, Position + new Vector2(47f * Scale.X + manaBarLength, 50f * Scale.Y), bar.GetSourceRectangle(1), Blending, Angle, bar.GetOrigin(SpriteEffect), Scale, SpriteEffect, Depth);

            // While LifeBlink is set, the life fill is gray instead of the owner's health color.
            Color realHealthColor = Owner.LifeBlink ? Color.Gray : Owner.HealthColor;

            //Health level
            SpriteBatch.DrawRectangleFilled(new Rectangle((int)(Position.X + 49f * Scale.X), (int)(Position.Y + 26 * Scale.Y), lifeBarLength, (int)(23f * Scale.Y)), Color.Black, Depth + 0.0000004f);
            // Layering by depth offset: the black background is at +0.0000004, and the fill, whose
            // width is the life fraction of lifeBarLength, is at +0.0000002.
            SpriteBatch.DrawRectangleFilled(new Rectangle((int)(Position.X + 49f * Scale.X), (int)(Position.Y + 26 * Scale.Y), (int)((Owner.Life / Owner.LifeMax) * lifeBarLength), (int)(23 * Scale.Y)), realHealthColor, Depth + 0.0000002f);

            //Mana level
            SpriteBatch.DrawRectangleFilled(new Rectangle((int)(Position.X + 49f * Scale.X), (int)(Position.Y + 51 * Scale.Y), manaBarLength, (int)(23f * Scale.Y)), Color.Black, Depth + 0.0000004f);
            SpriteBatch.DrawRectangleFilled(new Rectangle((int)(Position.X + 49f * Scale.X), (int)(Position.Y + 51 * Scale.Y), (int)((Owner.Mana / Owner.ManaMax) * manaBarLength), (int)(23 * Scale.Y)), Player.MANA_COLOR, Depth + 0.0000002f);

            // If mana covers the ability, a half-transparent green block marks the part of the
            // mana fill the cast would spend, ending at the fill's edge. Otherwise a faint red
            // block from the bar start shows the cost. Example: ManaMax 100, cost 25 and a bar 200
            // long give a green block 50 + 1 wide.
            float abilityManaCost = GameEngine.GetAbility(Owner.Ability).ManaCost / Owner.ManaMax;

            //Mana possible to use
            if (Owner.Mana >= GameEngine.GetAbility(Owner.Ability).ManaCost)
                SpriteBatch.DrawRectangleFilled(new Rectangle((int)(Position.X + 49f * Scale.X + Owner.Mana / Owner.ManaMax * manaBarLength - abilityManaCost * manaBarLength), (int)(Position.Y + 51 * Scale.Y), (int)(abilityManaCost * manaBarLength) + 1, (int)(23f * Scale.Y)), HelpFunctions.ChangeAlpha(Color.Green, 0.5f), Depth + 0.0000001f);
            else
                SpriteBatch.DrawRectangleFilled(new Rectangle((int)(Position.X + 49f * Scale.X), (int)(Position.Y + 51 * Scale.Y), (int)(abilityManaCost * manaBarLength), (int)(23f * Scale.Y)), HelpFunctions.ChangeAlpha(Color.Red, 0.25f), Depth + 0.0000003f);

            Vector2 nameMeasure = nameFont.MeasureString(GameEngine.GetPlayerInfo(Owner.Index).Name);

            // The name is centered at (90, 10) scaled, and fitted into a 110 by 30 box using the
            // smaller of the two ratios. This can shrink or enlarge it: a measure of 220 by 20
            // gives 0.5.
            SpriteBatch.DrawString(nameFont, GameEngine.GetPlayerInfo(Owner.Index).Name, Position + new Vector2(90f, 10f) * Scale, Color.Black, 0f, nameMeasure / 2, Math.Min(110f / nameMeasure.X, 30f / nameMeasure.Y) * Scale, SpriteEffects.None, Depth - 0.0000001f);

            nameMeasure = moneyFont.MeasureString("$" + Owner.Money);

            // Money uses the same fit in a 62 by 30 box centered at (211, 11).
            SpriteBatch.DrawString(moneyFont, ("$" + Owner.Money), Position + new Vector2(211f, 11f) * Scale, Color.Black, 0f, nameMeasure / 2, Math.Min(62f / nameMeasure.X, 30f / nameMeasure.Y) * Scale, SpriteEffects.None, Depth - 0.0000001f);

            // A constant factor applied to every icon alpha below.
            float abilityGuiChangeTimespan = 1f;

            // The side icons are drawn only when CheckNextAbility returns an ability other than
            // the current one.
            if (Owner.CheckNextAbility(Owner.Ability) != Owner.Ability)
            {
                // At AbilityChange 0 the current icon is full size and opaque at (110, 150). Last
                // and next are at half scale and half alpha at (60, 115) and (160, 115), and the
                // second-last and second-next have alpha 0. At 1, the last icon moves to (110,
                // 150) at full size and the current one takes the next slot, so each icon slides
                // into its neighbour's place.
                DrawAbility(Owner.AbilitySecondLast, Position + new Vector2(110f - Owner.AbilityChange * 50f, 60 + Math.Abs(Owner.AbilityChange) * 55f) * Scale, 0.25f + Owner.AbilityChange * 0.25f, (0.50f * Owner.AbilityChange) * Alpha * abilityGuiChangeTimespan, Depth + 0.0000008f);
                DrawAbility(Owner.AbilitySecondNext, Position + new Vector2(110f - Owner.AbilityChange * 50f, 60 + Math.Abs(Owner.AbilityChange) * 55f) * Scale, 0.25f - Owner.AbilityChange * 0.25f, (0.50f * -Owner.AbilityChange) * Alpha * abilityGuiChangeTimespan, Depth + 0.0000008f);

                DrawAbility(Owner.AbilityLast, Position + new Vector2(60f + Math.Abs(Owner.AbilityChange) * 50f, 115f + Owner.AbilityChange * 35f) * Scale, 0.50f + Owner.AbilityChange * 0.50f, (1 + Owner.AbilityChange) * 0.5f * Alpha * abilityGuiChangeTimespan, Depth + 0.0000006f);
                DrawAbility(Owner.AbilityNext, Position + new Vector2(160f - Math.Abs(Owner.AbilityChange) * 50f, 115f - Owner.AbilityChange * 35f) * Scale, 0.50f - Owner.AbilityChange * 0.50f, (1 - Owner.AbilityChange) * 0.5f * Alpha * abilityGuiChangeTimespan, Depth + 0.0000006f);
            }

            // The current icon uses the smallest depth offset of the five.
            DrawAbility(Owner.Ability, Position + new Vector2(110f + Owner.AbilityChange * 50f, 150f - Math.Abs(Owner.AbilityChange) * 35f) * Scale, 1f - Math.Abs(Owner.AbilityChange) * 0.50f, (1f - Math.Abs(Owner.AbilityChange) * 0.50f) * Alpha * abilityGuiChangeTimespan, Depth + 0.0000004f);

            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws frame 0 of the icon sprite as a backing, with frame ability + 1 on top. A name
        /// plate stretched to (20 + text width) / 14 horizontally sits below, with the name
        /// centered on it. Everything is scaled by Scale times scale and faded by alpha.
        /// </summary>
        private void DrawAbility(Abilities ability, Vector2 position, float scale, float alpha, float depth)
        {
            SpriteBatch.Draw(abilityImages.Texture, position, abilityImages.GetSourceRectangle(0), new Color(1f, 1f, 1f, alpha), 0f, abilityImages.GetOrigin(SpriteEffects.None), Scale * scale, SpriteEffects.None, depth);
            SpriteBatch.Draw(abilityImages.Texture, position, abilityImages.GetSourceRectangle((int)ability + 1), new Color(1f, 1f, 1f, alpha), 0f, abilityImages.GetOrigin(SpriteEffects.None), Scale * scale, SpriteEffects.None, depth - 0.0000001f);

            Vector2 abilityTextMeasure = abilityTextFont.MeasureString(GameEngine.GetAbility(ability).Name);

            SpriteBatch.Draw(abilityTextBackground.Texture, position + new Vector2(0f, 13f) * Scale * scale, abilityTextBackground.GetSourceRectangle(0), new Color(1f, 1f, 1f, alpha), 0f, abilityTextBackground.GetOrigin(SpriteEffects.None), new Vector2((20f + abilityTextMeasure.X) / 14f * Scale.X * scale, (abilityTextMeasure.Y / abilityTextBackground.FrameHeight) * Scale.Y * scale), SpriteEffects.None, depth);

            SpriteBatch.DrawString(abilityTextFont, GameEngine.GetAbility(ability).Name, position + new Vector2(-abilityTextMeasure.X / 2f, 15f) * Scale * scale, new Color(0, 0, 0, alpha), 0f, Vector2.Zero, Scale * scale, SpriteEffects.None, depth - 0.0000001f);
        }
    }
}
