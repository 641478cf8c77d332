/*
 * Runs one buyable shop tile: it shows a price label, tints itself each frame by whether the
 * owning player can buy the item, and while hovered previews the item and draws a tooltip box.
 * UpdateBegin recomputes Blending and UseAlpha from the owner's money, stats, achievements, castle
 * presence and the Active flag. Update then checks hover and input, applies or undoes the preview
 * through SetExtra and ResetExtra, and raises Clicked. Draw treats a UseAlpha of exactly 0.5,
 * which only Update sets, as the cue to draw the tooltip, placed according to Shop.Rows,
 * Shop.Columns and which sub-shop is visible.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using TheDefender2.Tiles.PlaceableObjects;

namespace TheDefender2.Tiles
{
    public class BuyArea : ShopPart
    {
        /// <summary>
        /// Signature of Clicked; the tile passes itself so one handler can serve many tiles.
        /// </summary>
        public delegate void BuyAreaEventHandler(BuyArea sender);
        /// <summary>
        /// Equipment slot whose image index ChangeExtra shifts during a hover preview; None shifts
        /// no image.
        /// </summary>
        public enum Parts { None, Head, Weapon, Body, Arms, Feet };

        /// <summary>
        /// Colors for the tooltip's cost line: dark green when Money &gt;= Price, dark red
        /// otherwise; Draw copies the shop's alpha into them.
        /// </summary>
        private Color AFFORD_COLOR = new Color(0, 64, 0);
        private Color NO_MONEY_COLOR = new Color(64, 0, 0);

        private int price;

        public int Price
        {
            get { return price; }
            set
            {
                // The setter also rebuilds the button label: 150 gives "$150", while 0 or any
                // negative price gives "MAX". UpdateBegin tints negative prices blue, and Draw
                // shows the cost line only for Price > 0.
                price = value;
                if (Price > 0) buttonText = "$" + Price;
                else buttonText = "MAX";
            }
        }

        private string title = "";

        public string Title
        {
            get { return title; }
            set { title = value; }
        }
        private string text = "";

        public string Text
        {
            get { return text; }
            set
            { 
                // An empty Text selects info box frame 1, otherwise frame 0; Draw uses matching
                // offsets (75/95 when Text is empty, 210/225 otherwise).
                text = value;
                if (Text == "") infoBoxFrame = 1;
                else infoBoxFrame = 0;
            }
        }
        private string effect = "";

        public string Effect
        {
            get { return effect; }
            set { effect = value; }
        }
        /// <summary>
        /// Compared with the player's achievement count; falling short tints the tile orange and
        /// shows a "Need X, got Y medals" line.
        /// </summary>
        private int achievementsNeeded;

        public int AchievementsNeeded
        {
            get { return achievementsNeeded; }
            set { achievementsNeeded = value; }
        }
        /// <summary>
        /// Together with the agility and intelligence requirements, compared each frame with the
        /// owner's current stats; any shortfall tints red and adds a requirement bar to the
        /// tooltip.
        /// </summary>
        private int strengthRequirement;

        public int StrengthRequirement
        {
            get { return strengthRequirement; }
            set { strengthRequirement = value; }
        }
        private int agilityRequirement;

        public int AgilityRequirement
        {
            get { return agilityRequirement; }
            set { agilityRequirement = value; }
        }
        private int intelligenceRequirement;

        public int IntelligenceRequirement
        {
            get { return intelligenceRequirement; }
            set { intelligenceRequirement = value; }
        }
        /// <summary>
        /// Raised only from Update while hovered. With no subscriber a press does nothing, and the
        /// preview is not reset either.
        /// </summary>
        public event BuyAreaEventHandler Clicked;

        /// <summary>
        /// Checks RGB only, ignoring alpha; true when no condition in UpdateBegin changed the tint
        /// this frame.
        /// </summary>
        public bool IsWhite
        {
            get { return Blending.R == 255 && Blending.G == 255 && Blending.B == 255; }
        }

            
        private Shop shop;

        public Shop Shop
        {
            get { return shop; }
            private set { shop = value; }
        }
        /// <summary>
        /// Checked against castleExists, which UpdateBegin refreshes each frame; Draw reads the
        /// value cached by the last UpdateBegin.
        /// </summary>
        private bool requiresCastle;

        public bool RequiresCastle
        {
            get { return requiresCastle; }
            set { requiresCastle = value; }
        }
        private bool castleExists;
        /// <summary>
        /// When false, the tile is tinted orange like any other locked item.
        /// </summary>
        private bool active = true;

        public bool Active
        {
            get { return active; }
            set { active = value; }
        }

        /// <summary>
        /// When not None, the quick buttons A, B, X and Y also count as a click, and Draw overlays
        /// the badge of each quick button slot that currently holds this ability.
        /// </summary>
        private Abilities ability;

        public Abilities Ability
        {
            get { return ability; }
            set { ability = value; }
        }

        private Sprite quickButtonSprite;
        private Sprite infoBoxSprite;
        private Sprite requirementsSprite;
        private Sprite requirementsLongSprite;
        private Sprite requirementsNotMetSprite;
        private Sprite statsNamesSprite;

        private SpriteFont titleFont, textFont, effectFont, requirementFont, costFont, priceFont;

        private string buttonText = "";
        /// <summary>
        /// Source frame of the info box sprite, chosen by the Text setter.
        /// </summary>
        private int infoBoxFrame;

        private Parts changes;

        public Parts Changes
        {
            get { return changes; }
            set { changes = value; }
        }

        /// <summary>
        /// Offset and size of the clickable part, measured from Position in unscaled units.
        /// </summary>
        private Rectangle hoverArea;

        public Rectangle HoverArea
        {
            get { return hoverArea; }
            private set { hoverArea = value; }
        }

        private Rectangle area;

        public Rectangle Area
        {
            get { return area; }
            private set { area = value; }
        }

        private bool IsHovered
        {
            get
            {
                // Scale.Y starts as Area.Height / FrameHeight, so factor is 1 at construction; if
                // Scale.Y later doubles, factor becomes 2 and the hover rectangle grows with it.
                // Example: area height 60, frame height 10, Scale.Y 12 gives factor 2.
                float factor = Scale.Y / Area.Height * Sprite.FrameHeight;
                // Hovered only when the owner's cursor is inside the scaled rectangle, that cursor
                // is enabled, and this tile is enabled.
                return HelpFunctions.ContainsPoint(new Rectangle((int)(Position.X + HoverArea.X * factor), (int)(Position.Y + HoverArea.Y * factor), (int)(HoverArea.Width * factor), (int)(HoverArea.Height * factor)), Scene.GetCursor(Owner.Index).Position) && Scene.GetCursor(Owner.Index).Enabled && Enabled;
            }
        }



        /// <summary>
        /// The tile's Position is the area's top-left corner.
        /// </summary>
        public BuyArea(Scene scene, Rectangle area, Rectangle hoverArea, Player owner, Shop shop)
            : base(scene, new Vector2(area.X, area.Y), owner)
        {
            Area = area;
            Shop = shop;
            // A hover area equal to the full area becomes a rectangle at offset (0,0), because
            // IsHovered adds its X and Y to Position.
            if (area == hoverArea)
            {
                HoverArea = new Rectangle(0, 0, hoverArea.Width, hoverArea.Height);
            }
            else
            {
                HoverArea = hoverArea;
            }

            quickButtonSprite = SpriteLibrary.Get("Shop/Buttons");
            requirementsSprite = SpriteLibrary.Get("Shop/Requirements");
            requirementsLongSprite = SpriteLibrary.Get("Shop/RequirementsLong");
            requirementsNotMetSprite = SpriteLibrary.Get("Shop/AbilityNotMet");
            statsNamesSprite = SpriteLibrary.Get("Shop/StatsNames");
            titleFont = Game.Content.Load<SpriteFont>("Fonts/InfoTitle");
            textFont = Game.Content.Load<SpriteFont>("Fonts/InfoText");
            effectFont = Game.Content.Load<SpriteFont>("Fonts/InfoEffect");
            requirementFont = Game.Content.Load<SpriteFont>("Fonts/InfoRequirements");
            costFont = Game.Content.Load<SpriteFont>("Fonts/InfoCost");
            priceFont = Game.Content.Load<SpriteFont>("Fonts/Price");

            // The tile is a plain rectangle stretched over the area and invisible until tinted.
            // Example: a 120x60 area on a 10x10 frame gives Scale (12, 6).
            Sprite = SpriteLibrary.Get("Rectangle");
            UseAlpha = 0f;
            Scale = new Vector2(((float)area.Width / ((float)Sprite.FrameWidth)), ((float)area.Height) / ((float)Sprite.FrameHeight));
        }
        /// <summary>
        /// Makes the whole area clickable.
        /// </summary>
        public BuyArea(Scene scene, Rectangle area, Player owner, Shop shop)
            : this(scene, area, area, owner, shop)
        {

        }


        /// <summary>
        /// The checks run in this order, and each later match overwrites Blending: white, red for
        /// unaffordable or unmet, green, blue for negative price, orange for locked. The red and
        /// green cases force alpha to at least 0.35.
        /// </summary>
        public override void UpdateBegin(GameTime gameTime)
        {
            Blending = Color.White;
            if (Owner.Money < Price || Owner.Strength < StrengthRequirement || Owner.Agility < AgilityRequirement || Owner.Intelligence < IntelligenceRequirement)
            {
                Blending = Color.Red;
                UseAlpha = Math.Max(UseAlpha, 0.35f);
            }
            // Green when one stat exactly equals its requirement, the other two requirements are
            // met, and that stat has risen in the attribute shop since its LastStats snapshot.
            if ((Owner.Strength == StrengthRequirement && Owner.Agility >= AgilityRequirement && Owner.Intelligence >= IntelligenceRequirement && Shop.AttributeShop.CurrentStats.strength - Shop.AttributeShop.LastStats.strength > 0) ||
                    (Owner.Agility == AgilityRequirement && Owner.Strength >= StrengthRequirement && Owner.Intelligence >= IntelligenceRequirement && Shop.AttributeShop.CurrentStats.agility - Shop.AttributeShop.LastStats.agility > 0) ||
                    (Owner.Intelligence == IntelligenceRequirement && Owner.Agility >= AgilityRequirement && Owner.Strength >= StrengthRequirement && Shop.AttributeShop.CurrentStats.intelligence - Shop.AttributeShop.LastStats.intelligence > 0)
                    )
            {
                Blending = Color.Green;
                UseAlpha = Math.Max(UseAlpha, 0.35f);

            }
            if (Price < 0) Blending = Color.Blue;


            // Counts Castle entities in the scene every frame, so building or losing a castle
            // changes the lock state on the next update.
            castleExists = Scene.GetEntities(typeof(Castle)).Any();
            // nemáš dostatek odznaků || max vyzkoušené zboží || potřebuješ hrad pro tento výzkum
            if ((GameEngine.GetPlayerInfo(Owner.Index).Achievements < AchievementsNeeded || (RequiresCastle && !castleExists)) || (!Active || (Title == "Health potion" && (!Owner.Visible || Owner.Life == Owner.LifeMax))))
                Blending = Color.Orange;

            // Away from the cursor, any preview is undone; a white tile becomes fully transparent,
            // while a tinted one stays at 0.35 so its state shows.
            if (!IsHovered)
            {
                ResetExtra();
                if(IsWhite) UseAlpha = 0f;
                else
                    UseAlpha = 0.35f;
            }
            base.UpdateBegin(gameTime);
        }
        public override void Update(GameTime gameTime)
        {
            // Runs after UpdateBegin, so hovering overrides the 0 or 0.35 alpha set there.
            if (IsHovered)
            {
                // The preview applies only while the attribute shop reports IsZeroSet and the item
                // has a positive price; SetExtra ignores repeat calls, so this runs safely every
                // frame.
                if (Shop.AttributeShop.IsZeroSet && Price > 0) SetExtra();
                // This exact value is what Draw checks before drawing the tooltip.
                UseAlpha = 0.5f;
                if (GameEngine.Input.Get(Input.Cursor, InputState.Pressed, Owner.Index) || (Ability != Abilities.None && (GameEngine.Input.Get(Input.QuickButtonA, InputState.Pressed, Owner.Index) || GameEngine.Input.Get(Input.QuickButtonB, InputState.Pressed, Owner.Index) || GameEngine.Input.Get(Input.QuickButtonX, InputState.Pressed, Owner.Index) || GameEngine.Input.Get(Input.QuickButtonY, InputState.Pressed, Owner.Index))))
                {
                    if (Clicked != null)
                    {
                        // The preview is undone before the handler runs, so the handler sees the
                        // owner's real stats and images.
                        ResetExtra();
                        Clicked(this);
                        // AttributeShop.UpdateStats runs twice after the handler, the same pairing
                        // ChangeExtra uses when it undoes a preview.
                        Shop.AttributeShop.UpdateStats();
                        Shop.AttributeShop.UpdateStats();
                    }
                }
            }

            base.Update(gameTime);
        }

        protected override void OnEnabledChanged(object sender, EventArgs args)
        {
            // Recomputes the tint as soon as Enabled changes, without waiting for the next frame;
            // GameTime is null here and also reaches base.UpdateBegin.
            UpdateBegin(null);
            base.OnEnabledChanged(sender, args);
        }

        /// <summary>
        /// extra records whether the preview is applied, so each SetExtra adds one step and the
        /// matching ResetExtra removes it exactly once.
        /// </summary>
        private void SetExtra()
        {
            if (extra == 0)
            {
                extra = 1;
                ChangeExtra(1);
            }
        }
        /// <summary>
        /// Public so other code can revert a tile's preview.
        /// </summary>
        public void ResetExtra()
        {
            if (extra == 1)
            {
                extra = 0;
                ChangeExtra(0);
            }
        }
        /// <summary>
        /// The delta -1 + value * 2 is +1 for value 1 and -1 for value 0. Setting raises the slot's
        /// image index, or the stat named by Title, by one; resetting lowers it by one and records
        /// the value in the items shop's matching Extra field.
        /// </summary>
        private void ChangeExtra(int value)
        {
            switch (Changes)
            {
                case Parts.Head:
                    Shop.ItemsShop.headExtra = value;
                    Owner.HeadImage += (-1 + value * 2);
                    break;
                case Parts.Weapon:
                    Shop.ItemsShop.weaponExtra = value;
                    Owner.WeaponImage += (-1 + value * 2);
                    break;
                case Parts.Body:
                    Shop.ItemsShop.bodyExtra = value;
                    Owner.BodyImage += (-1 + value * 2);
                    break;
                case Parts.Arms:
                    Shop.ItemsShop.armExtra = value;
                    Owner.ArmImage += (-1 + value * 2);
                    break;
                case Parts.Feet:
                    Shop.ItemsShop.feetExtra = value;
                    Owner.FeetImage += (-1 + value * 2);
                    break;
                default:
                    break;
            }

            if (Title == "Strength") Owner.Strength += (-1 + value * 2);
            else if (Title == "Agility") Owner.Agility += (-1 + value * 2);
            else if (Title == "Intelligence") Owner.Intelligence += (-1 + value * 2);
            // Reset calls UpdateStats a second time; setting calls it once.
            Shop.AttributeShop.UpdateStats();
            if(value == 0)
                Shop.AttributeShop.UpdateStats();
        }

        protected override void OnBlendingChange()
        {
            // Any non-white tint keeps the tile at least 35% visible, even if a caller sets alpha
            // lower.
            if (IsWhite == false)
            {
                UseAlpha = Math.Max(UseAlpha, 0.35f);
            }
            base.OnBlendingChange();
        }

        /// <summary>
        /// 1 while a preview is applied, 0 otherwise.
        /// </summary>
        private int extra;

        /// <summary>
        /// Text scale for the tooltip, chosen at the start of each Draw.
        /// </summary>
        private float fontScaling;
        public override void Draw(GameTime gameTime)
        {

            // A single-row layout with the items shop hidden gets the small info box at font scale
            // 0.5; every other layout gets the large box at 0.675.
            if (Shop.Rows == 1 && !Shop.ItemsShop.Visible)
            {
                infoBoxSprite = SpriteLibrary.Get("Shop/InfoBox");
                fontScaling = 0.5f;
            }
            else
            {
                infoBoxSprite = SpriteLibrary.Get("Shop/InfoBoxLarge");
                fontScaling = 0.675f;
            }

            // The label is centered on the tile by using half its measured size as the origin, and
            // sized to 0.85 of the tile's vertical scale.
            SpriteBatch.DrawString(priceFont, buttonText, HelpFunctions.ToVector2(BoundingBox.Center), new Color(0, 0, 0, Shop.Alpha), 0f, priceFont.MeasureString(buttonText) / 2, new Vector2(Scale.Y * 0.85f), SpriteEffects.None, Depth - 0.0000001f);

            // Badge frames 0 to 3 stand for quick buttons A, B, X and Y, each drawn at the same
            // corner offset.
            if (Ability == Owner.GetQuickButton(QuickButtons.A))
                SpriteBatch.Draw(quickButtonSprite.Texture, Position + new Vector2(15, 15) * Shop.Scale, quickButtonSprite.GetSourceRectangle(0), Shop.Blending, 0f, quickButtonSprite.GetOrigin(SpriteEffects.None), Shop.Scale * 0.5f, SpriteEffects.None, Depth - 0.0000002f);
            if (Ability == Owner.GetQuickButton(QuickButtons.B))
                SpriteBatch.Draw(quickButtonSprite.Texture, Position + new Vector2(15, 15) * Shop.Scale, quickButtonSprite.GetSourceRectangle(1), Shop.Blending, 0f, quickButtonSprite.GetOrigin(SpriteEffects.None), Shop.Scale * 0.5f, SpriteEffects.None, Depth - 0.0000002f);
            if (Ability == Owner.GetQuickButton(QuickButtons.X))
                SpriteBatch.Draw(quickButtonSprite.Texture, Position + new Vector2(15, 15) * Shop.Scale, quickButtonSprite.GetSourceRectangle(2), Shop.Blending, 0f, quickButtonSprite.GetOrigin(SpriteEffects.None), Shop.Scale * 0.5f, SpriteEffects.None, Depth - 0.0000002f);
            if (Ability == Owner.GetQuickButton(QuickButtons.Y))
                SpriteBatch.Draw(quickButtonSprite.Texture, Position + new Vector2(15, 15) * Shop.Scale, quickButtonSprite.GetSourceRectangle(3), Shop.Blending, 0f, quickButtonSprite.GetOrigin(SpriteEffects.None), Shop.Scale * 0.5f, SpriteEffects.None, Depth - 0.0000002f);


            // Marks the tile when any stat requirement is unmet, matching the red tint rule in
            // UpdateBegin.
            if (Owner.Strength < StrengthRequirement || Owner.Agility < AgilityRequirement || Owner.Intelligence < IntelligenceRequirement)
            {
                SpriteBatch.Draw(requirementsNotMetSprite.Texture, Position, requirementsNotMetSprite.GetSourceRectangle(0), Shop.Blending, 0f, requirementsNotMetSprite.GetOrigin(SpriteEffects.None), Shop.Scale * 0.5f, SpriteEffects.None, Depth - 0.0000001f);
            }

            if (UseAlpha == 0.5f)
            {
                // The tooltip is skipped in a one-by-one layout while the attribute shop is
                // visible.
                if (!(Shop.Rows == 1 && Shop.Columns == 1 && Shop.AttributeShop.Visible))
                {

                    Vector2 position = Vector2.Zero;
                    // In two rows, equipment and stat items are centered over the items shop: feet
                    // and stat items at its top, other slots 200 scaled units lower. Other items
                    // are centered on the shop and drop to y = 120 when the tile's center lies
                    // below 5/9 of the shop's area height; for a height of 900 that threshold is
                    // 500.
                    if (Shop.Rows == 2)
                    {
                        if (Changes != Parts.None || Title == "Strength" || Title == "Agility" || Title == "Intelligence")
                        {
                            float posX = Shop.ItemsShop.Position.X + Shop.ItemsShop.Sprite.FrameWidth / 2 * Shop.ItemsShop.Scale.X - infoBoxSprite.GetBoundingBox(infoBoxFrame).Width / 2 * Shop.Scale.X;
                            if (Changes == Parts.Feet || Changes == Parts.None) position = new Vector2(posX, Shop.ItemsShop.Position.Y);
                            else position = new Vector2(posX, Shop.ItemsShop.Position.Y + 200 * Shop.Scale.Y);
                        }
                        else
                        {
                            if (BoundingBox.Center.Y > shop.Area.Height * 5f / 9f && Changes == Parts.None)
                                position = new Vector2(shop.BoundingBox.Center.X - (infoBoxSprite.GetBoundingBox(infoBoxFrame).Width) / 2 * shop.Scale.X, 120 * shop.Scale.Y);
                            else
                                position = new Vector2(shop.BoundingBox.Center.X - (infoBoxSprite.GetBoundingBox(infoBoxFrame).Width) / 2 * shop.Scale.X, Shop.ItemsShop.Position.Y - 20 * Shop.Scale.Y);
                        }
                        // A tile past the shop's right edge has its box shifted right by one shop
                        // width.
                        if (BoundingBox.Center.X > shop.BoundingBox.Right)
                            position +=new Vector2(shop.BoundingBox.Width, 0);

                    }
                    else if (Shop.Rows == 1 && Shop.Columns == 1)
                    {
                        // In a single one-by-one layout, stat items anchor 80 scaled units in from
                        // the shop's left, and equipment follows the two-row rule.
                        if (Title == "Strength" || Title == "Agility" || Title == "Intelligence") position = new Vector2(shop.BoundingBox.Left + 80 * shop.Scale.X, Shop.Position.Y);
                        else if (Changes != Parts.None)
                        {
                            float posX = Shop.ItemsShop.Position.X + Shop.ItemsShop.Sprite.FrameWidth / 2 * Shop.ItemsShop.Scale.X - infoBoxSprite.GetBoundingBox(infoBoxFrame).Width / 2 * Shop.Scale.X;
                            if (Changes == Parts.Feet) position = new Vector2(posX, Shop.ItemsShop.Position.Y);
                            else position = new Vector2(posX, Shop.ItemsShop.Position.Y + 200 * Shop.Scale.Y);
                        }
                        else
                        {

                            // Other items get the box on the opposite half: a tile right of the
                            // shop's center puts the box at the shop's left, otherwise the box
                            // sits flush with its right edge.
                            if (BoundingBox.Center.X > shop.BoundingBox.Center.X)
                                position = new Vector2(shop.Position.X, Shop.AttributeShop.Position.Y - 25 * Shop.Scale.Y);
                            else
                                position = new Vector2(shop.BoundingBox.Right - (infoBoxSprite.GetBoundingBox(infoBoxFrame).Width) * shop.Scale.X, Shop.AttributeShop.Position.Y - 25 * Shop.Scale.Y);

                        }
                    }
                    // With step 1 the loop runs once: i = 0 gives useAlpha 1 and a zero offset, so
                    // the box is drawn at position with the shop's blending and scale.
                    int step = 1;
                    Vector2 add = (Scene.GetCursor(Owner.Index).Position - position) / step;
                    for (int i = 0; i < step; i++)
                    {
                        Color c = shop.Blending;
                        float useAlpha = 1f - (float)i / step;
                        c.A = (byte)(c.A * useAlpha);
                        // Depths are set relative to the cursor's depth, so the tooltip layers
                        // next to the cursor, not next to this tile.
                        SpriteBatch.Draw(infoBoxSprite.Texture, position + add * i, infoBoxSprite.GetSourceRectangle(infoBoxFrame), c, 0f, infoBoxSprite.GetOrigin(SpriteEffects.None), shop.Scale * useAlpha, SpriteEffects.None, Scene.GetCursor(Owner.Index).Depth - 0.0000001f + 0.0000001f * i);

                    }
                    // The title is centered on the box: half the frame width minus half the text
                    // width, 5 units down, all multiplied by the shop scale.
                    SpriteBatch.DrawString(titleFont, Title, position + new Vector2(infoBoxSprite.FrameWidth / 2 - titleFont.MeasureString(Title).X / 2, 5) * shop.Scale, new Color(0, 0, 0, shop.Alpha), 0f, Vector2.Zero, shop.Scale, SpriteEffects.None, Scene.GetCursor(Owner.Index).Depth - 0.0000002f);
                    // Body text wraps to the box width minus 40 units at the current font scaling.
                    SpriteBatch.DrawString(textFont, HelpFunctions.AddLineBreaks(Text, textFont, (infoBoxSprite.FrameWidth - 40) * shop.Scale.X, shop.Scale.X * fontScaling), position + new Vector2(15, 48) * shop.Scale, new Color(0, 0, 0, shop.Alpha), 0f, Vector2.Zero, shop.Scale * fontScaling, SpriteEffects.None, Scene.GetCursor(Owner.Index).Depth - 0.0000002f);
                    // The effect line is hidden on the Health potion while the owner is invisible;
                    // subtracting its height makes its bottom sit at y 210, or 75 without Text.
                    if (Title != "Health potion" || Owner.Visible)
                        SpriteBatch.DrawString(effectFont, Effect, position + new Vector2(16, (Text != "" ? 210 : 75)) * shop.Scale - new Vector2(0, effectFont.MeasureString(Effect).Y) * shop.Scale * fontScaling, new Color(0, 0.1f, 0.1f, shop.Alpha), 0f, Vector2.One, shop.Scale * fontScaling, SpriteEffects.None, Scene.GetCursor(Owner.Index).Depth - 0.0000002f);

                    // ZAMEK
                    if (GameEngine.GetPlayerInfo(Owner.Index).Achievements < AchievementsNeeded || ((RequiresCastle && !castleExists) || (Title == "Health potion" && (!Owner.Visible || Owner.Life == Owner.LifeMax))) && !IsWhite)
                    {
                        // Shown when medals are short, or when the castle or potion lock applies
                        // on a non-white tile. The castle message wins over the medal count, and
                        // for the Health potion the death or full-health message replaces both.
                        string text = "";
                        if (RequiresCastle && !castleExists)
                        {
                            text = "Requires castle";
                        }
                        else
                        {
                            text = "Need " + AchievementsNeeded + ", got " + GameEngine.GetPlayerInfo(Owner.Index).Achievements + " medals";
                        }
                        if (Title == "Health potion")
                        {
                            if (!Owner.Visible) text = "You are dead";
                            else text = "At full health";
                        }

                        // Right-aligned by subtracting the measured size from a point 22 units in
                        // from the box's right edge.
                        SpriteBatch.DrawString(requirementFont, text, position + new Vector2(infoBoxSprite.FrameWidth - 22, (Text != "" ? 225 : 95)) * shop.Scale - requirementFont.MeasureString(text) * shop.Scale * fontScaling, new Color(120, 0, 0, (int)shop.Blending.A), 0f, Vector2.One, shop.Scale * fontScaling, SpriteEffects.None, Scene.GetCursor(Owner.Index).Depth - 0.0000002f);
                    }
                    else if (Price > 0)
                    {
                        // The cost appears only when no lock message does and the price is
                        // positive.
                        string cost = "$" + Price;
                        Color color;
                        if (Owner.Money >= Price) color = AFFORD_COLOR;
                        else color = NO_MONEY_COLOR;
                        color.A = shop.Blending.A;
                        SpriteBatch.DrawString(effectFont, cost, position + new Vector2(infoBoxSprite.FrameWidth - 25, (Text != "" ? 225 : 95)) * shop.Scale - effectFont.MeasureString(cost) * shop.Scale * fontScaling, color, 0f, Vector2.One, shop.Scale * fontScaling, SpriteEffects.None, Scene.GetCursor(Owner.Index).Depth - 0.0000002f);
                    }

                    // Requirement boxes start below the info box and stack 45 scaled units apart,
                    // one for each unmet stat only, in the fixed order strength, agility,
                    // intelligence.
                    position += new Vector2(-5, 225) * shop.Scale;
                    if (Owner.Strength < StrengthRequirement)
                    {
                        DrawRequirementsBox(position, Owner.Strength, StrengthRequirement, Color.Red, 0);
                        position += new Vector2(0, 45) * shop.Scale;
                    }
                    if (Owner.Agility < AgilityRequirement)
                    {
                        DrawRequirementsBox(position, Owner.Agility, AgilityRequirement, Color.Yellow, 1);
                        position += new Vector2(0, 45) * shop.Scale;
                    }
                    if (Owner.Intelligence < IntelligenceRequirement)
                    {
                        DrawRequirementsBox(position, Owner.Intelligence, IntelligenceRequirement, Color.Teal, 2);
                        position += new Vector2(0, 45) * shop.Scale;
                    }
                }
            }
            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws one stat bar: a black 200-unit background, the required amount in barColor, and
        /// the owner's amount in green, each bar (stat - 10) * 20 wide. Example: required 15, got
        /// 12 gives bars 100 and 40 wide.
        /// </summary>
        private void DrawRequirementsBox(Vector2 position, int statsGot, int statsRequired, Color barColor, int nameIndex)
        {
            float factor = 1;
            Sprite sprite = requirementsSprite;
            // With more than one row the long frame is used, and factor stretches the bars and the
            // name offset by the ratio of the long frame's width to the short one's.
            if (Shop.Rows > 1)
            {
                factor *= (float)requirementsLongSprite.FrameWidth / (float)requirementsSprite.FrameWidth;
                sprite = requirementsLongSprite;
            }

            Color c = Color.Black;
            // The alpha comes from shop.Alpha multiplied by 255.
            c.A = (byte)(shop.Alpha*255f);
            SpriteBatch.DrawRectangleFilled(new Rectangle((int)(position.X + 25 * shop.Scale.X*factor), (int)(position.Y + 17 * shop.Scale.Y), (int)(200 * shop.Scale.X * factor), (int)(25 * shop.Scale.Y)), c, Scene.GetCursor(Owner.Index).Depth - 0.0000003f);
            c = barColor;
            c.A = (byte)(shop.Alpha * 255f);
            SpriteBatch.DrawRectangleFilled(new Rectangle((int)(position.X + 25 * shop.Scale.X*factor), (int)(position.Y + 17 * shop.Scale.Y), (int)((statsRequired - 10) * 20 * shop.Scale.X * factor), (int)(25 * shop.Scale.Y)), c, Scene.GetCursor(Owner.Index).Depth - 0.0000004f);
            SpriteBatch.DrawRectangleFilled(new Rectangle((int)(position.X + 25 * shop.Scale.X*factor), (int)(position.Y + 17 * shop.Scale.Y), (int)((statsGot - 10) * 20 * shop.Scale.X * factor), (int)(25 * shop.Scale.Y)), Color.Green, Scene.GetCursor(Owner.Index).Depth - 0.0000005f);
            
            // Each layer gets a slightly different depth from the cursor's, so the frame, the bars
            // and the stat name keep a fixed stacking order.
            SpriteBatch.Draw(sprite.Texture, position, sprite.GetSourceRectangle(0), shop.Blending, 0f, sprite.GetOrigin(SpriteEffects.None), shop.Scale * 0.5f, SpriteEffects.None, Scene.GetCursor(Owner.Index).Depth - 0.0000006f);
            c = shop.Blending;
            // nameIndex selects the label frame: 0 strength, 1 agility, 2 intelligence, as passed
            // by Draw.
            SpriteBatch.Draw(statsNamesSprite.Texture, position + new Vector2(125 * factor, 30) * shop.Scale, statsNamesSprite.GetSourceRectangle(nameIndex), c, 0f, statsNamesSprite.GetOrigin(SpriteEffects.None), shop.Scale * 0.5f, SpriteEffects.None, Scene.GetCursor(Owner.Index).Depth - 0.0000007f);
        }
    }
}
