/*
 * Acts as the game's central object. It sets a fixed 30-updates-per-second loop, builds reflection
 * tables of entity types and of the argument types each tile's Collide methods accept, and
 * registers shared services. It also fills static tables of items, enemies, waves and abilities
 * that scenes read through the Get methods. Scenes change only through the private CurrentScene
 * setter, which hides the old scene before showing the new one. Through an EasyStorage
 * SharedSaveDevice, LoadData reads players and settings once after a device is chosen, and
 * SaveData writes them back on pause changes, new games and menu visits. Update drives input,
 * audio, the paused hold-Back countdown and the registered timers.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using EasyStorage;
using System.Reflection;
using TheDefender2.Tiles.EnemyObjects;
using TheDefender2.Scenes;
using System.Xml.Serialization;
using TheDefender2.GameData;

namespace TheDefender2
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class GameEngine : Game, ITimerUpdater
    {
        #region Declarations
        #region Packages
            #region Items
        /// <summary>
        /// Shop items indexed as [row, column]. GetItem casts the Items enum to int for the row,
        /// and the column runs 0 to 4. Until LoadItems runs, every slot holds a default ItemData
        /// with null strings and zero price.
        /// </summary>
        private ItemData[, ] items = new ItemData[5, 5];
        #region Item tree
        /// <summary>
        /// Fills all 25 slots with fixed shop data by refilling one Swap variable and storing it
        /// after each group of assignments. Within a row, Price and AchievementsRequired are set
        /// entry by entry. For example, row 0 climbs from 450 at 0 achievements to 1500 at 8. The
        /// Effect strings are display text only; nothing in this class parses or applies them.
        /// </summary>
        public void LoadItems()
        {

            for (int i = 0; i < 5; i++)
            {

                // Swap is declared without new, which C# allows only for a struct. Every field
                // must therefore be assigned before its first store into items, and a field added
                // to ItemData must be set here. Each store copies the struct, so refilling Swap
                // for the next entry leaves the slots already written unchanged.
                ItemData Swap;
                Swap.Name = "Steel staff";
                Swap.Text = "A harder, and longer staff with an attached skull that deals extra damage to enemies.";
                Swap.Effect = "125 % damage";
                Swap.Price = 450;
                Swap.AchievementsRequired = 0;
                items[0, 0] = Swap;

                Swap.Name = "Cleaving axe";
                Swap.Text = "A heavy axe that deals great amounts of damage to enemies, but at the cost of speed.";
                Swap.Effect = "150 % damage (now 125 %)";
                Swap.Price = 650;
                Swap.AchievementsRequired = 0;
                items[0, 1] = Swap;

                Swap.Name = "Soulreaver";
                Swap.Text = "A sword that have claimed many lifes, draining out the soul of your enemies.";
                Swap.Effect = "175 % damage (now 150 %)";
                Swap.Price = 850;
                Swap.AchievementsRequired = 3;
                items[0, 2] = Swap;

                Swap.Name = "Doom bone";
                Swap.Text = "Built from the skeletons of fallen defenders and demons, its power is surpased by few other weapons.";
                Swap.Effect = "225 % damage (now 175 %)";
                Swap.Price = 1200;
                Swap.AchievementsRequired = 5;
                items[0, 3] = Swap;

                Swap.Name = "B.F.S - Death blade";
                Swap.Text = "The sword wielded by the great defender Benjamin Fredrich Soulwalker. Few are those who survived a single hit from this blade.";
                Swap.Effect = "300 % damage (now 225 %)";
                Swap.Price = 1500;
                Swap.AchievementsRequired = 8;
                items[0, 4] = Swap;

                // Rows are grouped by the first index; this is where row 1 begins. The same five
                // assignments are repeated for every slot, so a missed field would keep the
                // previous entry's value.
                Swap.Name = "Odin's eye";
                Swap.Text = "An amulet that gives the holder clarity of vision, making it easier to see the unseen.";
                Swap.Effect = "Perception +20 %";
                Swap.Price = 150;
                Swap.AchievementsRequired = 0;
                items[1, 0] = Swap;

                Swap.Name = "Horned helmet";
                Swap.Text = "The helmet will protect the wearer, letting him avoid some of the damage he receives.";
                Swap.Effect = "Damage reduction +2 %";
                Swap.Price = 200;
                Swap.AchievementsRequired = 0;
                items[1, 1] = Swap;

                Swap.Name = "Golden cloak";
                Swap.Text = "This cloak will bring light to the user, making him able to detect gold that he otherwise wouldn't.";
                Swap.Effect = "Money found +15 %";
                Swap.Price = 550;
                Swap.AchievementsRequired = 0;
                items[1, 2] = Swap;

                Swap.Name = "Enchanted cloak";
                Swap.Text = "By enchanting the cloak the wielder will be able to benefit from the presence of its magic, all spells he casts deal extra damage.";
                Swap.Effect = "Spell damage +50 %";
                Swap.Price = 750;
                Swap.AchievementsRequired = 3;
                items[1, 3] = Swap;

                Swap.Name = "Achiever's cloak";
                Swap.Text = "Many believe it to be a myth, as the mark of the achiever has almost never been seen. Those who wear it wear it proudly.";
                Swap.Effect = "Mana & life +10/second";
                Swap.Price = 1000;
                Swap.AchievementsRequired = 12;
                items[1, 4] = Swap;

                Swap.Name = "Armguard";
                Swap.Text = "Provides extra protection for the arms.";
                Swap.Effect = "Damage reduction +2 %";
                Swap.Price = 200;
                Swap.AchievementsRequired = 0;
                items[2, 0] = Swap;

                Swap.Name = "Magician's gloves";
                Swap.Text = "Flexible gloves that lets a mage cast his spells more quickly.";
                Swap.Effect = "Spell casting speed +50 %";
                Swap.Price = 300;
                Swap.AchievementsRequired = 0;
                items[2, 1] = Swap;

                Swap.Name = "Reinforced armguards";
                Swap.Text = "Protects your arms further by applying extra armor.";
                Swap.Effect = "Damage reduction +3 %";
                Swap.Price = 300;
                Swap.AchievementsRequired = 0;
                items[2, 2] = Swap;

                Swap.Name = "Archmagician's gloves";
                Swap.Text = "Very flexible gloves that lets a mage cast his spells more quickly.";
                Swap.Effect = "Spell casting speed +100 %";
                Swap.Price = 550;
                Swap.AchievementsRequired = 0;
                items[2, 3] = Swap;

                Swap.Name = "Ring of regeneration";
                Swap.Text = "A ring that has been bathed in the blood of ghosts through many battles, its power lets the wielder recover from injuries more quickly.";
                Swap.Effect = "Life +0.5/second";
                Swap.Price = 850;
                Swap.AchievementsRequired = 4;
                items[2, 4] = Swap;

                Swap.Name = "Breastplate";
                Swap.Text = "Protects the wielder.";
                Swap.Effect = "Damage reduction +3 %";
                Swap.Price = 250;
                Swap.AchievementsRequired = 0;
                items[3, 0] = Swap;

                Swap.Name = "Chainmail";
                Swap.Text = "Protects the wielder further with an armor crafted of metal rings.";
                Swap.Effect = "Damage reduction +5 %";
                Swap.Price = 350;
                Swap.AchievementsRequired = 0;
                items[3, 1] = Swap;

                Swap.Name = "Scale mail";
                Swap.Text = "Using a better armoring techniques the scale mail will protect you further.";
                Swap.Effect = "Damage reduction +10 %";
                Swap.Price = 700;
                Swap.AchievementsRequired = 0;
                items[3, 2] = Swap;

                Swap.Name = "Plate armor";
                Swap.Text = "A heavy armor, giving a strong protection to the wearer.";
                Swap.Effect = "Damage reduction +15 %";
                Swap.Price = 1000;
                Swap.AchievementsRequired = 3;
                items[3, 3] = Swap;

                Swap.Name = "Dragon armor";
                Swap.Text = "The most powerful armor you can find, crafted from dragonscales to make it stronger and lighter than steel.";
                Swap.Effect = "Damage reduction +10 %";
                Swap.Price = 1100;
                Swap.AchievementsRequired = 4;
                items[3, 4] = Swap;

                Swap.Name = "Armored pants";
                Swap.Text = "Protects your legs from damage.";
                Swap.Effect = "Damage reduction +2 %";
                Swap.Price = 200;
                Swap.AchievementsRequired = 0;
                items[4, 0] = Swap;

                Swap.Name = "Messenger's boots";
                Swap.Text = "These comfortable boots will let you move with ease.";
                Swap.Effect = "Run 120 %";
                Swap.Price = 300;
                Swap.AchievementsRequired = 0;
                items[4, 1] = Swap;

                Swap.Name = "Reinforced pants";
                Swap.Text = "Further protects your legs from damage.";
                Swap.Effect = "Damage reduction +3 %";
                Swap.Price = 300;
                Swap.AchievementsRequired = 0;
                items[4, 2] = Swap;

                Swap.Name = "Runner's boots";
                Swap.Text = "Boots that are crafted to let you move quick in any terrain.";
                Swap.Effect = "Run 150 % (now 120 %)";
                Swap.Price = 500;
                Swap.AchievementsRequired = 3;
                items[4, 3] = Swap;

                Swap.Name = "Dragonhide boots";
                Swap.Text = "Flexible boots crafted from the skin of a green dragon, the magic from the dragon empowers your legs to increase your speed.";
                Swap.Effect = "Run 200 % (now 150 %)";
                Swap.Price = 650;
                Swap.AchievementsRequired = 4;
                items[4, 4] = Swap;

            }


        }
        #endregion
        /// <summary>
        /// Returns a copy of the struct, so changing the result does not change the table. An Items
        /// value whose integer falls outside 0 to 4, or an index outside 0 to 4, throws
        /// IndexOutOfRangeException.
        /// </summary>
        public ItemData GetItem(Items type, int index)
        {
            return items[(int)type, index];
        }
        #endregion
            #region General
        /// <summary>
        /// Agrees with the fixed step set in the constructor. 333333 ticks of 100 ns is about 33.3
        /// ms, which gives 30 updates per second. Changing one without the other leaves them out of
        /// step.
        /// </summary>
        public const int FRAME_RATE = 30;
        private SpriteLibrary spriteLibrary;
        /// <summary>
        /// One slot per controller, indexed by PlayerIndex cast to int. Empty slots are null, and
        /// playersCount holds how many are filled.
        /// </summary>
        private PlayerInfo[] players = new PlayerInfo[4];
        /// <summary>
        /// Every known profile keyed by Name, including those loaded from storage. SaveData writes
        /// this whole collection, which is why SetPlayerInfo also adds new slot profiles here.
        /// </summary>
        private Dictionary<String, PlayerInfo> allPlayers = new Dictionary<string, PlayerInfo>();
        private GraphicsDeviceManager graphics;
        private SpriteBatchExtended spriteBatch;
        private InputHandler input;
        private AudioPlayer audioPlayer;
        /// <summary>
        /// Recomputed by SetPlayerInfo over all four slots rather than adjusted up or down.
        /// </summary>
        private int playersCount = 0;
        private Difficulties difficulty = Difficulties.Normal;
        /// <summary>
        /// Number of ten-wave blocks skipped at the start. GetStartMoney scans startState * 10
        /// waves for it, and NewGame passes it to BattleScene.
        /// </summary>
        private int startState = 0;
        private Random random;
        private bool paused;
        private bool rumbleOn = true;
        /// <summary>
        /// Countdown for holding Back while paused. Update lowers it by 0.05 per step, and
        /// BackValue truncates it to int. The Paused setter resets it to 6.5, so this initial 5
        /// only lasts until Paused is first set.
        /// </summary>
        private float backValue = 5f;
        /// <summary>
        /// Maps each Tile subclass that has a public Collide method to the first-parameter types of
        /// those methods. Built by reflection in LoadContent.
        /// </summary>
        private Dictionary<Type, List<Type>> collisionPairs = new Dictionary<Type, List<Type>>();
        /// <summary>
        /// Timers registered through the ITimerUpdater Add and Remove methods. Update ticks them in
        /// list order.
        /// </summary>
        private List<Timer> timers = new List<Timer>();
        private SharedSaveDevice saveDevice;
        /// <summary>
        /// DrawableGameComponent plus every subclass of it in this assembly. Stays null until
        /// LoadContent.
        /// </summary>
        private List<Type> entityTypes;
        /// <summary>
        /// Maps each entity type to a list holding the type itself followed by every other entity
        /// type it derives from.
        /// </summary>
        private Dictionary<Type, List<Type>> objectTypesSubTypes;
        private Viewport defaultView;
        /// <summary>
        /// Menu scene created on the first GotoMenu and reused afterwards. The CurrentScene setter
        /// disposes only battle scenes, so this one survives being hidden.
        /// </summary>
        private MenuScene menu;
        private Scene currentScene;
        #region Saving
        private bool dataLoaded;
        /// <summary>
        /// Storage container and file names. LoadData checks FileExists with these exact names, so
        /// renaming them makes existing saves invisible to it.
        /// </summary>
        private string containerName = "TheDefenders";
        private string fileNamePlayers = "players.save";
        private string fileNameSettings = "settings.save";
        #endregion
            #endregion
            #region Waves
        public const int WAVE_COUNT = 50;
        /// <summary>
        /// Filled by LoadWaves with entries 0 to WAVE_COUNT - 1; read through GetWave.
        /// </summary>
        private Wave[] waves = new Wave[WAVE_COUNT];
        #endregion
            #region Enemies
        /// <summary>
        /// Allocated with 19 entries in LoadEnemies; null before that, so GetEnemy fails if called
        /// earlier.
        /// </summary>
        private EnemyData[] enemies;
        #endregion
            #region Abilities
        public const int ABILITIES_COUNT = 13;
        /// <summary>
        /// One entry per index 0 to 12, each cast to Abilities by LoadAbilties.
        /// </summary>
        private AbilityData[] abilities = new AbilityData[ABILITIES_COUNT];
        #endregion
        #endregion
        #region Constructor
        public GameEngine() : base()
        {
            Window.Title = "The Defenders";
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            // Uses whichever mode the adapter's SupportedDisplayModes collection lists last, and
            // takes its width and height for the back buffer.
            DisplayMode mode = GraphicsAdapter.DefaultAdapter.SupportedDisplayModes.Last();
            graphics.PreferredBackBufferWidth = mode.Width;
            graphics.PreferredBackBufferHeight = mode.Height;
            graphics.ApplyChanges();
            #region Target
            this.IsFixedTimeStep = true;
            // 333333 ticks is 33.3333 ms. With IsFixedTimeStep on, Update is called about 30 times
            // per second, matching FRAME_RATE. Per-step amounts such as the 0.05 Back countdown in
            // Update are counted in these steps.
            this.TargetElapsedTime = TimeSpan.FromTicks(333333);
            #endregion
        }
        #endregion
        #region Common methods

        /// <summary>
        /// Registers storage and gamer services before base.Initialize. In XNA, that call
        /// initializes the added components and then calls LoadContent, so both services exist
        /// before any content or scene is created.
        /// </summary>
        protected override void Initialize()
        {
            EasyStorageSettings.SetSupportedLanguages(Language.English);
            // Created here and exposed through SaveDevice. Its events are the only callers of
            // LoadData.
            saveDevice = new SharedSaveDevice();

            //Data saving/loading
            saveDevice.DeviceSelected += (s, e) =>
            {
                // Runs when a storage device is picked. LoadData guards itself with DataLoaded, so
                // a later selection neither reloads the data nor adds players twice.
                LoadData();
            };
            saveDevice.DeviceReselectPromptClosed += (s, e) =>
            {
                // After the reselect prompt closes, data is loaded here only if the selector will
                // not be shown. When it is shown, loading is left to the DeviceSelected handler
                // above.
                if (!e.ShowDeviceSelector) LoadData(); 
            };

            // Added as game components, so the game loop updates them every step along with the
            // scenes.
            Components.Add(saveDevice);
            Components.Add(new GamerServicesComponent(this));
            base.Initialize();
        }

        #region Collision

        /// <summary>
        /// Gets the collision types.
        /// </summary>
        public List<Type> GetCollisionTypes(Type type)
        {
            // Returns null rather than an empty list for a type that has no public Collide method
            // or is not a Tile subclass, so callers must check. The returned list is the stored
            // one, so changes made to it change the table.
            if (collisionPairs.ContainsKey(type))
            { return collisionPairs[type]; }
            return null;
        }

        /// <summary>
        /// Live key collection of the table: the Tile types that declare or inherit a public
        /// Collide method.
        /// </summary>
        public Dictionary<Type, List<Type>>.KeyCollection GetCollisionTypes()
        {
            return collisionPairs.Keys;
        }

        public List<Type> GetTypes(DrawableGameComponent component)
        {
            // Looks up the component's exact runtime type. Throws KeyNotFoundException if that
            // type is not among the entity types LoadContent found in this assembly. Before
            // LoadContent the table is null and the call throws NullReferenceException.
            return objectTypesSubTypes[component.GetType()];
        }

        public List<Type> GetAllEntityTypes()
        {
            // Returns the stored list itself, or null before LoadContent.
            return entityTypes;
        }

        #endregion

        /// <summary>
        /// Holds the device viewport as it was in LoadContent, right after the graphics device was
        /// set up.
        /// </summary>
        public Viewport DefaultView
        {
            get { return defaultView; }
            private set { defaultView = value; }
        }

        public Scene CurrentScene
        {
            get { return currentScene; }
            // Swaps scenes in a fixed order. The outgoing scene is hidden, disabled and given
            // OnHideScene, and it is disposed only if it is a BattleScene. The incoming scene then
            // gets OnShowScene before it is made visible and enabled. Assigning null throws
            // NullReferenceException at OnShowScene, after the old scene has already been hidden.
            private set
            {
                if (CurrentScene != null)
                {
                    CurrentScene.Visible = false;
                    CurrentScene.Enabled = false;
                    CurrentScene.OnHideScene();
                    // Each NewGame builds a fresh BattleScene, so the outgoing one is disposed
                    // here. The cached menu and other scenes are only hidden.
                    if (CurrentScene is BattleScene)
                        CurrentScene.Dispose();
                }
                currentScene = value;
                CurrentScene.OnShowScene();
                CurrentScene.Visible = true;
                CurrentScene.Enabled = true;
            }
        }

        protected override void LoadContent()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            // Walks every type in this assembly. For each Tile subclass, every public method named
            // Collide, inherited ones included, adds its first parameter's type to that tile's
            // list.
            foreach (Type type in assembly.GetTypes())
            {
                if (type.IsSubclassOf(typeof(Tile)))
                {
                    foreach (MethodInfo m in type.GetMethods().Where(x => x.Name.Equals("Collide")))
                    {
                        // get the type of the parameter and add it to the dictionary
                        if (!collisionPairs.ContainsKey(type))
                            collisionPairs.Add(type, new List<Type>());

                        // Assumes each Collide method has at least one parameter; one with none
                        // throws IndexOutOfRangeException here.
                        Type parameter = m.GetParameters()[0].ParameterType;
                        // Before adding the new parameter type, removes every listed type that
                        // derives from it; the ToArray copy allows removing while iterating. For a
                        // B deriving from A: reading Collide(B) then Collide(A) leaves [A], but
                        // the reverse order leaves [A, B]. The result therefore depends on the
                        // order GetMethods returns.
                        foreach (Type t in collisionPairs[type].ToArray())
                        {
                            if (t.IsSubclassOf(parameter))
                                collisionPairs[type].Remove(t);
                        }
                        // IsSubclassOf is false for a type compared with itself. Two Collide
                        // methods with the same first parameter type therefore put that type in
                        // the list twice.
                        collisionPairs[type].Add(parameter);
                    }
                }
            }
            // DrawableGameComponent is listed first, so it is part of the ancestor list of every
            // entity type, and its own list is just itself.
            entityTypes = new List<Type>();
            entityTypes.Add(typeof(DrawableGameComponent));
            foreach (Type type in assembly.GetTypes())
                if (type.IsSubclassOf(typeof(DrawableGameComponent)))
                    entityTypes.Add(type);

            objectTypesSubTypes = new Dictionary<Type, List<Type>>();

            // For each entity type, collects the type itself and then every entity type it derives
            // from, in entityTypes order rather than inheritance order. For C deriving from B,
            // which derives from DrawableGameComponent, the list is C, DrawableGameComponent, B.
            foreach (Type type in entityTypes)
            {
                List<Type> types = new List<Type>();
                types.Add(type);
                foreach (Type baseType in entityTypes)
                {
                    if (type.IsSubclassOf(baseType))
                    {
                        types.Add(baseType);
                    }
                }
                objectTypesSubTypes.Add(type, types);
            }

            // Seeded from DateTime.Now.Millisecond, so the seed is one of 1000 values 0 to 999.
            // Runs started at the same millisecond value get the same sequence.
            Random = new Random(DateTime.Now.Millisecond);

            // Each shared object is created and at once registered as a service under its own
            // type, so anything built afterwards can fetch it. AudioPlayer and SpriteLibrary only
            // get their LoadContent calls at the end, after the data tables.
            AudioPlayer = new AudioPlayer(this, "Content/Audio/SoundEffects.xgs");
            Services.AddService(typeof(AudioPlayer), AudioPlayer);

            Input = new InputHandler(this);
            Services.AddService(typeof(InputHandler), Input);
            
            SpriteLibrary = new SpriteLibrary(this);
            Services.AddService(typeof(SpriteLibrary), spriteLibrary);

            SpriteBatch = new SpriteBatchExtended(GraphicsDevice);
            Services.AddService(typeof(SpriteBatchExtended), SpriteBatch);

            // Captured after the device exists and before any scene is shown.
            DefaultView = GraphicsDevice.Viewport;

            // The Loader scene becomes current before the data tables and the audio and sprite
            // content are loaded. Its constructor runs while those tables are still empty.
            GotoLoader();

            // Plain in-memory tables with no content dependency. Waves and enemies must both be
            // loaded before GetStartMoney is used, since it reads both.
            LoadAbilties();
            LoadEnemies();
            LoadWaves();
            LoadItems();

            AudioPlayer.LoadContent();
            SpriteLibrary.LoadContent();

        }

        /// <summary>
        /// Estimates gold for a start at a later block. It sums expected drops over the first
        /// startState * 10 waves and adds the survival bonus once per block. It then scales the
        /// total by a factor that shrinks with each skipped block and truncates to int. With
        /// startState 0 the loop never runs and the result is 0. GetWave has only 50 entries, so
        /// startState above 5 throws IndexOutOfRangeException.
        /// </summary>
        public int GetStartMoney(int startState)
        {
            float totMoney = 0;
            for (int i = 0; i < startState * 10; i++)
            {
                // Only enemy indices below the NoDrops value are summed. (int)Enemies.NoDrops must
                // not exceed 16, the length of each wave's EnemyCount.
                for (int j = 0; j < (int)Enemies.NoDrops; j++)
                {
                    if (GetWave(i).EnemyCount[j] > 0)
                    {
                        EnemyData data = GetEnemy((Enemies)j);
                        float gold = data.GoldDrop;
                        // An enemy whose AlwaysDropMoney is false counts at a third of its
                        // GoldDrop. For example, 5 enemies with GoldDrop 70 add 5 * 70 / 3, about
                        // 116.7. An always-dropping enemy with GoldDrop 500 adds the full 500.
                        if (!data.AlwaysDropMoney) gold *= 1 / 3f;
                        totMoney += gold * GetWave(i).EnemyCount[j];

                    }
                }
                // i % 10 == 4 matches the fifth wave of each block, for example waves 4 and 14
                // when startState is 2. The bonus is therefore added exactly startState times.
                if (i % 10 == 4)
                    totMoney += Balance.INITIAL_SURVIVAL_BONUS;
            }
            // The factor is applied once, after all waves are summed. With startState 2 it is
            // INITIAL_START_MONEY_PERCENT minus 2 * START_MONEY_PERCENT_DECREASE_PER_TENTH_WAVE.
            // The final cast truncates toward zero.
            totMoney *= Balance.INITIAL_START_MONEY_PERCENT - startState * Balance.START_MONEY_PERCENT_DECREASE_PER_TENTH_WAVE;
            return (int)(totMoney);

        }

        public void NewGame()
        {
            // Going through the CurrentScene setter disposes a previous BattleScene before the new
            // one, starting at StartState, is shown. SaveData then writes profiles and settings.
            CurrentScene = new BattleScene(this, 5000, 3575, StartState);
            SaveData();
        }

        public void GotoMenu()
        {
            // The menu is built once and kept. Update also assigns this field directly when
            // leaving a battle, so that path relies on GotoMenu having run earlier; otherwise the
            // setter receives null.
            if (menu == null)
                menu = new MenuScene(this);
            CurrentScene = menu;
            SaveData();
        }

        public void GotoIntro()
        {
            // Each Goto method builds a new scene object. Scenes other than BattleScene are hidden
            // but not disposed by the setter when replaced.
            CurrentScene = new IntroScene(this);
        }

        public void GotoEnding()
        {
            CurrentScene = new EndingScene(this);
        }

        public void GotoVD()
        {
            // Called by LoadData once the saved data has been read, or once the attempt has
            // failed.
            CurrentScene = new VDScene(this);
        }

        public void GotoLoader()
        {
            CurrentScene = new Loader(this);
        }

        #region Timer
        /// <summary>
        /// Part of ITimerUpdater. A timer added twice ticks twice per step, and Remove
        /// (List.Remove) takes out only the first copy.
        /// </summary>
        public void Add(Timer timer)
        {
            timers.Add(timer);
        }

        public void Remove(Timer timer)
        {
            timers.Remove(timer);
        }
        #endregion



        /// <summary>
        /// Runs once per fixed step. Input is refreshed first, so every check below and in the
        /// components sees this step's state. While paused, a FinishShopping press unpauses,
        /// holding Back counts down toward leaving a battle, and rumble is cut. Timers tick only
        /// when not paused, and base.Update then updates the components, including the current
        /// scene.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            input.UpdateState();
            ((AudioPlayer)Services.GetService(typeof(AudioPlayer))).Update(gameTime);

            if (Paused)
            {
                // All four controller slots are checked, whether or not a player is assigned to
                // them, so any pad can unpause.
                for (int i = 0; i < 4; i++)
                {
                    if(Input.Get(TheDefender2.Input.FinishShopping, InputState.Pressed, (PlayerIndex)i, true))
                    {
                        Paused = false;
                        Input.Consume(TheDefender2.Input.Pause);
                    }
                }
            }
            // Checked again instead of using else, so in a step where the loop above just
            // unpaused, the countdown and the rumble cutoff are skipped.
            if (Paused)
            {
                bool press = false;
                for (int i = 0; i < 4; i++)
                {
                    PlayerIndex index = (PlayerIndex)i;
                    if (Input.Get(TheDefender2.Input.Back, InputState.Down, index))
                        press = true;
                    // Vibration is cut on all four pads on every paused step, so rumble started
                    // before the pause stops.
                    GamePad.SetVibration(index, 0f, 0f);
                }
                // Holding Back on any pad lowers the counter by 0.05 per step, and releasing it
                // snaps the counter back to 6.5. From 6.5, the truncated BackValue first reads 0
                // after about 111 steps (6.5 - 111 * 0.05 = 0.95), roughly 3.7 seconds at 30 steps
                // per second.
                if (press)
                    backValue -= 0.05f;
                else
                    backValue = 6.5f;
            }
            // Leaving by holding Back applies only to a paused BattleScene. Assigning the menu
            // disposes the battle. Paused = false then resets the counter to 6.5, enables the menu
            // and saves.
            if (Paused && CurrentScene is BattleScene && BackValue == 0)
            {
                CurrentScene = menu;
                Paused = false;
            }

            // Timers are frozen while paused. Count is re-read on every pass, so a timer added
            // during a Tick is also ticked in this same step.
            if (!Paused)
                for (int i = 0; i < timers.Count; i++)
                    timers[i].Tick();

            // Updates all enabled components, including the current scene and the storage and
            // gamer services components.
            base.Update(gameTime);
        }

        /// <summary>
        /// Writes the player file and the settings file only after LoadData has run, and only while
        /// the device reports ready. Any exception is caught and dropped, so callers get no sign of
        /// a failed save.
        /// </summary>
        private void SaveData()
        {
            if (DataLoaded)
            {
                try
                {
                    if (saveDevice.IsReady)
                    {
                        // Save a player
                        saveDevice.Save(containerName, fileNamePlayers, stream =>
                        {
                            using (BinaryWriter writer = new BinaryWriter(stream))
                            {
                                //Serialize the players in the playerlist
                                XmlSerializer xmlser = new XmlSerializer(typeof(PlayerInfo[]));
                                // Every profile in allPlayers is written, not just those in the
                                // four slots, as a single XML PlayerInfo[] array. LoadData reads
                                // it back with a serializer for the same type.
                                PlayerInfo[] ps = allPlayers.Values.ToArray();
                                xmlser.Serialize(stream, ps);
                            }
                        });
                        // Save the settings
                        saveDevice.Save(containerName, fileNameSettings, stream =>
                        {
                            using (BinaryWriter writer = new BinaryWriter(stream))
                            {
                                // The write order is the file format: sound volume, music volume,
                                // then the rumble flag. LoadData reads them back in the same order
                                // as two singles and a boolean, so both places must change
                                // together.
                                writer.Write(AudioPlayer.SoundVolumeSetting);
                                writer.Write(AudioPlayer.MusicVolumeSetting);
                                writer.Write(RumbleOn);
                            }
                        });
                    }
                }
                catch (Exception e) { }
            }
        }

        /// <summary>
        /// True once LoadData has started, even if the load then threw. SaveData writes nothing
        /// while it is false, so no file is written before a device is chosen and a load is
        /// attempted.
        /// </summary>
        public bool DataLoaded
        {
            get { return dataLoaded; }
            private set { dataLoaded = value; }
        }

        public void AddPlayer(PlayerInfo player)
        {
            // Dictionary.Add throws ArgumentException for a name already present. SetPlayerInfo
            // checks first, but LoadData does not. A duplicate name in the save file therefore
            // throws inside the load and is caught there, leaving later profiles and the settings
            // file unread.
            allPlayers.Add(player.Name, player);
        }

        /// <summary>
        /// Runs at most once, because DataLoaded is set before the try: a failed load is not
        /// retried, and later SaveData calls will write. Profiles are added one by one, then the
        /// settings replace the audio volumes and the rumble flag. Whether or not anything loaded,
        /// it ends by switching to the VD scene.
        /// </summary>
        private void LoadData()
        {
            if (!DataLoaded)
            {
                DataLoaded = true;
                
                try
                {
                    // If the device is not ready, nothing is read and the defaults stay, but the
                    // scene still moves on.
                    if (saveDevice.IsReady)
                    {

                        // Check if the file exists before we try to load our data.
                        // Otherwise, we'll get an exception.
                        if (saveDevice.FileExists(containerName, fileNamePlayers))
                        {
                            //Load a player
                            saveDevice.Load(containerName, fileNamePlayers, stream =>
                            {
                                using (BinaryReader reader = new BinaryReader(stream))
                                {
                                    XmlSerializer xmlser = new XmlSerializer(typeof(PlayerInfo[]));
                                    // Loaded profiles are added alongside any already in
                                    // allPlayers rather than replacing them.
                                    PlayerInfo[] ps = (PlayerInfo[])xmlser.Deserialize(stream);
                                    foreach (PlayerInfo p in ps)
                                        AddPlayer(p);
                                }
                            });

                        }

                        if (saveDevice.FileExists(containerName, fileNameSettings))
                        {
                            saveDevice.Load(containerName, fileNameSettings, stream =>
                            {
                                using (BinaryReader reader = new BinaryReader(stream))
                                {
                                    AudioPlayer.SoundVolumeSetting = reader.ReadSingle();
                                    AudioPlayer.MusicVolumeSetting = reader.ReadSingle();
                                    RumbleOn = reader.ReadBoolean();
                                }
                            });
                        }
                    }
                }// Some devices throw exceptions here; they are swallowed.
                catch (Exception e) { }
                // Outside the try, so this switch happens even when reading threw.
                GotoVD();
            }
        }

        public SpriteLibrary SpriteLibrary
        {
            get { return spriteLibrary; }
            private set { spriteLibrary = value; }
        }

        public SpriteBatchExtended SpriteBatch
        {
            get { return spriteBatch; }
            private set { spriteBatch = value; }
        }

        public InputHandler Input
        {
            get { return input; }
            private set { input = value; }
        }

        public AudioPlayer AudioPlayer
        {
            get { return audioPlayer; }
            private set { audioPlayer = value; }
        }

        public PlayerInfo GetPlayerInfo(PlayerIndex index)
        {
            // Returns null for an empty slot. A value outside the four PlayerIndex values throws
            // IndexOutOfRangeException.
            return players[(int)index];
        }

        public PlayerInfo GetPlayerInfo(String id)
        {
            // Null when no stored profile has this name.
            if (allPlayers.ContainsKey(id))
                return allPlayers[id];
            return null;
        }

        public void SetPlayerInfo(PlayerIndex index, PlayerInfo info)
        {
            // Passing null empties the slot. The count is recomputed over all four slots, so
            // putting a profile in an already filled slot leaves Players unchanged.
            players[(int)index] = info;
            playersCount = players.Count(x => !(x == null));
            // A new name is also added to allPlayers so that SaveData writes it. A different
            // object with an existing name is not stored there, and the older object stays the one
            // that is saved.
            if (info != null && !allPlayers.ContainsKey(info.Name))
                AddPlayer(info);
        }

        public Color GetColor(PlayerIndex index)
        {
            // Fixed colour per controller slot. Any other PlayerIndex value, for example from a
            // bad cast, reaches the throw.
            switch (index)
            {
                case PlayerIndex.One:
                    return Color.Green;
                case PlayerIndex.Two:
                    return Color.Blue;
                case PlayerIndex.Three:
                    return Color.Red;
                case PlayerIndex.Four:
                    return Color.Purple;
            }

            throw new InvalidOperationException("Invalid player index.");
        }

        public int Players
        {
            // Number of non-null slots as last computed by SetPlayerInfo.
            get { return playersCount; }
        }

        public Difficulties Difficulty
        {
            get { return difficulty; }
            set { difficulty = value; }
        }

        public int StartState
        {
            get { return startState; }
            set { startState = value; }
        }

        public float GetDifficultyFactor(Difficulties difficulty)
        {
            // Only Hard and Impossible have cases; Normal and any other value return 1. The method
            // reads its argument, not the Difficulty property.
            switch (difficulty)
            {
                case Difficulties.Hard:
                    return Balance.DIFFICULT_MULTIPLIER_HARD;
                case Difficulties.Impossible:
                    return Balance.DIFFICULT_MULTIPLIER_IMPOSSIBLE;
            }
            return 1f;
        }

        public bool RumbleOn
        {
            get { return rumbleOn; }
            // Saved and loaded with the settings file. Setting it does not save by itself, so a
            // change is written at the next SaveData.
            set { rumbleOn = value; }
        }

        public Random Random
        {
            get { return random; }
            private set { random = value; }
        }

        public bool Paused
        {
            get { return paused; }
            // Every set, even to the same value, resets the Back countdown and refreshes
            // achievements for every known profile. Once a scene exists, it also enables or
            // disables that scene and saves. Before the first scene is set, only the flag, the
            // countdown and the achievements change.
            set
            {
                paused = value;
                backValue = 6.5f;
                foreach (PlayerInfo player in allPlayers.Values)
                    player.UpdateAchievements();
                if(CurrentScene != null)
                {
                    CurrentScene.Enabled = !Paused;
                    SaveData();
                }
            }
        }

        public int BackValue
        {
            // Truncates toward zero, so 0.95 reads as 0 and 6.5 as 6. Update compares this with 0
            // to leave a battle.
            get { return (int)backValue; }
        }

        public SharedSaveDevice SaveDevice
        {
            get { return saveDevice; }
            private set { saveDevice = value; }
        }

        protected override void Draw(GameTime gameTime)
        {
            // Clears to black before base.Draw lets the visible components, including the current
            // scene, draw over it.
            GraphicsDevice.Clear(Color.Black);
            base.Draw(gameTime);
        }
        #endregion
        #region Enemies
        public void LoadEnemies()
        {
            // Builds 19 entries, one per index cast to Enemies. The named cases set the tile type,
            // spawn chance, gold drop and whether money always drops. Any index whose Enemies
            // value has no case gets the Ghost data from the default branch.
            enemies = new EnemyData[19];
            for (int i = 0; i < enemies.Length; i++)
            {
                EnemyData data = new EnemyData();
                switch ((Enemies)i)
                {
                    case Enemies.Nightmare:
                        data.Type = typeof(Nightmare);
                        data.SpawnChance = .5f;
                        data.GoldDrop = 70;
                        data.AlwaysDropMoney = false;
                        break;
                    case Enemies.Handsy:
                        data.Type = typeof(Handsy);
                        data.SpawnChance = .075f;
                        data.GoldDrop = 0;
                        data.AlwaysDropMoney = false;
                        break;
                    case Enemies.Spite:
                        data.Type = typeof(Spite);
                        data.SpawnChance = .2f;
                        data.GoldDrop = 30;
                        data.AlwaysDropMoney = false;
                        break;
                    case Enemies.StiggyEgg:
                        data.Type = typeof(StiggyEgg);
                        data.SpawnChance = .25f;
                        data.GoldDrop = 10;
                        data.AlwaysDropMoney = false;
                        break;
                    case Enemies.Faddy:
                        data.Type = typeof(Faddy);
                        data.SpawnChance = .5f;
                        data.GoldDrop = 20;
                        data.AlwaysDropMoney = false;
                        break;
                    case Enemies.Turtlo:
                        data.Type = typeof(Turtlo);
                        data.SpawnChance = .1f;
                        data.GoldDrop = 100;
                        data.AlwaysDropMoney = false;
                        break;
                    case Enemies.Shady:
                        data.Type = typeof(Shady);
                        data.SpawnChance = .1f;
                        data.GoldDrop = 30;
                        data.AlwaysDropMoney = false;
                        break;
                    case Enemies.Telephony:
                        data.Type = typeof(Telephony);
                        data.SpawnChance = .1f;
                        data.GoldDrop = 100;
                        data.AlwaysDropMoney = false;
                        break;
                    case Enemies.Biffy:
                        data.Type = typeof(Biffy);
                        data.SpawnChance = .1f;
                        data.GoldDrop = 150;
                        data.AlwaysDropMoney = false;
                        break;
                    case Enemies.Phasey:
                        data.Type = typeof(Phasey);
                        data.SpawnChance = .1f;
                        data.GoldDrop = 80;
                        data.AlwaysDropMoney = false;
                        break;
                    case Enemies.Diepede:
                        data.Type = typeof(Diepede);
                        data.SpawnChance = 1f;
                        data.GoldDrop = 500;
                        // AlwaysDropMoney true means GetStartMoney counts the full GoldDrop of
                        // 500; entries with false count at a third.
                        data.AlwaysDropMoney = true;
                        break;
                    case Enemies.Hangten:
                        data.Type = typeof(Hangten);
                        data.SpawnChance = 1f;
                        data.GoldDrop = 500;
                        data.AlwaysDropMoney = true;
                        break;
                    case Enemies.Soucanze:
                        data.Type = typeof(Soucanze);
                        data.SpawnChance = 1f;
                        data.GoldDrop = 500;
                        data.AlwaysDropMoney = true;
                        break;
                    case Enemies.Enorm:
                        data.Type = typeof(Enorm);
                        data.SpawnChance = 1f;
                        data.GoldDrop = 500;
                        data.AlwaysDropMoney = true;
                        break;
                    case Enemies.TheMuun:
                        // This enemy's entry uses the TheMuunHead type and drops no gold.
                        data.Type = typeof(TheMuunHead);
                        data.SpawnChance = 1f;
                        data.GoldDrop = 0;
                        data.AlwaysDropMoney = false;
                        break;
                    case Enemies.NoDrops:
                        // NoDrops carries a null Type, zero spawn chance and zero gold. Its
                        // integer value also marks where GetStartMoney stops summing.
                        data.Type = null;
                        data.SpawnChance = 0f;
                        data.GoldDrop = 0;
                        data.AlwaysDropMoney = false;
                        break;
                    default:
                        data.Type = typeof(Ghost);
                        data.SpawnChance = 1f;
                        data.GoldDrop = 50;
                        data.AlwaysDropMoney = false;
                        break;
                }
                enemies[i] = data;
            }
        }

        public EnemyData GetEnemy(Enemies index)
        {
            // Indexes by the enum's integer value. Throws NullReferenceException before
            // LoadEnemies and IndexOutOfRangeException for values 19 or higher.
            return enemies[(int)index];
        }
        #endregion
        #region Waves
        public void LoadWaves()
        {
            
            // Builds all 50 waves. Each starts with zeroed counts, and the cases set only the
            // non-zero ones, indexed by Enemies value. The literal indices 0 to 10 are the Enemies
            // values with those numbers.
            for (int c = 0; c < WAVE_COUNT; c++)
            {
                Wave w = new Wave();
                // 16 slots. Every index written below, including the enum-named ones, must be
                // under 16, and GetStartMoney reads this array up to NoDrops - 1.
                w.EnemyCount = new int[16];
                switch (c)
                {
                    case 0:
                        // First 10 waves
                        w.EnemyCount[0] = 5;
                        break;
                    case 1:
                        w.EnemyCount[0] = 10;
                        break;
                    case 2:
                        w.EnemyCount[0] = 20;
                        break;
                    case 3:
                        w.EnemyCount[0] = 10;
                        w.EnemyCount[1] = 1;
                        break;
                    case 4:
                        w.EnemyCount[1] = 10;
                        break;
                    case 5:
                        w.EnemyCount[0] = 20;
                        w.EnemyCount[1] = 5;
                        break;
                    case 6:
                        w.EnemyCount[0] = 10;
                        w.EnemyCount[1] = 10;
                        break;
                    case 7:
                        w.EnemyCount[0] = 15;
                        w.EnemyCount[1] = 5;
                        w.EnemyCount[2] = 5;
                        break;
                    case 8:
                        w.EnemyCount[0] = 10;
                        w.EnemyCount[1] = 5;
                        w.EnemyCount[2] = 10;
                        break;
                    case 9:
                        // Waves 9, 19, 29, 39 and 49 each hold a single enemy. It is named through
                        // the enum, so the count follows that enum value rather than a literal
                        // index.
                        w.EnemyCount[(int)Enemies.Diepede] = 1;
                        break;

                    case 10:
                        // Second 10 waves
                        w.EnemyCount[0] = 15;
                        w.EnemyCount[1] = 10;
                        w.EnemyCount[2] = 5;
                        break;
                    case 11:
                        w.EnemyCount[0] = 20;
                        w.EnemyCount[3] = 5;
                        break;
                    case 12:
                        w.EnemyCount[0] = 20;
                        w.EnemyCount[3] = 5;
                        w.EnemyCount[2] = 5;
                        break;
                    case 13:
                        w.EnemyCount[0] = 10;
                        w.EnemyCount[1] = 5;
                        w.EnemyCount[2] = 10;
                        break;
                    case 14:
                        w.EnemyCount[0] = 20;
                        w.EnemyCount[3] = 10;
                        w.EnemyCount[1] = 10;
                        break;
                    case 15:
                        w.EnemyCount[0] = 10;
                        w.EnemyCount[3] = 10;
                        w.EnemyCount[4] = 5;
                        break;
                    case 16:
                        w.EnemyCount[1] = 10;
                        w.EnemyCount[2] = 5;
                        w.EnemyCount[4] = 10;
                        break;
                    case 17:
                        w.EnemyCount[0] = 20;
                        w.EnemyCount[1] = 15;
                        w.EnemyCount[3] = 10;
                        break;
                    case 18:
                        w.EnemyCount[0] = 20;
                        w.EnemyCount[1] = 10;
                        w.EnemyCount[3] = 5;
                        w.EnemyCount[2] = 5;
                        break;
                    case 19:
                        w.EnemyCount[(int)Enemies.Hangten] = 1;
                        break;
                    case 20:
                        // Third 10 waves
                        w.EnemyCount[0] = 40;
                        w.EnemyCount[1] = 10;
                        w.EnemyCount[5] = 1;
                        break;
                    case 21:
                        w.EnemyCount[3] = 15;
                        w.EnemyCount[2] = 10;
                        w.EnemyCount[4] = 5;
                        w.EnemyCount[5] = 3;
                        break;
                    case 22:
                        w.EnemyCount[0] = 35;
                        w.EnemyCount[1] = 10;
                        w.EnemyCount[5] = 4;
                        break;
                    case 23:
                        w.EnemyCount[0] = 20;
                        w.EnemyCount[3] = 5;
                        w.EnemyCount[6] = 5;
                        break;
                    case 24:
                        w.EnemyCount[1] = 10;
                        w.EnemyCount[2] = 10;
                        w.EnemyCount[5] = 4;
                        w.EnemyCount[6] = 15;
                        break;
                    case 25:
                        w.EnemyCount[3] = 20;
                        w.EnemyCount[6] = 15;
                        break;
                    case 26:
                        w.EnemyCount[1] = 10;
                        w.EnemyCount[5] = 25;
                        w.EnemyCount[4] = 5;
                        w.EnemyCount[6] = 5;
                        break;
                    case 27:
                        w.EnemyCount[1] = 20;
                        w.EnemyCount[3] = 10;
                        w.EnemyCount[6] = 20;
                        break;
                    case 28:
                        w.EnemyCount[3] = 20;
                        w.EnemyCount[2] = 10;
                        w.EnemyCount[4] = 5;
                        w.EnemyCount[5] = 4;
                        w.EnemyCount[6] = 5;
                        break;
                    case 29:
                        w.EnemyCount[(int)Enemies.Soucanze] = 1;
                        break;
                    case 30:
                        // Fourth 10 waves
                        w.EnemyCount[6] = 20;
                        w.EnemyCount[5] = 4;
                        w.EnemyCount[1] = 10;
                        w.EnemyCount[2] = 10;
                        break;
                    case 31:
                        w.EnemyCount[6] = 10;
                        w.EnemyCount[4] = 15;
                        w.EnemyCount[3] = 10;
                        w.EnemyCount[7] = 2;
                        break;
                    case 32:
                        w.EnemyCount[6] = 10;
                        w.EnemyCount[7] = 10;
                        w.EnemyCount[3] = 15;
                        w.EnemyCount[2] = 5;
                        break;
                    case 33:
                        w.EnemyCount[1] = 20;
                        w.EnemyCount[7] = 10;
                        w.EnemyCount[3] = 10;
                        w.EnemyCount[4] = 10;
                        break;
                    case 34:
                        w.EnemyCount[0] = 10;
                        w.EnemyCount[1] = 10;
                        w.EnemyCount[3] = 10;
                        w.EnemyCount[4] = 10;
                        w.EnemyCount[5] = 4;
                        w.EnemyCount[7] = 5;
                        break;
                    case 35:
                        w.EnemyCount[6] = 20;
                        w.EnemyCount[8] = 2;
                        w.EnemyCount[3] = 10;
                        w.EnemyCount[2] = 10;
                        break;
                    case 36:
                        w.EnemyCount[0] = 10;
                        w.EnemyCount[8] = 10;
                        w.EnemyCount[7] = 5;
                        break;
                    case 37:
                        w.EnemyCount[8] = 5;
                        w.EnemyCount[7] = 15;
                        w.EnemyCount[3] = 10;
                        w.EnemyCount[4] = 15;
                        break;
                    case 38:
                        w.EnemyCount[2] = 15;
                        w.EnemyCount[3] = 20;
                        w.EnemyCount[4] = 20;
                        w.EnemyCount[8] = 2;
                        break;
                    case 39:
                        w.EnemyCount[(int)Enemies.Enorm] = 1;
                        break;
                    case 40:
                        // Fifth 10 waves
                        w.EnemyCount[5] = 4;
                        w.EnemyCount[8] = 10;
                        w.EnemyCount[4] = 10;
                        w.EnemyCount[3] = 10;
                        w.EnemyCount[2] = 5;
                        break;
                    case 41:
                        w.EnemyCount[9] = 5;
                        w.EnemyCount[3] = 15;
                        w.EnemyCount[6] = 5;
                        w.EnemyCount[1] = 10;
                        break;
                    case 42:
                        w.EnemyCount[9] = 8;
                        w.EnemyCount[4] = 15;
                        w.EnemyCount[1] = 5;
                        w.EnemyCount[2] = 5;
                        break;
                    case 43:
                        w.EnemyCount[9] = 8;
                        w.EnemyCount[4] = 20;
                        w.EnemyCount[3] = 15;
                        w.EnemyCount[2] = 15;
                        break;
                    case 44:
                        w.EnemyCount[10] = 5;
                        w.EnemyCount[3] = 20;
                        break;
                    case 45:
                        w.EnemyCount[10] = 12;
                        w.EnemyCount[5] = 4;
                        w.EnemyCount[4] = 15;
                        w.EnemyCount[2] = 10;
                        break;
                    case 46:
                        w.EnemyCount[9] = 12;
                        w.EnemyCount[0] = 20;
                        w.EnemyCount[1] = 15;
                        w.EnemyCount[6] = 20;
                        break;
                    case 47:
                        w.EnemyCount[4] = 20;
                        w.EnemyCount[3] = 25;
                        w.EnemyCount[9] = 8;
                        w.EnemyCount[2] = 15;
                        break;
                    case 48:
                        // Five each of indices 0 to 10, which are all the literal indices used in
                        // the other waves.
                        w.EnemyCount[0] = 5;
                        w.EnemyCount[1] = 5;
                        w.EnemyCount[2] = 5;
                        w.EnemyCount[3] = 5;
                        w.EnemyCount[4] = 5;
                        w.EnemyCount[5] = 5;
                        w.EnemyCount[6] = 5;
                        w.EnemyCount[7] = 5;
                        w.EnemyCount[8] = 5;
                        w.EnemyCount[9] = 5;
                        w.EnemyCount[10] = 5;
                        break;
                    case 49:
                        // The last wave, index WAVE_COUNT - 1, holds one enemy of the type named
                        // through Enemies.TheMuun.
                        w.EnemyCount[(int)Enemies.TheMuun] = 1;
                        break;
                }
                waves[c] = w;
            }
        }

        public Wave GetWave(int index)
        {
            // Valid indices are 0 to WAVE_COUNT - 1; anything else throws
            // IndexOutOfRangeException.
            return waves[index];
        }
        #endregion
        #region Abilities
        public void LoadAbilties()
        {
            // Builds 13 entries, one per index cast to Abilities, each with name, description,
            // mana cost and three stat requirements. An index without a case gets the "No ability"
            // entry with zero cost and zero requirements.
            for (int i = 0; i < ABILITIES_COUNT; i++)
            {
                AbilityData data = new AbilityData();
                switch ((Abilities)i)
                {
                    case Abilities.ChargedStrike:
                        data.Name = "Charged strike";
                        data.Text = "Instantly executes a fully charged strike, dealing triple melee damage (without using mana you can hold RT to charge your weapon).";
                        data.ManaCost = 35;
                        data.StrengthRequirement = 10;
                        data.AgilityRequirement = 10;
                        data.IntelligenceRequirement = 10;
                        break;
                    case Abilities.Boomerang:
                        data.Name = "Boomerang";
                        data.Text = "Throws your weapon striking enemies once on throw and once on return, dealing melee damage.";
                        data.ManaCost = 25;
                        data.StrengthRequirement = 12;
                        data.AgilityRequirement = 10;
                        data.IntelligenceRequirement = 10;
                        break;
                    case Abilities.Slam:
                        data.Name = "Slam";
                        data.Text = "Gathers force and then slams the ground, causing shockwaves that damage enemies based on your strength.";
                        data.ManaCost = 50;
                        data.StrengthRequirement = 15;
                        data.AgilityRequirement = 10;
                        data.IntelligenceRequirement = 10;
                        break;
                    case Abilities.Heal:
                        data.Name = "Healing light";
                        // The text is built from HealingLight's constants when this runs, so the
                        // description keeps their current values.
                        data.Text = "Makes you glow with an aura that will heal anyone nearby for "+Tiles.HealingLight.HEAL_PER_SECOND+" health per second for "+Tiles.HealingLight.HEALING_SECONDS+" seconds.";
                        data.ManaCost = 65;
                        data.StrengthRequirement = 16;
                        data.AgilityRequirement = 10;
                        data.IntelligenceRequirement = 14;
                        break;
                    case Abilities.Leap:
                        data.Name = "Brutal leap";
                        data.Text = "Quickly leaps towards your aim, damage based on strength and agility. While you leap you are invulnerable from enemy attacks.";
                        data.ManaCost = 30;
                        data.StrengthRequirement = 14;
                        data.AgilityRequirement = 14;
                        data.IntelligenceRequirement = 10;
                        break;
                    case Abilities.Whirlwind:
                        data.Name = "Whirlwind";
                        data.Text = "Spins your weapon rapidly, hitting nearby enemies for double melee damage. Agility increases weapon spins.";
                        data.ManaCost = 40;
                        data.StrengthRequirement = 10;
                        data.AgilityRequirement = 16;
                        data.IntelligenceRequirement = 10;
                        break;
                    case Abilities.Fireball:
                        data.Name = "Fireball";
                        data.Text = "The fireball can pierce through multiple enemies, pushing them away.";
                        data.ManaCost = 10;
                        data.StrengthRequirement = 10;
                        data.AgilityRequirement = 10;
                        data.IntelligenceRequirement = 12;
                        break;
                    case Abilities.SummonBrightlings:
                        data.Name = "Summon brightlings";
                        data.Text = "Amount summoned based on intelligence. Burn enemies, also increase your perception by +50 %.";
                        data.ManaCost = 50;
                        data.StrengthRequirement = 10;
                        data.AgilityRequirement = 10;
                        data.IntelligenceRequirement = 14;
                        break;
                    case Abilities.Lighting:
                        data.Name = "Lighting";
                        data.Text = "Strikes your enemies with an instant lighting strike, from your staff.";
                        data.ManaCost = 20;
                        data.StrengthRequirement = 10;
                        data.AgilityRequirement = 10;
                        data.IntelligenceRequirement = 15;
                        break;
                    case Abilities.LightingShield:
                        data.Name = "Lighting shield";
                        data.Text = "Creates a double layered lighting shield around you, electrecuting any enemies that come close enough.";
                        data.ManaCost = 40;
                        data.StrengthRequirement = 10;
                        data.AgilityRequirement = 10;
                        data.IntelligenceRequirement = 16;
                        break;
                    case Abilities.ChainLighting:
                        data.Name = "Chain lighting";
                        data.Text = "Strikes your enemies with an instant lighting strike that will leap towards nearby enemies.";
                        data.ManaCost = 30;
                        data.StrengthRequirement = 10;
                        data.AgilityRequirement = 10;
                        data.IntelligenceRequirement = 18;
                        break;
                    case Abilities.LightFantastic:
                        data.Name = "Light fantastic";
                        data.Text = "Causes a stream of light to emerge from your staff. As long as you hold the ability button and have mana, the stream will continue.";
                        data.ManaCost = 5;
                        data.StrengthRequirement = 10;
                        data.AgilityRequirement = 10;
                        data.IntelligenceRequirement = 20;
                        break;
                    default:
                        data.Name = "No ability";
                        data.Text = "";
                        data.ManaCost = 0;
                        data.StrengthRequirement = 0;
                        data.AgilityRequirement = 0;
                        data.IntelligenceRequirement = 0;
                        break;
                }
                abilities[i] = data;
            }
        }

        public AbilityData GetAbility(Abilities index)
        {
            // Indexes by the enum's integer value; values 13 or higher throw
            // IndexOutOfRangeException.
            return abilities[(int)index];
        }
        #endregion
        #endregion
    }
}
