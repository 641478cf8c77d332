/*
 * Builds and runs a per-player shop screen in a battle scene, where a player spends money on
 * attributes, equipment, potions, castle buildings and ability quick-button slots, and can browse
 * medals. The constructor creates every panel and button, scales and places them through
 * AddComponent, and files each one into a list per category. Show starts a fade-in and reopens the
 * last category, Hide starts a fade-out, and Update moves Alpha toward the target while it handles
 * input and scrolls medals. Buttons and tabs report clicks to HandleButtons and HandleTabs. The
 * Columns by Rows layout decides which categories share the screen and which tabs exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TheDefender2.Tiles.PlaceableObjects;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles
{
    /// <summary>
    /// Acts as the header tile of the shop. It owns every ShopPart it creates and drives their
    /// visibility, alpha and depth from its own state.
    /// </summary>
    public class Shop : Tile
    {
        #region Constants

        /// <summary>
        /// Height in unscaled pixels over which a medal box fades in or out near the top and bottom
        /// edges of the medal area.
        /// </summary>
        readonly int MEDAL_FADE_DISTANCE = 20;
        /// <summary>
        /// Multiplier on the right thumbstick value when the medal list is scrolled by hand.
        /// </summary>
        readonly float SCROLL_SPEED = 8f;

        #endregion

        #region Properties

        public BattleScene BattleScene { get { return battleScene; } private set { battleScene = value; } }
        BattleScene battleScene;

        public Player Owner { get { return owner; } private set { owner = value; } }
        Player owner;

        public AttributesShop AttributeShop { get { return attributeShop; } private set { attributeShop = value; } }
        AttributesShop attributeShop;

        public float GotoAlpha { get { return gotoAlpha; } private set { gotoAlpha = value; } }
        float gotoAlpha;

        /// <summary>
        /// Only Update toggles this, when the finish or cancel input is pressed while the shop is
        /// open.
        /// </summary>
        public bool FinishedShopping
        {
            get { return finishedShopping; }
            set
            {
                finishedShopping = value;
                // While the player is marked finished, the cursor is hidden and disabled, which
                // also stops category cycling in Update, since that checks the cursor's
                // visibility.
                Scene.GetCursor(Owner.Index).Visible = !FinishedShopping;
                Scene.GetCursor(Owner.Index).Enabled = !FinishedShopping;
                // The ready marker only appears with more than one player.
                if (GameEngine.Players > 1)
                {
                    ready.Visible = FinishedShopping;
                }
            }
        }
        bool finishedShopping;

        /// <summary>
        /// Values serve as indexes into components, which has one list for each of the six values,
        /// and into tabs, which has slots for the first five. Interface has a list but no tab.
        /// </summary>
        public enum Cathegory { Attributes, Items, Abilities, Castle, Achievements, Interface };

        /// <summary>
        /// Flat list of every part, including the ready marker, used when fading or hiding
        /// everything at once.
        /// </summary>
        List<ShopPart> allComponents = new List<ShopPart>();
        /// <summary>
        /// One list per Cathegory, indexed by its int value, so a whole category can be shown or
        /// hidden together.
        /// </summary>
        List<ShopPart>[] components = new List<ShopPart>[6];
        /// <summary>
        /// Grows by 10 with each AddComponent call, so each new part gets a distinct, lower
        /// DepthValue than the one before.
        /// </summary>
        int depthValueDifference = 1;
        /// <summary>
        /// Screen-fit factor worked out in the constructor. It must be set before the first
        /// AddComponent call, which reads it.
        /// </summary>
        float scaling = 1f;
        /// <summary>
        /// Marker shown when the player has finished shopping. It is added to allComponents
        /// directly, so it is never scaled, offset or shown by category.
        /// </summary>
        ShopPart ready;

        /// <summary>
        /// Starts as Attributes, the enum's zero value. Show() reopens this category each time the
        /// shop is opened.
        /// </summary>
        Cathegory lastCathegory;

        /// <summary>
        /// Only some slots are filled, depending on the layout: 0 and 4 for 2x2, 0, 2 and 4 for
        /// 1x2, and all five otherwise. Show(Cathegory) indexes this array directly.
        /// </summary>
        Tab[] tabs = new Tab[5];
        BuyArea strengthButton, agilityButton, intelligenceButton,
                weaponButton, headButton, armsButton, bodyButton, feetButton, healthPotionButton,
                castleButton, stairButton, watchfulEyeButton, archerButton, cannonButton, lightingWizardButton;
        BuyArea[] abilityButtons = new BuyArea[12];
        /// <summary>
        /// Twelve medal boxes, indexed 0 to 11. The index also selects the frame of the medal title
        /// sprite.
        /// </summary>
        MedalBox[] medalBoxes = new MedalBox[12];

        ShopPart tabPointer;
        /// <summary>
        /// Counts down once per update after any right-stick input. While it is above zero the
        /// medal list follows the stick instead of scrolling on its own.
        /// </summary>
        int medalMovementCooldown;
        /// <summary>
        /// Direction of medal movement on Y: 1 moves the boxes down, -1 moves them up.
        /// </summary>
        int medalScrollDirection = -1;
        float medalSpeed;

        SpriteFont nameFont, titleFont, moneyFont;

        /// <summary>
        /// Turns an unscaled part into a shop component. It stretches the part's offset from the
        /// shop by scaling, adds a layout offset so categories sharing a screen do not overlap,
        /// scales the part, gives it a depth below the header, and records it in both lists.
        /// </summary>
        void AddComponent(ShopPart co, Cathegory cathegory)
        {
            float offsetX = 0, offsetY = 0;
            // In two-row layouts, Items and Castle sit 300 scaled pixels below Attributes and
            // Abilities.
            if (Rows == 2)
            {
                if (cathegory == Cathegory.Items || cathegory == Cathegory.Castle)
                    offsetY += 300 * scaling;
            }
            // In the 2x2 layout, Abilities and Castle move 450 scaled pixels to the right, so all
            // four panels fit on one screen.
            if (Columns == 2 && Rows == 2)
            {
                if (cathegory == Cathegory.Abilities || cathegory == Cathegory.Castle)
                    offsetX += 450 * scaling;
            }
            // This gives new position = Position + (old offset) * scaling. For example, a part 100
            // px right of the shop with scaling 1.2 ends up 120 px right of it, plus any layout
            // offset.
            co.Position += (co.Position - Position) * (scaling - 1) +
                new Vector2(offsetX, offsetY);
            co.Scale *= new Vector2(scaling);
            // The shop's DepthValue is -100, so the first part gets -101, the second -111, the
            // third -121, and so on.
            co.DepthValue = DepthValue - depthValueDifference;
            depthValueDifference += 10;
            components[(int)cathegory].Add(co);
            allComponents.Add(co);
        }

        public Rectangle Area { get { return area; } private set { area = value; } }
        Rectangle area;

        public ItemsShop ItemsShop { get { return itemsShop; } private set { itemsShop = value; } }
        ItemsShop itemsShop;

        public int Columns { get { return columns; } private set { columns = value; } }
        int columns;

        public int Rows { get { return rows; } private set { rows = value; } }
        int rows;
        #endregion

        #region Constructors

        /// <summary>
        /// Area is the screen region that Draw fills with black. Columns and Rows choose one of
        /// three layouts: 2x2, 1x2, or any other pair, which is treated as a single panel with five
        /// tabs.
        /// </summary>
        public Shop(BattleScene scene, Vector2 position, Player owner, Rectangle area, int columns, int rows) : base(scene, position)
        {
            Area = area;
            Columns = columns;
            Rows = rows;

            InterfaceItem = true;
            DepthValue = -100;
            // The wider 2x2 layout uses the long header sprite.
            if (Columns == 2 && Rows == 2)
                Sprite = SpriteLibrary.Get("Shop/HeaderLong");
            else
                Sprite = SpriteLibrary.Get("Shop/Header");

            // Fonts for the player's name, their derived title and their money, drawn by Draw
            // through DrawText.
            nameFont = GameEngine.Content.Load<SpriteFont>("Fonts/HeaderName");
            titleFont = GameEngine.Content.Load<SpriteFont>("Fonts/HeaderTitle");
            moneyFont = GameEngine.Content.Load<SpriteFont>("Fonts/HeaderMoney");

            // Height / 2 is integer division before dividing by 400f. A 720 px safe area gives 360
            // / 400 = 0.9.
            scaling = Scene.View.SafeArea.Height / 2 / 400f;
            // Two-row layouts are enlarged by 100 / 87.5, about 1.143, so 0.9 becomes about 1.029.
            if (Rows == 2)
                scaling *= 100f / 87.5f;
            Scale = new Vector2(scaling);

            BattleScene = scene;
            Owner = owner;

            // The category lists must exist before any AddComponent call below adds to them.
            for (int i = 0; i < components.Length; i++)
            {
                components[i] = new List<ShopPart>();
            }

            // The 2x2 layout shows all four shop panels at once, so it only needs a shop tab and a
            // medals tab.
            if (columns == 2 && rows == 2)
            {
                tabs[0] = new Tab(
                    Scene, Position + new Vector2(84, 72), Owner, "Shop", Cathegory.Attributes);
                tabs[0].Sprite = SpriteLibrary.Get("Shop/TabShop");
                tabs[0].Clicked += HandleTabs;
                AddComponent(tabs[0], Cathegory.Interface);

                tabs[4] = new Tab(
                    Scene, Position + new Vector2(154, 72), Owner, "Medals", Cathegory.Achievements);
                tabs[4].Sprite = SpriteLibrary.Get("Shop/TabMedalsLarge");
                tabs[4].Clicked += HandleTabs;
                AddComponent(tabs[4], Cathegory.Interface);
            }
            else if (columns == 1 && rows == 2)
            {
                // In the 1x2 layout each tab stands for a pair of panels: Attributes with Items,
                // and Abilities with Castle.
                tabs[0] = new Tab(
                    Scene, Position + new Vector2(84, 72), Owner, "Stats & items", Cathegory.Attributes);
                tabs[0].Sprite = SpriteLibrary.Get("Shop/TabAttributesItems");
                tabs[0].Clicked += HandleTabs;
                AddComponent(tabs[0], Cathegory.Interface);
                
                tabs[2] = new Tab(
                    Scene, Position + new Vector2(130, 72), Owner, "Skills & castle", Cathegory.Abilities);
                tabs[2].Sprite = SpriteLibrary.Get("Shop/TabAbilitiesCastle");
                tabs[2].Clicked += HandleTabs;
                AddComponent(tabs[2], Cathegory.Interface);
                
                tabs[4] = new Tab(
                    Scene, Position + new Vector2(176, 72), Owner, "Medals", Cathegory.Achievements);
                tabs[4].Sprite = SpriteLibrary.Get("Shop/TabMedalsMedium");
                tabs[4].Clicked += HandleTabs;
                AddComponent(tabs[4], Cathegory.Interface);
            }
            else
            {
                // Tabs in the single-panel layout are spaced 28 unscaled pixels apart.
                tabs[0] = new Tab(
                    Scene, Position + new Vector2(84, 72), Owner, "Stats", Cathegory.Attributes);
                tabs[0].Sprite = SpriteLibrary.Get("Shop/TabAttributes");
                tabs[0].Clicked += HandleTabs;
                AddComponent(tabs[0], Cathegory.Interface);

                tabs[1] = new Tab(
                    Scene, Position + new Vector2(112, 72), Owner, "Items", Cathegory.Items);
                tabs[1].Sprite = SpriteLibrary.Get("Shop/TabItems");
                tabs[1].Clicked += HandleTabs;
                AddComponent(tabs[1], Cathegory.Interface);

                tabs[2] = new Tab(
                    Scene, Position + new Vector2(140, 72), Owner, "Skills", Cathegory.Abilities);
                tabs[2].Sprite = SpriteLibrary.Get("Shop/TabAbilities");
                tabs[2].Clicked += HandleTabs;
                AddComponent(tabs[2], Cathegory.Interface);

                tabs[3] = new Tab(
                    Scene, Position + new Vector2(168, 72), Owner, "Castle", Cathegory.Castle);
                tabs[3].Sprite = SpriteLibrary.Get("Shop/TabCastle");
                tabs[3].Clicked += HandleTabs;
                AddComponent(tabs[3], Cathegory.Interface);

                tabs[4] = new Tab(
                    Scene, Position + new Vector2(196, 72), Owner, "Medals", Cathegory.Achievements);
                tabs[4].Sprite = SpriteLibrary.Get("Shop/TabMedals");
                tabs[4].Clicked += HandleTabs;
                AddComponent(tabs[4], Cathegory.Interface);
            }
            

            // Pointers
            tabPointer = new ShopPart(Scene, Position, Owner);
            // The pointer is moved to the selected tab by Show(Cathegory).
            tabPointer.Sprite = SpriteLibrary.Get("Shop/TabPointer");
            // Scale is reset to 1 here because AddComponent multiplies the current scale by
            // scaling.
            tabPointer.Scale = new Vector2(1f);
            AddComponent(tabPointer, Cathegory.Interface);

            // Attributes cathegory wrapper thing
            AttributeShop = new AttributesShop(Scene, Position + new Vector2(0, 100), Owner);
            AddComponent(AttributeShop, Cathegory.Attributes);

            // Attributes Shop buttons
            strengthButton = new BuyArea(
                Scene, new Rectangle((int)Position.X + 79, (int)Position.Y + 143, 63, 31),
                new Rectangle(-79, -43, 150, 300), Owner, this);
            strengthButton.Title = "Strength";
            // The one-row layout leaves the attribute descriptions empty.
            strengthButton.Text = (Rows == 1 ? "" :  "Strength will improve your melee skills and let you wear heavy equipment with ease.");
            strengthButton.Effect = "+1 strength";
            // Starting price. HandleButtons raises it after each purchase.
            strengthButton.Price = 350;
            strengthButton.Clicked += HandleButtons;
            AddComponent(strengthButton, Cathegory.Attributes);

            agilityButton = new BuyArea(
                Scene, new Rectangle((int)Position.X + 229, (int)Position.Y + 143, 63, 31),
                new Rectangle(-79, -43, 150, 300), Owner, this);
            agilityButton.Title = "Agility";
            agilityButton.Text = (Rows == 1 ? "" :  "Agility improves the speed of all your actions and makes you take less damage.");
            agilityButton.Effect = "+1 agility";
            agilityButton.Price = 300;
            agilityButton.Clicked += HandleButtons;
            AddComponent(agilityButton, Cathegory.Attributes);

            intelligenceButton = new BuyArea(
                Scene, new Rectangle((int)Position.X + 379, (int)Position.Y + 143, 63, 31),
                new Rectangle(-79, -43, 150, 300), Owner, this);
            intelligenceButton.Title = "Intelligence";
            intelligenceButton.Text = (Rows == 1 ? "" : 
                "Intelligence increases your skills as a wizard and lets you see through illusions and deceptions easier.");
            intelligenceButton.Effect = "+1 intelligence";
            intelligenceButton.Price = 500;
            intelligenceButton.Clicked += HandleButtons;
            AddComponent(intelligenceButton, Cathegory.Attributes);

            // Abilities Shop buttons
            ShopPart abilitiesWrapper = new ShopPart(Scene, Position + new Vector2(0, 100), Owner);
            abilitiesWrapper.Sprite = SpriteLibrary.Get("Shop/AbilitiesBackground");
            abilitiesWrapper.Scale = new Vector2(0.5f);
            AddComponent(abilitiesWrapper, Cathegory.Abilities);

            // Lays out the twelve ability buttons in a grid of four columns and three rows. For
            // example, i = 5 sits in column 1 (x + 112.5) and row 1 (y + 200).
            for (int i = 0; i < 12; i++)
            {
                abilityButtons[i] = new BuyArea(Scene,
                    new Rectangle((int)(Position.X + 112.5f * (i % 4)), (int)(Position.Y + 100 * (1 + i / 4)), 112, 100),
                    Owner, this);

                // Button i shows ability i + 1, so the buttons hold ability values 1 to 12.
                // HandleButtons treats a nonzero Ability as the mark of an ability button.
                AbilityData ability = GameEngine.GetAbility((Abilities) (i + 1));
                abilityButtons[i].Title = ability.Name;
                abilityButtons[i].Text = ability.Text;
                abilityButtons[i].Effect = "Mana used: " + ability.ManaCost;
                abilityButtons[i].StrengthRequirement = ability.StrengthRequirement;
                abilityButtons[i].AgilityRequirement = ability.AgilityRequirement;
                abilityButtons[i].IntelligenceRequirement = ability.IntelligenceRequirement;
                abilityButtons[i].Ability = (Abilities)(i + 1);

                abilityButtons[i].Clicked += HandleButtons;
                AddComponent(abilityButtons[i], Cathegory.Abilities);
            }

            // Item Shop wrapper thing
            itemsShop = new ItemsShop(Scene, Position + new Vector2(0, 100), Owner);
            AddComponent(itemsShop, Cathegory.Items);

            // Items Shop buttons
            weaponButton = new BuyArea(
                Scene, new Rectangle((int)Position.X + 16, (int)Position.Y + 137, 110, 31),
                new Rectangle(-7, -28, 120, 60), Owner, this);
            weaponButton.Clicked += HandleButtons;
            weaponButton.Changes = BuyArea.Parts.Weapon;
            AddComponent(weaponButton, Cathegory.Items);

            headButton = new BuyArea(
                Scene, new Rectangle((int)Position.X + 326, (int)Position.Y + 137, 110, 31),
                new Rectangle(-7, -28, 120, 60), Owner, this);
            headButton.Clicked += HandleButtons;
            headButton.Changes = BuyArea.Parts.Head;
            AddComponent(headButton, Cathegory.Items);

            armsButton = new BuyArea(
                Scene, new Rectangle((int)Position.X + 16, (int)Position.Y + 250, 110, 31),
                new Rectangle(-7, -28, 120, 60), Owner, this);
            armsButton.Clicked += HandleButtons;
            armsButton.Changes = BuyArea.Parts.Arms;
            AddComponent(armsButton, Cathegory.Items);

            bodyButton = new BuyArea(
                Scene, new Rectangle((int)Position.X + 326, (int)Position.Y + 250, 110, 31),
                new Rectangle(-7, -28, 120, 60), Owner, this);
            bodyButton.Clicked += HandleButtons;
            bodyButton.Changes = BuyArea.Parts.Body;
            AddComponent(bodyButton, Cathegory.Items);

            feetButton = new BuyArea(
                Scene, new Rectangle((int)Position.X + 176, (int)Position.Y + 361, 110, 31),
                new Rectangle(-7, -28, 120, 60), Owner, this);
            feetButton.Clicked += HandleButtons;
            feetButton.Changes = BuyArea.Parts.Feet;
            AddComponent(feetButton, Cathegory.Items);

            healthPotionButton = new BuyArea(
                Scene, new Rectangle((int)Position.X + 328, (int)Position.Y + 366, 73, 27),
                new Rectangle(-15, -60, 120, 85), Owner, this);
            healthPotionButton.Title = "Health potion";
            healthPotionButton.Text = "Made from the blood of vanquished ghosts, it does not taste very good.";
            healthPotionButton.Clicked += HandleButtons;
            AddComponent(healthPotionButton, Cathegory.Items);
            // Fills the equipment buttons from the owner's current item levels. This must come
            // after all five item buttons exist.
            UpdateItemButtons();


            // Castle cathegory wrapper thing
            ShopPart castleWrapper = new ShopPart(Scene, Position + new Vector2(0, 100), Owner);
            castleWrapper.Sprite = SpriteLibrary.Get("Shop/CastleBackground");
            castleWrapper.Scale = new Vector2(0.5f);
            AddComponent(castleWrapper, Cathegory.Castle);

            castleButton = new BuyArea(
                    Scene, new Rectangle((int)Position.X + 10, (int)Position.Y + 215, 131, 28),
                    new Rectangle(-10, -115, 150, 150), Owner, this);
            castleButton.Title = "Castle";
            castleButton.Text = "A castle is essential if you wish to hire defending units, as hired units cannot fight from the ground. The castle will protect your mercenaries, ensuring their survival.";
            // Castle prices are passed on to BattleScene.EnterBuildingMode when bought.
            castleButton.Price = 500;
            castleButton.Clicked += HandleButtons;
            AddComponent(castleButton, Cathegory.Castle);

            stairButton = new BuyArea(
                    Scene, new Rectangle((int)Position.X + 160, (int)Position.Y + 215, 131, 28),
                    new Rectangle(-10, -115, 150, 150), Owner, this);
            stairButton.Title = "Stair";
            stairButton.Text = "To be able to walk through your castle, avoiding enemies and achieving higher ground, you will need stairways.";
            stairButton.Price = 100;
            // Only some buildings set RequiresCastle. The stair, archer, cannon and wizard do, the
            // castle and watchful eye do not.
            stairButton.RequiresCastle = true;
            stairButton.Clicked += HandleButtons;
            AddComponent(stairButton, Cathegory.Castle);

            watchfulEyeButton = new BuyArea(
                    Scene, new Rectangle((int)Position.X + 310, (int)Position.Y + 215, 131, 28),
                    new Rectangle(-10, -115, 150, 150), Owner, this);
            watchfulEyeButton.Title = "Watchful eye";
            watchfulEyeButton.Text = "The perceptive sentry eye will help you see through illusions and smoke.";
            watchfulEyeButton.Price = 300;
            watchfulEyeButton.Clicked += HandleButtons;
            AddComponent(watchfulEyeButton, Cathegory.Castle);

            archerButton = new BuyArea(
                    Scene, new Rectangle((int)Position.X + 10, (int)Position.Y + 365, 131, 28),
                    new Rectangle(-10, -115, 150, 150), Owner, this);
            archerButton.Title = "Archer";
            archerButton.Text = "This trained mercenary will accurately target your enemies, assissting you from the top of your castle.";
            archerButton.Price = 400;
            archerButton.RequiresCastle = true;
            archerButton.Clicked += HandleButtons;
            AddComponent(archerButton, Cathegory.Castle);

            cannonButton = new BuyArea(
                    Scene, new Rectangle((int)Position.X + 160, (int)Position.Y + 365, 131, 28),
                    new Rectangle(-10, -115, 150, 150), Owner, this);
            cannonButton.Title = "Cannon";
            cannonButton.Text = "Fires huge wooden arrows that will pierce through your enemies, able to destroy hordes of enemies with a single shot.";
            cannonButton.Price = 800;
            cannonButton.RequiresCastle = true;
            cannonButton.Clicked += HandleButtons;
            AddComponent(cannonButton, Cathegory.Castle);

            lightingWizardButton = new BuyArea(
                    Scene, new Rectangle((int)Position.X + 310, (int)Position.Y + 365, 131, 28),
                    new Rectangle(-10, -115, 150, 150), Owner, this);
            lightingWizardButton.Title = "Lighting wizard";
            lightingWizardButton.Text = "Using the lighting forces of nature the wizard will throw chain lightings; dealing heavy damage while arcing between multiple enemies.";
            lightingWizardButton.Price = 1600;
            lightingWizardButton.RequiresCastle = true;
            lightingWizardButton.Clicked += HandleButtons;
            AddComponent(lightingWizardButton, Cathegory.Castle);


            // Medal cathegory
            if (GameEngine.Players > 1)
            {
                // In multiplayer a control hint panel is added to the medal category.
                ShopPart medalWrapper = new ShopPart(Scene, Position + new Vector2(450, 100), Owner);
                medalWrapper.Scale = new Vector2(0.5f);
                medalWrapper.Sprite = SpriteLibrary.Get("Shop/MedalControls");
                AddComponent(medalWrapper, Cathegory.Achievements);
                // The shift left is applied after AddComponent, so it uses the already scaled
                // Scale.X and frame width.
                medalWrapper.Position -= new Vector2(medalWrapper.Sprite.FrameWidth * medalWrapper.Scale.X * 1.3f, 0);
            }
            // Builds twelve medal boxes, with index = i * 2 + j.
            for (int i = 0; i < 6; i ++)
            {
                for (int j = 0; j < 2; j++)
                {
                    Vector2 positionOffset;
                    Vector2 sizeRelation = Vector2.One;
                    int index = i * 2 + j;
                    // With one player, medals fill two columns at x 0 and 450, 100 px apart
                    // vertically.
                    if (GameEngine.Players == 1)
                        positionOffset = new Vector2(j * 450, 100 + 100 * i);
                    else
                    {
                        // With more players, boxes are shrunk to 0.9 and stacked in one column 90
                        // px apart. For example, index 11 starts at y 100 + 990 = 1090 before
                        // scaling, well past the visible area, which is why Update scrolls them.
                        sizeRelation *= 0.9f;
                        positionOffset = new Vector2(0, 100 + index * 100 * sizeRelation.Y);
                    }
                    medalBoxes[index] = new MedalBox(Scene, Position + positionOffset, Owner, i * 2 + j);
                    medalBoxes[index].Sprite = SpriteLibrary.Get("Shop/MedalTitles");
                    medalBoxes[index].FrameIndex = i * 2 + j;
                    medalBoxes[index].Scale = sizeRelation;
                    AddComponent(medalBoxes[index], Cathegory.Achievements);
                }
            }     

            // Finished buying thing
            ready = new ShopPart(Scene, new Vector2(BoundingBox.Center.X, 
                AttributeShop.Position.Y + AttributeShop.Sprite.FrameHeight * AttributeShop.Scale.Y / 2 * Rows), Owner);
            // Its Y is half the attribute panel's scaled height below that panel's position when
            // Rows is 1, and its full height when Rows is 2.
            ready.Sprite = SpriteLibrary.Get("Shop/Ready");
            ready.Blending = GameEngine.GetColor(Owner.Index);
            ready.DepthValue = -750;
            // Added only to allComponents, so it follows the shop's alpha but stays out of
            // ShowComponents. The FinishedShopping setter controls its visibility.
            allComponents.Add(ready);

            // The shop starts with target and current alpha both at 0, so nothing fades in until
            // Show is called.
            Hide();
            Alpha = 0;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Runs every frame. It scrolls and fades the medal boxes in multiplayer, refreshes the
        /// potion text, handles finish and category input once the shop is mostly visible, steps
        /// the fade and hides the battle view at the ends of the fade, then copies the fade into
        /// every part.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (GameEngine.Players > 1)
            {
                // Right stick Y for this player. Any nonzero value takes over the scrolling for
                // the next 90 updates.
                float medalMovement = GamePad.GetState(Owner.Index).ThumbSticks.Right.Y;
                // Top and bottom limits for the medal list, based on the attribute panel's top and
                // the items panel's center.
                float top = AttributeShop.BoundingBox.Top + MEDAL_FADE_DISTANCE * Scale.Y;
                float bottom = ItemsShop.BoundingBox.Center.Y;
                if (Math.Abs(medalMovement) > 0)
                    medalMovementCooldown = 90;
                if (medalMovementCooldown > 0)
                {
                    medalMovementCooldown--;
                    // During manual scrolling the direction stays 1, so the list moves with the
                    // sign of the stick value.
                    medalScrollDirection = 1;
                    medalSpeed = medalMovement * SCROLL_SPEED * Scale.Y;
                }
                else
                {
                    // Automatic scroll at 0.5 scaled pixels per update. It reverses to upward once
                    // the first box reaches the top, and to downward once the last box reaches the
                    // bottom.
                    medalSpeed = 0.5f * Scale.Y;
                    if (medalBoxes[0].Position.Y >= top)
                        medalScrollDirection = -1;
                    else if (medalBoxes[medalBoxes.Length - 1].Position.Y <= bottom)
                        medalScrollDirection = 1;
                }


                for (int i = 0; i < medalBoxes.Length; i++)
                {
                    // Each box i is clamped between bottom - 100·s·(11 - i) and top + 100·s·i, so
                    // the list can never scroll past either end. At the limits the boxes end up
                    // spaced 100 scaled pixels apart.
                    medalBoxes[i].Position = new Vector2(medalBoxes[i].Position.X,
                                                                Math.Min(top + 100 * Scale.Y * i,
                                                                         Math.Max(bottom - 100 * Scale.Y * (medalBoxes.Length - 1 - i),
                                                                             medalBoxes[i].Position.Y + medalSpeed * medalScrollDirection)));
                    // The alpha ramps over MEDAL_FADE_DISTANCE near the top edge and near the
                    // items panel's bottom, and is capped at 1. With Scale.Y 1, a box 10 px below
                    // the attribute panel's top gets 10 / 20 = 0.5. Past an edge the value drops
                    // below 0.
                    medalBoxes[i].UseAlpha = Math.Min((ItemsShop.BoundingBox.Bottom - medalBoxes[i].Position.Y - 100 * Scale.Y) / (MEDAL_FADE_DISTANCE * Scale.Y),
                        Math.Min((medalBoxes[i].Position.Y - AttributeShop.BoundingBox.Top) / (MEDAL_FADE_DISTANCE * Scale.Y), 1));
                }

            }
            // Rebuilt every update. The current and maximum health are added only when the owner
            // is hurt.
            healthPotionButton.Effect = "Instantly heals 50 health\n";
            if (Owner.Life < Owner.LifeMax)
                healthPotionButton.Effect += "(" + (int)Owner.Life + "/" + (int)Owner.LifeMax + " health)";
            // Input is ignored until the shop is more than a quarter faded in.
            if (Alpha > 0.25f)
            {
                bool cancelled = false;
                // QuickButtonB only counts as finishing when no ability button is at least half
                // visible, because on the ability panel B assigns a quick button in HandleButtons.
                if (GameEngine.Input.Get(Input.QuickButtonB, InputState.Pressed, Owner.Index) &&
                    !abilityButtons.Any(x => x.UseAlpha >= 0.5f))
                    cancelled = true;
                else if (GameEngine.Input.Get(Input.FinishShopping, InputState.Pressed, Owner.Index))
                    cancelled = true;
                // GotoAlpha != 0 means the shop is open or opening, so the toggle is ignored while
                // it fades out.
                if (GotoAlpha != 0 && cancelled)
                {
                    FinishedShopping = !FinishedShopping;
                    AudioPlayer.PlaySound("SetControl");
                    GameEngine.Input.Consume(Input.Pause);
                }

                // The cursor is only visible while the player is not marked finished, so a
                // finished player cannot switch categories.
                if (Scene.GetCursor(Owner.Index).Visible)
                {
                    if (GameEngine.Input.Get(Input.Next, InputState.Pressed, Owner.Index) ||
                        GameEngine.Input.Get(Input.Attack, InputState.Pressed, Owner.Index))
                    {
                        ShowNextCathegory();
                        AudioPlayer.PlaySound("ButtonAction");
                    }
                    if (GameEngine.Input.Get(Input.Previous, InputState.Pressed, Owner.Index) ||
                        GameEngine.Input.Get(Input.CastSpell, InputState.Pressed, Owner.Index))
                    {
                        ShowPreviousCathegory();
                        AudioPlayer.PlaySound("ButtonAction");
                    }
                }
            }
            if (Alpha != gotoAlpha)
            {
                // Moves 0.05 per update toward the target, so a full fade takes 20 updates. The
                // battle overlay fades with the shop.
                Alpha = HelpFunctions.PointVariableTowardsVariable(Alpha, gotoAlpha, 0.05f);
                BattleScene.Overlay.Alpha = Alpha;
                // Once fully faded out, the shop, the cursor and every part, including the ready
                // marker, are hidden and disabled.
                if (Alpha == 0)
                {
                    Visible = false;
                    Enabled = false;
                    Scene.GetCursor(Owner.Index).Visible = false;
                    foreach (DrawableGameComponent d in allComponents)
                    {
                        d.Visible = false;
                        d.Enabled = false;
                    }
                }
                // Once fully opaque, the shop covers the battle, so the battle view, overlay,
                // building view and all player GUIs are hidden.
                if (Alpha == 1)
                {
                    BattleScene.View.Visible = false;
                    BattleScene.Overlay.Visible = false;
                    BattleScene.HideBuildingView(Owner);
                    foreach (PlayerGUI pg in Scene.GetEntities<PlayerGUI>())
                        pg.Visible = false;
                }
            }

            foreach (ShopPart part in allComponents)
            {
                // Each part's own UseAlpha, such as a medal box's edge fade, is multiplied by the
                // shop's fade.
                part.Alpha = part.UseAlpha * Alpha;
                Scene.GetCursor(Owner.Index).Alpha = Alpha;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Opens the shop. It resets the ready marker, prices the potion for the current wave,
        /// reopens the last category, starts the fade-in, and refreshes achievements and the
        /// attribute shop's stats.
        /// </summary>
        public void Show()
        {
            Visible = true;
            Enabled = true;
            ready.Enabled = true;
            ready.Visible = false;
            Scene.GetCursor(Owner.Index).Visible = true;
            // The potion costs 50 plus 10 per wave, so on wave 3 it costs 80.
            healthPotionButton.Price = 50 + BattleScene.Wave * 10;
            Show(lastCathegory);
            gotoAlpha = 1;
            GameEngine.GetPlayerInfo(Owner.Index).UpdateAchievements();
            AttributeShop.ResetStats();
        }

        /// <summary>
        /// Steps by the tab spacing of the layout and wraps past 4 back to 0. In 2x2 it goes 0, 4,
        /// 0. In 1x2 it goes 0, 2, 4, 0. Otherwise it goes 0 to 4. This way it only lands on
        /// indexes that have a tab.
        /// </summary>
        void ShowNextCathegory()
        {
            int next = (int)lastCathegory;
            if (Columns == 2 && Rows == 2)
                next += 4;
            else if (Columns == 1 && Rows == 2)
                next += 2;
            else
                next++;
            if (next >= 5)
                next = 0;
            Show((Cathegory)next);
        }

        /// <summary>
        /// Mirror of ShowNextCathegory. Going below 0 wraps to 4, so 1x2 goes 0, 4, 2, 0.
        /// </summary>
        void ShowPreviousCathegory()
        {
            int prev = (int)lastCathegory;
            if (Columns == 2 && Rows == 2)
                prev -= 4;
            else if (Columns == 1 && Rows == 2)
                prev -= 2;
            else
                prev--;
            if (prev < 0)
                prev = 4;
            Show((Cathegory)prev);
        }

        /// <summary>
        /// Switches the visible category. It moves the pointer onto the tab, highlights that tab
        /// yellow and greys the others, hides the old category and its partners, then shows the new
        /// one with the interface parts. The hide must come before the show and before
        /// lastCathegory changes, so parts shared by both are left visible. The tab at the chosen
        /// index must exist.
        /// </summary>
        void Show(Cathegory cathegory)
        {
            tabPointer.Position = new Vector2(tabs[(int)cathegory].BoundingBox.Center.X, tabs[(int)cathegory].BoundingBox.Top + 5 * tabPointer.Scale.Y);
            foreach (Tab t in tabs.Where(x => x != null))
                t.StartBlending = Color.LightGray;
            tabs[(int)cathegory].StartBlending = Color.Yellow;
            Hide(lastCathegory);
            lastCathegory = cathegory;
            ShowComponents(cathegory);
            ShowComponents(Cathegory.Interface);
            // In 2x2 all four shop panels appear together except on the medals tab, which hides
            // them all.
            if (Columns == 2 && Rows == 2)
            {
                if (cathegory != Cathegory.Achievements)
                {
                    ShowComponents(Cathegory.Abilities);
                    ShowComponents(Cathegory.Castle);
                    ShowComponents(Cathegory.Attributes);
                    ShowComponents(Cathegory.Items);
                }
                else
                {
                    HideComponents(Cathegory.Abilities);
                    HideComponents(Cathegory.Castle);
                    HideComponents(Cathegory.Attributes);
                    HideComponents(Cathegory.Items);
                }
            }
            else if (Columns == 1 && Rows == 2)
            {
                // In 1x2 the selected category is shown together with its partner panel.
                switch (cathegory)
                {
                    case Cathegory.Attributes:
                        ShowComponents(Cathegory.Items);
                        break;
                    case Cathegory.Items:
                        ShowComponents(Cathegory.Attributes);
                        break;
                    case Cathegory.Abilities:
                        ShowComponents(Cathegory.Castle);
                        break;
                    case Cathegory.Castle:
                        ShowComponents(Cathegory.Attributes);
                        break;
                    default: break;
                }
            }
        }

        /// <summary>
        /// Makes every part of a category visible and enabled. Every part except the tabs first has
        /// UpdateBegin(null) called on it.
        /// </summary>
        void ShowComponents(Cathegory cathegory)
        {
            foreach (Tile co in components[(int)cathegory])
            {
                if (!tabs.Contains(co))
                    co.UpdateBegin(null);
                co.Visible = true;
                co.Enabled = true;
            }
        }

        /// <summary>
        /// Only sets the target. Update does the fade and hides the parts once Alpha reaches 0.
        /// </summary>
        public void Hide()
        {
            gotoAlpha = 0;
        }

        /// <summary>
        /// Hides a category. In the 1x2 layout it also hides that category's partner panel.
        /// </summary>
        void Hide(Cathegory cathegory)
        {
            HideComponents(cathegory);
            if (Columns == 1 && Rows == 2)
            {
                switch (cathegory)
                {
                    case Cathegory.Attributes:
                        HideComponents(Cathegory.Items);
                        break;
                    case Cathegory.Items:
                        HideComponents(Cathegory.Attributes);
                        break;
                    case Cathegory.Abilities:
                        HideComponents(Cathegory.Castle);
                        break;
                    case Cathegory.Castle:
                        HideComponents(Cathegory.Abilities);
                        break;
                    default: break;
                }
            }
        }

        void HideComponents(Cathegory cathegory)
        {
            foreach (DrawableGameComponent d in components[(int)cathegory])
            {
                d.Visible = false;
                d.Enabled = false;
            }
        }

        /// <summary>
        /// Tab clicks jump straight to the tab's category.
        /// </summary>
        void HandleTabs(Tab tab)
        {
            Show(tab.Shows);
            AudioPlayer.PlaySound("ButtonAction");
        }

        /// <summary>
        /// Handles a click on any BuyArea. A purchase goes through only while the shop is not
        /// closing, and when the button is IsWhite, is not Active, or holds an ability. The price
        /// is taken from the owner's money, then the purchase is applied by comparing the button
        /// against each known button. Any other click plays the Fail sound.
        /// </summary>
        void HandleButtons(BuyArea button)
        {
            if (GotoAlpha != 0)
            {
                if (button.IsWhite || !button.Active || (int)button.Ability != 0)
                {
                    Owner.Money -= button.Price;
                    if (button == strengthButton)
                    {
                        Owner.Strength += 1;
                        // Strength and agility get 25 dearer per purchase (350 becomes 375).
                        // Intelligence gets 200 dearer (500 becomes 700).
                        button.Price += 25;
                        AudioPlayer.PlaySound("BuyAttribute");
                    }
                    else if (button == agilityButton)
                    {
                        Owner.Agility += 1;
                        button.Price += 25;
                        AudioPlayer.PlaySound("BuyAttribute");
                    }
                    else if (button == intelligenceButton)
                    {
                        Owner.Intelligence += 1;
                        button.Price += 200;
                        AudioPlayer.PlaySound("BuyAttribute");
                    }
                    else if (button == weaponButton)
                    {
                        // Equipment is stored as an image level. Raising it and then calling
                        // UpdateItemButtons shows the next tier, or MAXED.
                        Owner.WeaponImage += 1;
                        AudioPlayer.PlaySound("BuyItem");
                        UpdateItemButtons();
                    }
                    else if (button == headButton)
                    {
                        Owner.HeadImage += 1;
                        AudioPlayer.PlaySound("BuyItem");
                        UpdateItemButtons();
                    }
                    else if (button == armsButton)
                    {
                        Owner.ArmImage += 1;
                        AudioPlayer.PlaySound("BuyItem");
                        UpdateItemButtons();
                    }
                    else if (button == bodyButton)
                    {
                        Owner.BodyImage += 1;
                        AudioPlayer.PlaySound("BuyItem");
                        UpdateItemButtons();
                    }
                    else if (button == feetButton)
                    {
                        Owner.FeetImage += 1;
                        AudioPlayer.PlaySound("BuyItem");
                        UpdateItemButtons();
                    }
                    else if (button == healthPotionButton)
                    {
                        Owner.Heal(50);
                        AudioPlayer.PlaySound("Potion");
                    }
                    else if (button == castleButton)
                        BattleScene.EnterBuildingMode(Owner, Placeables.Castle, button.Price);
                    else if (button == stairButton)
                        BattleScene.EnterBuildingMode(Owner, Placeables.Stair, button.Price);
                    else if (button == watchfulEyeButton)
                        BattleScene.EnterBuildingMode(Owner, Placeables.WatchfulEye, button.Price);
                    else if (button == archerButton)
                        BattleScene.EnterBuildingMode(Owner, Placeables.Archer, button.Price);
                    else if (button == cannonButton)
                        BattleScene.EnterBuildingMode(Owner, Placeables.Cannon, button.Price);
                    else if (button == lightingWizardButton)
                        BattleScene.EnterBuildingMode(Owner, Placeables.LightingWizard, button.Price);
                    // For an ability button, a quick button pressed this frame assigns the ability
                    // to that slot.
                    for (int i = 0; i < abilityButtons.Length; i++)
                    {
                        if (button == abilityButtons[i] && (int)button.Ability != 0)
                        {
                            QuickButtons newButton = QuickButtons.None;
                            if (GameEngine.Input.Get(Input.QuickButtonA, InputState.Pressed, Owner.Index))
                                newButton = QuickButtons.A;
                            else if (GameEngine.Input.Get(Input.QuickButtonB, InputState.Pressed, Owner.Index))
                                newButton = QuickButtons.B;
                            else if (GameEngine.Input.Get(Input.QuickButtonX, InputState.Pressed, Owner.Index))
                                newButton = QuickButtons.X;
                            else if (GameEngine.Input.Get(Input.QuickButtonY, InputState.Pressed, Owner.Index))
                                newButton = QuickButtons.Y;
                            if (newButton != QuickButtons.None)
                            {
                                // Swaps slots so the ability never sits on two buttons. Any of the
                                // slot values 0 to 3 already holding this ability gets the ability
                                // that was on the new slot. For example, if P is on X and A holds
                                // Q, pressing A puts Q on X and P on A.
                                for (int j = 0; j < 4; j++)
                                {
                                    if (Owner.GetQuickButton((QuickButtons)j) == button.Ability)
                                    { // Quickbutton switching
                                        Owner.SetQuickButton((QuickButtons)j, Owner.GetQuickButton(newButton));
                                    }
                                }
                                Owner.SetQuickButton(newButton, button.Ability);
                                AudioPlayer.PlaySound("ButtonAction");
                            }
                        }

                    }
                }
                else
                    AudioPlayer.PlaySound("Fail");
            }
        }

        /// <summary>
        /// Refreshes each equipment button from the owner's current image level. A level of 5 shows
        /// MAXED with price -1, but only when ItemsShop's matching extra field is 0. Otherwise the
        /// name, effect, price and achievement requirement come from the item data at that level.
        /// </summary>
        void UpdateItemButtons()
        {
            if (Owner.WeaponImage == 5 && ItemsShop.weaponExtra == 0)
            {
                weaponButton.Title = "MAXED";
                weaponButton.Text = "";
                weaponButton.Effect = "You have the best weapon";
                weaponButton.Price = -1;
            }
            else
            {
                ItemData itemData = GameEngine.GetItem(Items.Weapon, Owner.WeaponImage);
                weaponButton.Title = itemData.Name;
                weaponButton.Text = "";
                weaponButton.Effect = itemData.Effect;
                weaponButton.Price = itemData.Price;
                weaponButton.AchievementsNeeded = itemData.AchievementsRequired;
            }
            if (Owner.HeadImage == 5 && ItemsShop.headExtra == 0)
            {
                headButton.Title = "MAXED";
                headButton.Text = "";
                headButton.Effect = "You have the best headgear";
                headButton.Price = -1;
            }
            else
            {
                ItemData itemData = GameEngine.GetItem(Items.Head, Owner.HeadImage);
                headButton.Title = itemData.Name;
                headButton.Text = "";
                headButton.Effect = itemData.Effect;
                headButton.Price = itemData.Price;
                headButton.AchievementsNeeded = itemData.AchievementsRequired;
            }
            if (Owner.ArmImage == 5 && ItemsShop.armExtra == 0)
            {
                armsButton.Title = "MAXED";
                armsButton.Text = "";
                armsButton.Effect = "You have the best armgear";
                armsButton.Price = -1;
            }
            else
            {
                ItemData itemData = GameEngine.GetItem(Items.Arms, Owner.ArmImage);
                armsButton.Title = itemData.Name;
                armsButton.Text = "";
                armsButton.Effect = itemData.Effect;
                armsButton.Price = itemData.Price;
                armsButton.AchievementsNeeded = itemData.AchievementsRequired;
            }
            if (Owner.BodyImage == 5 && ItemsShop.bodyExtra == 0)
            {
                bodyButton.Title = "MAXED";
                bodyButton.Text = "";
                bodyButton.Effect = "You have the best armor";
                bodyButton.Price = -1;
            }
            else
            {
                ItemData itemData = GameEngine.GetItem(Items.Body, Owner.BodyImage);
                bodyButton.Title = itemData.Name;
                bodyButton.Text = "";
                bodyButton.Effect = itemData.Effect;
                bodyButton.Price = itemData.Price;
                bodyButton.AchievementsNeeded = itemData.AchievementsRequired;
            }
            if (Owner.FeetImage == 5 && ItemsShop.feetExtra == 0)
            {
                feetButton.Title = "MAXED";
                feetButton.Text = "";
                feetButton.Effect = "You have the best boots";
                feetButton.Price = -1;
            }
            else
            {
                ItemData itemData = GameEngine.GetItem(Items.Feet, Owner.FeetImage);
                feetButton.Title = itemData.Name;
                feetButton.Text = "";
                feetButton.Effect = itemData.Effect;
                feetButton.Price = itemData.Price;
                feetButton.AchievementsNeeded = itemData.AchievementsRequired;
            }
        }

        /// <summary>
        /// Draws a black backdrop over Area at the shop's alpha, then the player's name, a title
        /// chosen from their stats, items and buildings, and their money, before the base draw.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (Visible)
            {
                SpriteBatch.DrawRectangleFilled(Area, new Color(0f, 0f, 0f, Alpha), Depth + 1e-06f);
                DrawText(nameFont, 150, 35, GameEngine.GetPlayerInfo(Owner.Index).Name);
                string description = "The peasant";
                // Counts placeables owned by this player, then subtracts half the number of stairs
                // in the scene.
                int buildingCount = Scene.GetEntities(typeof(Placeable)).Where((Tile x) => (x as Placeable).Owner == Owner).Count();
                buildingCount -= Scene.GetEntities(typeof(Stair)).Count / 2;
                // Sum of the five equipment image levels.
                int itemLevel = Owner.WeaponImage + Owner.HeadImage + Owner.ArmImage + Owner.BodyImage + Owner.FeetImage;
                // The first matching rule wins, so order matters. For example, strength 19,
                // agility 16, intelligence 10, item level 12 and 3 buildings fail every earlier
                // test and give "The champion". If nothing matches, the title stays "The peasant".
                if (itemLevel > 25 || buildingCount > 100 || Owner.Strength >= 100 || Owner.Agility >= 100 || Owner.Intelligence >= 100)
                    description = "The cheater";
                else if (Owner.Strength >= 25 || Owner.Agility >= 25 || Owner.Intelligence >= 25)
                    description = "The imbalanced";
                else if (itemLevel >= 25)
                    description = "The fulfilled";
                else if (Owner.Strength >= 18 && Owner.Agility >= 18 && Owner.Intelligence >= 18)
                    description = "The equalizer";
                else if (Owner.Strength >= 18 && Owner.Agility >= 15)
                    description = "The champion";
                else if (Owner.Intelligence >= 20)
                    description = "The archmage";
                else if (Owner.Intelligence >= 18)
                    description = "The wizard";
                else if (buildingCount >= 15)
                    description = "The duke";
                else if (buildingCount >= 10)
                    description = "The erector";
                else if (itemLevel >= 15)
                    description = "The hoarder";
                else if (Owner.Strength >= 14 && Owner.Agility >= 14 && Owner.Intelligence >= 14)
                    description = "The overlord";
                else if (Owner.Strength >= 16 && Owner.Intelligence >= 14)
                    description = "The paladin";
                else if (Owner.Strength >= 18)
                    description = "The beefy";
                else if (Owner.Agility >= 18)
                    description = "The flash";
                else if (Owner.Strength >= 15 && Owner.Agility >= 13)
                    description = "The warrior";
                else if (Owner.Strength >= 15)
                    description = "The barbarian";
                else if (Owner.Intelligence >= 15)
                    description = "The mage";
                else if (buildingCount >= 5)
                    description = "The builder";
                else if (itemLevel >= 8)
                    description = "The collector";
                else if (Owner.Strength >= 12 && Owner.Agility >= 12 && Owner.Intelligence >= 12)
                    description = "The battlemage";
                else if (Owner.Strength >= 12 && Owner.Agility >= 11)
                    description = "The fighter";
                else if (Owner.Strength >= 12)
                    description = "The brute";
                else if (Owner.Intelligence >= 12)
                    description = "The apprentice";
                else if (buildingCount >= 2)
                    description = "The handyman";
                else if (itemLevel >= 2)
                    description = "The armed";
                else if (Owner.Strength >= 11)
                    description = "The strong";
                else if (Owner.Agility >= 11)
                    description = "The agile";
                else if (Owner.Intelligence >= 11)
                    description = "The smart";
                DrawText(titleFont, 150, 55, description);
                DrawText(moneyFont, 375, 78, "$" + Owner.Money);
            }
            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws text centered on an offset from the shop's position. Both the offset and the text
        /// size are multiplied by Scale. The color is black at the shop's alpha, and the layer
        /// depth sits just below the shop's own.
        /// </summary>
        void DrawText(SpriteFont font, float x, float y, string text)
        {
            SpriteBatch.DrawString(font, text, Position + new Vector2(x, y) * Scale,
                new Color(0f, 0f, 0f, Alpha), 0, font.MeasureString(text) / 2, Scale, SpriteEffects.None, Depth - 1e-05f);
        }
        #endregion
    }
}
