/*
 * Runs one battle session. The constructor builds the scenery, one Player for each joined profile,
 * and a split-screen building view, shop, border set and GUI panel for each player. Each frame,
 * Update starts the next wave once no enemies are left or queued, or instead starts a shopping
 * break after certain waves. It also frames the camera, applies screen shake, eases the brightness
 * and checks for pause. The timers report back through OnTimerSignal: the spawn timer draws
 * enemies from the WaveEnemies counts, and the next-wave timer ends the break. The per-player
 * arrays are all indexed by the compact player number kept in playerNumbers. Particles and
 * floating objects are pooled in queues for reuse.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Linq;
using TheDefender2.Tiles;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;
using TheDefender2.GameData;

namespace TheDefender2.Scenes
{
    /// <summary>
    /// Implements Timeable so that spawnTimer and nextWaveTimer, which are created with this scene
    /// as their listener, call back into OnTimerSignal.
    /// </summary>
    public class BattleScene : Scene, Timeable
    {
        /// <summary>
        /// These banners are placed around the screen centre in the constructor. waveNumberFirst
        /// and waveNumberSecond show the digits of the one-based wave number.
        /// </summary>
        private WaveText waveText;
        private WaveText bossText;
        private WaveText waveNumberFirst;
        private WaveText waveNumberSecond;

        /// <summary>
        /// Frames since the current wave began. Update adds one every frame and NextWave resets it
        /// to zero.
        /// </summary>
        private int waveTime;
        /// <summary>
        /// Zero-based wave index, so index 0 is shown as wave 1. The constructor starts it one
        /// below the first wave to play, so NextWave's increment lands on that wave.
        /// </summary>
        private int wave;

        /// <summary>
        /// Stays true while any waveEnemies entry is non-zero. Update will not begin another wave
        /// until this is false and no Enemy entities remain.
        /// </summary>
        private bool moreEnemies;
        /// <summary>
        /// Remaining spawns for each enemy kind, indexed by the Enemies value cast to int. The 16
        /// slots match the two loops in OnTimerSignal.
        /// </summary>
        private int[] waveEnemies = new int[16];

        /// <summary>
        /// spawnTimer repeats every 5 frames. nextWaveTimer is started once per break, by
        /// LeaveShop.
        /// </summary>
        private Timer spawnTimer;
        private Timer nextWaveTimer;

        /// <summary>
        /// Vertical camera shake amplitude in pixels. Update offsets the view by it with a sign
        /// that flips every frame, and lowers it by one per frame until it reaches zero.
        /// </summary>
        private float shake;
        private int shakeChange = 1;

        /// <summary>
        /// These arrays hold one entry per player and are indexed by player number (0 to
        /// Players-1), not by PlayerIndex.
        /// </summary>
        private View[] buildingViews;
        private Tile[] buildingInstructions;
        private Player[] players;
        private Shop[] shops;
        /// <summary>
        /// Where each player's next building placement starts. It begins at the centre of that
        /// player's building view and is updated by LeaveBuildingMode.
        /// </summary>
        private Vector2[] finishedBuildingSpot;

        private WaveText shoppingTime;
        private Timer shoppingTimeTimer;
        /// <summary>
        /// Set by ShoppingTime or EnterShop and cleared when nextWaveTimer fires. While it is set,
        /// Update checks whether to leave the shop instead of starting waves.
        /// </summary>
        private bool shopping;



        /// <summary>
        /// Starting tier. The first wave played has index StartState*10; for example, StartState 2
        /// starts at index 20, shown as wave 21.
        /// </summary>
        private int startState;

        /// <summary>
        /// The setter recolours every Background with the fourth power of the factor, so the sky
        /// darkens faster than the factor itself: at 0.8 each channel becomes about 0.41. It then
        /// resets each BrightnessObject's Blending from its RealBlending.
        /// </summary>
        public float BrightnessFactor
        {
            get
            {
                return brightnessFactor;
            }
            private set
            {
                // The field is stored before the loops because the loops read the new value back
                // through the getter.
                brightnessFactor = value;
                foreach (Background background in GetEntities(typeof(Background)))
                {
                    float backgroundBrightness = (float)Math.Pow(BrightnessFactor, 4);
                    background.Blending = new Color(backgroundBrightness, backgroundBrightness, backgroundBrightness);
                }

                foreach (BrightnessObject brightnessObject in GetEntities(typeof(BrightnessObject)))
                {
                    brightnessObject.Blending = brightnessObject.RealBlending;
                }
            }
        }
        /// <summary>
        /// Target brightness. Update moves BrightnessFactor toward it by 0.01 per frame, and
        /// NextWave sets it to 1 - wave/100, so index 25 gives 0.75.
        /// </summary>
        public float BrightnessFactorGoto
        {
            get
            {
                return brightnessFactorGoto;
            }
            set
            {
                brightnessFactorGoto = value;
            }
        }

        public int WaveTime
        {
            get
            {
                return waveTime;
            }
            private set
            {
                waveTime = value;
            }
        }

        public int Wave
        {
            get
            {
                return wave;
            }
            private set
            {
                wave = value;
            }
        }

        /// <summary>
        /// The getter hands out the live array, so callers that change its entries change the
        /// counts OnTimerSignal spawns from.
        /// </summary>
        public int[] WaveEnemies
        {
            get
            {
                return waveEnemies;
            }
            set
            {
                waveEnemies = value;
            }
        }

        /// <summary>
        /// Any caller can raise the shake; Update decays it on its own by one per frame.
        /// </summary>
        public float Shake
        {
            get
            {
                return shake;
            }
            set
            {
                shake = value;
            }
        }

        public View[] BuildingViews
        {
            get
            {
                return buildingViews;
            }
            private set
            {
                buildingViews = value;
            }
        }

        public Shop[] Shops
        {
            get
            {
                return shops;
            }
            private set
            {
                shops = value;
            }
        }

        /// <summary>
        /// Indexes by the PlayerIndex value, while shops is filled in player-number order. The two
        /// match when the joined profiles hold the lowest indices, for example players One and Two.
        /// </summary>
        public Shop GetShop(PlayerIndex index)
        {
            return shops[(int)index];
        }

        public bool Shopping
        {
            get
            {
                return shopping;
            }
            private set
            {
                shopping = value;
            }
        }

        public int StartState
        {
            get
            {
                return startState;
            }
            private set
            {
                startState = value;
            }
        }

        private PauseScreen pauseScreen;
        private BrightnessObject church;
        /// <summary>
        /// Camera target while LookAtPlayers is false. It is drawn at depth 2000 and is not made
        /// transparent during the shopping freeze.
        /// </summary>
        public BrightnessObject Church
        {
            get
            {
                return church;
            }
            private set
            {
                church = value;
            }
        }

        /// <summary>
        /// When false, Update pans the view toward the church instead of framing the living
        /// players.
        /// </summary>
        private bool lookAtPlayers = true;
        public bool LookAtPlayers
        {
            get
            {
                return lookAtPlayers;
            }
            set
            {
                lookAtPlayers = value;
            }
        }

        /// <summary>
        /// Released particles and floating objects wait here first-in first-out until
        /// CreateParticle or CreateFloating reuses them.
        /// </summary>
        private Queue<Particle> deadParticles = new Queue<Particle>();
        private Queue<Floating> deadFloating = new Queue<Floating>();

        /// <summary>
        /// Y coordinate of the ground, 600 pixels above the bottom of the scene. Most scenery and
        /// spawn heights are offsets from it.
        /// </summary>
        public readonly int GROUND_LEVEL;

        private float brightnessFactor = 1.0f;
        private float brightnessFactorGoto = 1.0f;


        public BattleScene(GameEngine engine, int width, int height, int startState) : base(engine, width, height)
        {
            // Set first because the church, scenery, trees and players below are all positioned
            // relative to it.
            this.GROUND_LEVEL = Height - 600;

            pauseScreen = new PauseScreen(this);

            Church = new BrightnessObject(this, new Vector2(3325, GROUND_LEVEL - 1460));
            Church.Sprite = SpriteLibrary.Get("Church");
            Church.DepthValue = 2000;
            Church.TransparentOnFreeze = false;

            StartState = startState;

            // One below the first wave to play: StartState 0 gives -1, so the first NextWave
            // reaches 0, and StartState 3 gives 29.
            wave = StartState * 10 - 1;



            // Each entity takes this scene in its constructor and is later found through
            // GetEntities. The locals only serve to set properties, which is why cloud and tree
            // are reassigned freely.
            Background background = new Background(this, "Sky");
            Grass grass = new Grass(this);

            Moon moon = new Moon(this, new Vector2(3000, GROUND_LEVEL - 1900));
            Cloud cloud = new Cloud(this, new Vector2(4000, GROUND_LEVEL - 1750));
            cloud = new Cloud(this, new Vector2(2000, GROUND_LEVEL - 2550));
            cloud.FrameIndex = 1;
            cloud = new Cloud(this, new Vector2(0, GROUND_LEVEL - 2050));
            cloud.FrameIndex = 2;

            for (int i = 0; i < 5; i++)
            {
                // Five butterflies at a random x across the scene width and between 40 and 439
                // pixels above the ground.
                Butterfly butterfly = new Butterfly(this, new Vector2(GameEngine.Random.Next(Width), GROUND_LEVEL - 40 - GameEngine.Random.Next(400)));
            }

            Tree tree = new Tree(this, new Vector2(150, GROUND_LEVEL + 3));
            tree = new Tree(this, new Vector2(788, GROUND_LEVEL + 4));
            tree = new Tree(this, new Vector2(966, GROUND_LEVEL + 1));
            tree = new Tree(this, new Vector2(2107, GROUND_LEVEL - 1));
            tree = new Tree(this, new Vector2(3232, GROUND_LEVEL - 4));
            tree = new Tree(this, new Vector2(3408, GROUND_LEVEL));
            tree = new Tree(this, new Vector2(4263, GROUND_LEVEL + 3));
            tree = new Tree(this, new Vector2(4998, GROUND_LEVEL + 4));

            Vector2 centerScreen = new Vector2(View.Width / 2, View.Height / 2);
            bossText = new WaveText(this, centerScreen, "BossTexts");
            // The offsets are scaled by bossText.Scale so the spacing keeps pace with the banner
            // size: the word sits 75 units left of centre and the digits 100 and 160 units right.
            waveText = new WaveText(this, centerScreen - new Vector2(75, 0) * bossText.Scale, "Wave");
            waveNumberFirst = new WaveText(this, centerScreen + new Vector2(100, 0) * bossText.Scale, "WaveNumbers");
            waveNumberSecond = new WaveText(this, centerScreen + new Vector2(160, 0) * bossText.Scale, "WaveNumbers");

            shoppingTime = new WaveText(this, centerScreen, "ShoppingTime");

            // Not started here; LeaveShop starts it when a shopping break ends.
            nextWaveTimer = new Timer(this, this);



            //Add players

            int playersMade = 0;
            // The loop scans all four PlayerIndex slots but fills players compactly, so
            // playersMade becomes the player number. With profiles at One and Three, they become
            // players[0] and players[1]. The array length assumes exactly GameEngine.Players
            // profiles are non-null.
            players = new Player[GameEngine.Players];
            for (int i = 0; i < 4; i++)
            {
                PlayerInfo playerInfo = GameEngine.GetPlayerInfo((PlayerIndex)i);

                if (playerInfo != null)
                {
                    // The spawn x grows with the PlayerIndex: One starts at Width/2 + 200 and Four
                    // at Width/2 + 500.
                    players[playersMade++] = new Player(this,
                        new Vector2(Width / 2 + (i + 2) * 100, GROUND_LEVEL),
                        (PlayerIndex)i);

                    playerNumbers.Add(players[playersMade - 1], playersMade - 1);
                }
            }

            // Cursors stay hidden until a shop or building mode needs them.
            foreach (Cursor cursor in GetEntities(typeof(Cursor)))
            {
                cursor.Visible = false;
            }

            //Create the views (and a rectangle to represent the outline of the building tiles)
            buildingViews = new View[GameEngine.Players];
            buildingInstructions = new Tile[GameEngine.Players];
            // Split-screen layout: one player gets the full view and two get side-by-side halves.
            // Three get a full-height left half plus two quarter panes stacked on the right, and
            // four get quadrants.
            switch (GameEngine.Players)
            {
                case 1:
                    buildingViews[0] = new View(this, new Rectangle(0, 0, GameEngine.DefaultView.Width, GameEngine.DefaultView.Height));
                    break;
                case 2:
                    buildingViews[0] = new View(this, new Rectangle(0, 0, GameEngine.DefaultView.Width / 2, GameEngine.DefaultView.Height));
                    buildingViews[1] = new View(this, new Rectangle(buildingViews[0].Width, 0, GameEngine.DefaultView.Width / 2, GameEngine.DefaultView.Height));
                    break;
                case 3:
                    buildingViews[0] = new View(this, new Rectangle(0, 0, GameEngine.DefaultView.Width / 2, GameEngine.DefaultView.Height));
                    buildingViews[1] = new View(this, new Rectangle(buildingViews[0].Width, 0, GameEngine.DefaultView.Width / 2, GameEngine.DefaultView.Height / 2));
                    buildingViews[2] = new View(this, new Rectangle(
                        buildingViews[1].Width, buildingViews[1].Height,
                        GameEngine.DefaultView.Width / 2, GameEngine.DefaultView.Height / 2));
                    break;
                case 4:
                    buildingViews[0] = new View(this, new Rectangle(0, 0, GameEngine.DefaultView.Width / 2, GameEngine.DefaultView.Height / 2));
                    buildingViews[1] = new View(this, new Rectangle(buildingViews[0].Width, 0, GameEngine.DefaultView.Width / 2, GameEngine.DefaultView.Height / 2));
                    buildingViews[2] = new View(this, new Rectangle(0, buildingViews[1].Height, GameEngine.DefaultView.Width / 2, GameEngine.DefaultView.Height / 2));
                    buildingViews[3] = new View(this, new Rectangle(
                        buildingViews[2].Width, buildingViews[2].Height,
                        GameEngine.DefaultView.Width / 2, GameEngine.DefaultView.Height / 2));
                    break;
            }

            shops = new Shop[GameEngine.Players];

            finishedBuildingSpot = new Vector2[GameEngine.Players];

            Rectangle safeArea = View.SafeArea;
            // Left edge of a shop, centred on the safe area and scaled from a 400-high layout.
            // With safe height 800 and centre 640, the integer part is 450, so x2 = 190 and x =
            // 640 - 450*8/7 ≈ 125.7.
            float x = safeArea.Center.X - 450 * View.SafeArea.Height / 2 / 400 * (float)8 / 7;
            float x2 = safeArea.Center.X - 450 * View.SafeArea.Height / 2 / 400;
            // These calls must come in player-number order because CreateShop fills the next slot
            // via shopCounter. The last two arguments are the shop's columns and rows.
            switch (GameEngine.Players)
            {
                case 1:
                    CreateShop(x, View.SafeArea.Top, 2, 2);
                    break;
                case 2:
                    CreateShop(x, View.SafeArea.Top, 1, 2);
                    CreateShop(View.SafeArea.Center.X, View.SafeArea.Top, 1, 2);
                    break;
                case 3:
                    CreateShop(x, View.SafeArea.Top, 1, 2);
                    CreateShop(View.SafeArea.Center.X, View.SafeArea.Top, 1, 1);
                    CreateShop(View.SafeArea.Center.X, View.SafeArea.Center.Y, 1, 1);
                    break;
                case 4:
                    CreateShop(x2, View.SafeArea.Top, 1, 1);
                    CreateShop(View.SafeArea.Center.X, View.SafeArea.Top, 1, 1);
                    CreateShop(x2, View.SafeArea.Center.Y, 1, 1);
                    CreateShop(View.SafeArea.Center.X, View.SafeArea.Center.Y, 1, 1);
                    break;
            }

            for (int i = 0; i < GameEngine.Players; i++)
            {
                buildingViews[i].CenterLocation = players[i].Position;
                buildingViews[i].Visible = false;
                // The cursor array is indexed by PlayerIndex, and each cursor is limited to its
                // player's building-view rectangle.
                cursors[(int)players[i].Index].Bounds = buildingViews[i].Bounds;
                // Zoom follows the shop scale: scale 1 gives 0.75 with one player and 0.375 in
                // split screen.
                buildingViews[i].Zoom = shops[i].Scale.X * 0.75f;
                if (GameEngine.Players > 1) { buildingViews[i].Zoom *= 0.5f; }

                // The instructions sit 25 pixels inside the pane's top-left corner, pushed inward
                // to the safe area when the pane starts outside it.
                buildingInstructions[i] = new Tile(this, new Vector2(
                    Math.Max(buildingViews[i].X, View.SafeArea.Left) + 25,
                    Math.Max(buildingViews[i].Y, View.SafeArea.Top) + 25));
                buildingInstructions[i].Sprite = SpriteLibrary.Get("BuildingInstructions");
                buildingInstructions[i].DepthValue = 100;
                buildingInstructions[i].Scale = new Vector2(0.5f);
                buildingInstructions[i].InterfaceItem = true;
                buildingInstructions[i].Visible = false;

                finishedBuildingSpot[i] = buildingViews[i].CenterLocation;

                //Place a GUI for each player right next to the view. With a width that is equally divided
                float distance = View.SafeArea.Width / 1200f;
                Vector2 corner = new Vector2(Math.Max(25 * distance, View.SafeArea.Left), View.SafeArea.Top + 55 * distance);
                // The width between the margins is shared equally. With View.Width 1280, corner.X
                // 40 and two players, each slot is 600 wide and the panel is 600 - 50*distance.
                float guiWidth = (View.Width - corner.X * 2) / (float)GameEngine.Players;
                PlayerGUI gui = new PlayerGUI(this, new Vector2(corner.X + guiWidth * i, corner.Y), players[i], guiWidth - 50 * distance);
                gui.Scale = new Vector2(distance);
            }
            spawnTimer = new Timer(this, this);
            spawnTimer.Loop = true;
            spawnTimer.Start(5); //Every 5 frames, check if an enemy is to be spawned

            shoppingTimeTimer = new Timer(this);
            // This timer notifies through its Alarm event rather than through OnTimerSignal, and
            // it opens the shopping break.
            shoppingTimeTimer.Alarm += delegate { ShoppingTime(); };

            // The scene starts dark while the target stays at 1. Update waits for the brightness
            // to reach the target before the first wave (about 100 frames), unless a non-zero
            // StartState skips that wait.
            BrightnessFactor = 0;

            //Create the borders
            for (int i = 0; i < GameEngine.Players; i++)
            {
                // Four borders per pane: 0 left, 1 right, 2 top, 3 bottom. The side borders are
                // rotated a quarter turn and stretched by pane height over frame width; the top
                // and bottom are stretched by pane width over frame height.
                for (int j = 0; j < 4; j++)
                {
                    Border border = new Border(this, Vector2.Zero, shops[i]);
                    border.Sprite = SpriteLibrary.Get("Border");
                    // Tinted with the owning player's colour at half opacity, and tied to that
                    // player's shop.
                    border.Blending = GameEngine.GetColor(players[i].Index);
                    border.Alpha = 0.5f;
                    switch (j)
                    {
                        case 0:
                            border.Position = new Vector2(buildingViews[i].X, buildingViews[i].Y);
                            border.Scale = new Vector2((float)buildingViews[i].Height / border.Sprite.FrameWidth, border.Scale.Y);
                            border.SpriteEffect = SpriteEffects.FlipVertically;
                            border.Angle = MathHelper.PiOver2;
                            break;
                        case 1:
                            border.Position = new Vector2(
                                buildingViews[i].X + buildingViews[i].Width, buildingViews[i].Y);
                            border.Scale = new Vector2((float)buildingViews[i].Height / border.Sprite.FrameWidth, border.Scale.Y);
                            border.Angle = MathHelper.PiOver2;
                            break;
                        case 2:
                            border.Position = new Vector2(buildingViews[i].X, buildingViews[i].Y);
                            border.Scale = new Vector2((float)buildingViews[i].Width / border.Sprite.FrameHeight, border.Scale.Y);
                            break;
                        case 3:
                            border.Position = new Vector2(buildingViews[i].X,
                                buildingViews[i].Y + buildingViews[i].Height);
                            border.Scale = new Vector2((float)buildingViews[i].Width / border.Sprite.FrameHeight, border.Scale.Y);
                            border.SpriteEffect = SpriteEffects.FlipVertically;
                            break;
                    }
                }
            }

            new WaveCounter(this);


            View.PanSpeed = 50;
            // InstantJump makes the first framed update snap the camera; Update clears it after
            // that.
            View.InstantJump = true;

            // The screen starts fully black and fades toward transparent.
            Overlay.Alpha = 1;
            Overlay.Blending = Color.Black;
            Overlay.GotoAlpha = 0;
        }

        /// <summary>
        /// Fills shops in call order via shopCounter, so buildingViews and players must already
        /// exist at that index.
        /// </summary>
        private void CreateShop(float x, float y, int columns, int rows)
        {
            shops[shopCounter] = new Shop(this, new Vector2(x, y), players[shopCounter], buildingViews[shopCounter].Bounds, columns, rows);
            shopCounter++;
        }
        private int shopCounter;

        /// <summary>
        /// Maps each Player to its compact number, the index into every per-player array.
        /// </summary>
        private Dictionary<Player, int> playerNumbers = new Dictionary<Player, int>();

        public override void Update(GameTime gameTime)
        {
            // Waves only advance outside shopping and while no GameOverController exists;
            // otherwise Update checks whether every shop is done.
            if (!shopping && GetEntities(typeof(GameOverController)).FirstOrDefault() == null)
            {
                // A new step needs no queued spawns, no live enemies and an index below 49, so 49
                // (shown 50) is the last wave. Brightness must also have settled, except on the
                // first wave of a non-zero start, and no shopping break may be pending.
                if (!moreEnemies && GetEntities(typeof(Enemy)).Count == 0
                    && wave < 49
                    && (BrightnessFactor == BrightnessFactorGoto || (StartState > 0 && wave == StartState * 10 - 1))
                    && !shoppingTimeTimer.IsRunning)
                {
                    // A break follows indices 2, 5 and 8 of every ten (shown waves 3, 6 and 9). It
                    // also comes before the first wave of a non-zero start: StartState 2 breaks at
                    // index 19 before wave 20.
                    if ((wave >= 0 && (wave % 10 == 2 || wave % 10 == 5 || wave % 10 == 8))
                        || (startState > 0 && wave == startState * 10 - 1))
                    {
                        // After 60 frames the Alarm handler calls ShoppingTime.
                        shoppingTimeTimer.Start(60);
                    }
                    else
                    {
                        NextWave();
                    }
                }
            }
            else
            {
                //We're pressed on the upgradingbutton. See if the shops are all True
                if (shops[0].GotoAlpha == 1)
                {
                    // Leaves only once every shop reports FinishedShopping; one unfinished player
                    // keeps everyone in the shop.
                    bool leaveShop = true;
                    foreach (Shop shop in shops)
                    {
                        if (!shop.FinishedShopping)
                        {
                            leaveShop = false;
                            break;
                        }
                    }

                    if (leaveShop)
                    {
                        LeaveShop();
                    }
                }
            }

            // Counts frames in every state, including shopping breaks.
            waveTime++;

            #region View stuff
            // Only enabled players are framed; with none enabled and LookAtPlayers set, the camera
            // keeps its last target.
            int playersAlive = (from p in GetEntities(typeof(Player)) where p.Enabled select p).Count();
            if (playersAlive > 0 && LookAtPlayers)
            {
                // The bounds start inverted so the first player sets them.
                float minX = Width, maxX = 0, minY = GROUND_LEVEL + 60, maxY = 0;

                foreach (Player player in from p in GetEntities(typeof(Player)) where p.Enabled select p)
                {
                    // Each player adds a 1024 by 768 box around itself. The top is forced to at
                    // least GROUND_LEVEL - 490, and the bottom is capped at 60 below the ground.
                    minX = Math.Min(minX, player.Position.X - 512);
                    maxX = Math.Max(maxX, player.Position.X + 512);
                    minY = Math.Min(minY, player.Position.Y - 384);
                    minY = Math.Min(GROUND_LEVEL + 60 - 550, minY);
                    maxY = Math.Min(GROUND_LEVEL + 60, Math.Max(maxY, player.Position.Y + 384));
                }

                // The top is raised by the space the first GUI panel takes, divided by zoom to
                // turn screen pixels into world units, so players are not hidden under the GUI.
                minY -= (GetEntities<PlayerGUI>().First().BoundingBox.Bottom + GetEntities<PlayerGUI>().First().BoundingBox.Height) / View.Zoom;
                // The bottom is lowered by half the margin outside the safe area, again in world
                // units.
                maxY += (View.Height - View.SafeArea.Height) / 2 / View.Zoom;

                // The box is clipped to the scene, grown to at least 1024 by 768 and shifted back
                // inside. A player at x 100 gives minX -412, which the clip turns into X 0.
                Rectangle howItShouldLook = HelpFunctions.Intersection(new Rectangle((int)minX, (int)minY, (int)(maxX - minX), (int)(maxY - minY)), new Rectangle(0, 0, Width, Height));
                howItShouldLook.Width = Math.Max(howItShouldLook.Width, 1024);
                howItShouldLook.Height = Math.Max(howItShouldLook.Height, 768);

                howItShouldLook.X = MathHelper.Clamp(howItShouldLook.X, 0, Width - howItShouldLook.Width);
                howItShouldLook.Y = MathHelper.Clamp(howItShouldLook.Y, 0, Height - howItShouldLook.Height);

                View.GotoArea = howItShouldLook;

                View.Update(gameTime);
                View.InstantJump = false;
            }
            else if (!LookAtPlayers)
            {
                // The area steps toward the church by PanSpeed per frame on each axis, using a
                // fixed size of the church frame width plus 400 by 1000.
                View.GotoArea = new Rectangle(
                    (int)HelpFunctions.MoveTowards(View.GotoArea.X, Church.Position.X - 200, View.PanSpeed),
                    (int)HelpFunctions.MoveTowards(View.GotoArea.Y, GROUND_LEVEL - 740 - 200, View.PanSpeed), Church.Sprite.FrameWidth + 400, 1000);
                View.Update(gameTime);
            }

            // The shake offset is applied after View.Update, so it shifts the camera the player
            // sees without changing the framing target.
            View.Location += new Vector2(0, Shake * shakeChange);
            if (Shake > 0)
            {
                Shake = Math.Max(0, Shake - 1);
                shakeChange *= -1;

                foreach (Player player in players)
                {
                    player.UpdateRumble();
                }
            }

            #endregion

            base.Update(gameTime);

            // Runs after base.Update so each building view centres on its placeable's virtual
            // mouse as that mouse stands after this frame's update.
            foreach (View view in buildingViews)
            {
                if (view.Follow != null)
                {
                    view.CenterLocation = view.Follow.VirtualMouse.Position;
                }
            }

            if (BrightnessFactor != BrightnessFactorGoto)
            {
                // Eases the brightness toward the target by 0.01 per frame through the property,
                // so the scenery recolours on every step.
                BrightnessFactor = HelpFunctions.PointVariableTowardsVariable(BrightnessFactor, brightnessFactorGoto, 0.01f);
            }
            #region Pausing

            // Hidden by default each frame and shown again below if any player triggers a pause.
            // The first such player ends the loop.
            pauseScreen.Visible = false;
            foreach (Player player in players)
            {
                // Every player's gamepad is checked, so any one disconnected controller pauses the
                // game for all.
                if (!Game.IsActive || !GamePad.GetState(player.Index).IsConnected
                    || this.GameEngine.Input.Get(Input.Pause, InputState.Pressed, player.Index)) //Pause when the game loses focus, the controller is disconnected or pause is pressed
                {
                    foreach (Player player2 in GetEntities(typeof(Player)))
                    {
                        player2.ResetRumble();
                    }
                    pauseScreen.Visible = true;
                    GameEngine.Paused = true;
                    break;
                }
            }


            #endregion
        }

        /// <summary>
        /// Advances the wave index, loads its enemy counts, records the best progress, shows the
        /// banner, pays bonuses and sets brightness and music.
        /// </summary>
        private void NextWave()
        {
            wave++;

            // Trial mode skips one extra wave below index 9: starting from 0, the indices go 2, 4,
            // 6, 8, then 9 because 9 is no longer below 9.
            if (Guide.IsTrialMode && wave != 0 && wave < 9) { wave++; }

            // Cloned so the decrements in OnTimerSignal act on this copy, not on the array held by
            // the wave data.
            waveEnemies = (int[])GameEngine.GetWave(wave).EnemyCount.Clone();

            // Each player's profile keeps the highest index reached for the current difficulty;
            // other difficulties are not recorded.
            foreach (Player player in GetEntities(typeof(Player)))
            {
                if (GameEngine.Difficulty == Difficulties.Normal)
                {
                    GameEngine.GetPlayerInfo(player.Index).WaveMaxNormal = Math.Max(wave, GameEngine.GetPlayerInfo(player.Index).WaveMaxNormal);
                }
                else if (GameEngine.Difficulty == Difficulties.Hard)
                {
                    GameEngine.GetPlayerInfo(player.Index).WaveMaxHard = Math.Max(wave, GameEngine.GetPlayerInfo(player.Index).WaveMaxHard);
                }
                else if (GameEngine.Difficulty == Difficulties.Impossible)
                {
                    GameEngine.GetPlayerInfo(player.Index).WaveMaxImpossible = Math.Max(wave, GameEngine.GetPlayerInfo(player.Index).WaveMaxImpossible);
                }
            }

            // Every tenth shown wave is a boss wave (index 9, 19 and so on). The boss banner frame
            // is (wave - 9)/10, so index 19 shows frame 1.
            if ((wave + 1) % 10 == 0)
            {
                //It's the boss!
                bossText.FrameIndex = (wave - 9) / 10;
                bossText.Show();
            }
            else
            {
                waveText.Show();
                // Digits of the shown number: index 13 shows 14, giving digits 1 and 4. Index 4
                // shows 5, which has no tens digit, so the 5 goes in the first slot alone.
                int firstDigit = (int)Math.Floor(((wave + 1) / (float)10));
                int secondDigit = (wave + 1) % 10;
                if (firstDigit > 0)
                {
                    waveNumberFirst.FrameIndex = firstDigit;
                    waveNumberFirst.Show();

                    waveNumberSecond.FrameIndex = secondDigit;
                    waveNumberSecond.Show();
                }
                else
                {
                    waveNumberFirst.FrameIndex = secondDigit;
                    waveNumberFirst.Show();
                }

                int extraMoney = 0;
                // The halfway bonus is paid on shown waves 5, 15, 25 and so on.
                if ((wave + 1) % 10 == 5)
                {
                    extraMoney = Balance.INITIAL_SURVIVAL_BONUS;
                    waveText.BonusText = "Half way bonus +$" + extraMoney;
                }
                else if (wave != StartState * 10 || wave == 0)
                {
                    waveText.BonusText = "";
                }

                // In trial mode every wave after the first adds a note and 350 extra, on a new
                // line if a bonus line is already there.
                if (Guide.IsTrialMode && wave != 0)
                {
                    if (waveText.BonusText != "")
                    {
                        waveText.BonusText += "\n";
                    }
                    waveText.BonusText += "(DEMO) Skipped a wave to get quicker to action\n(+$350 for skipped wave)";
                    extraMoney += 350;
                }

                if (extraMoney > 0)
                {
                    // Every Player entity gets the same amount, and the money sound plays once.
                    foreach (Player player in GetEntities(typeof(Player)))
                    {
                        player.Money += extraMoney;
                    }
                    AudioPlayer.PlaySound("Money");
                }
            }

            WaveTime = 0;
            moreEnemies = true;

            // Brightness falls by 0.01 per wave, so index 49 aims for 0.51.
            BrightnessFactorGoto = 1f - wave / 100f;

            // Boss waves fade the music out instead of switching to the battle track.
            if (wave % 10 == 9)
            {
                //It's the boss!
                AudioPlayer.FadeOutMusic();
            }
            else
            {
                AudioPlayer.ChangeMusic("Battle");
            }
        }

        public void OnTimerSignal(Timer timer)
        {
            if (timer == spawnTimer)
            {
                // Spawning waits until the wave banner has fully faded and is not fading back in.
                if (waveText.Alpha <= 0 && waveText.AlphaGoto == 0)
                {
                    //Random generation of enemies
                    for (int i = 0; i < 16; i++)
                    {
                        // Every 5 frames, each kind with spawns left is rolled once against its
                        // SpawnChance, so at most one of each kind appears per tick.
                        if (WaveEnemies[i] > 0 && GameEngine.Random.NextDouble() < GameEngine.GetEnemy((Enemies)i).SpawnChance)
                        {
                            Type toSpawn = GameEngine.GetEnemy((Enemies)i).Type;
                            Vector2 position;
                            // In single player the first four waves (index 3 or less) spawn only
                            // from the left. Otherwise Next(2) picks x = -200 or Width + 200, and
                            // y lies between Height - 599 and Height - 100.
                            if (GameEngine.Players == 1 && Wave <= 3)
                            {
                                position = new Vector2(-200, Height - 100 - GameEngine.Random.Next(500));
                            }
                            else
                            {
                                position = new Vector2(-200 + GameEngine.Random.Next(2) * (Width + 400), Height - 100 - GameEngine.Random.Next(500));
                            }

                            // Each enemy type must have a public constructor taking (BattleScene,
                            // Vector2). GetConstructor returns null when none matches, and calling
                            // Invoke on that null fails.
                            System.Reflection.ConstructorInfo constructor = toSpawn.GetConstructor(new[] { typeof(BattleScene), typeof(Vector2) });
                            constructor.Invoke(new object[] { this, position });
                            WaveEnemies[i]--;
                        }
                    }

                    // Recomputed after spawning so Update can tell when the wave has been fully
                    // released.
                    moreEnemies = false;
                    for (int i = 0; i < 16; i++)
                    {
                        if (WaveEnemies[i] != 0)
                        {
                            moreEnemies = true;
                            break;
                        }
                    }
                }
            }
            else if (timer == nextWaveTimer)
            {
                // Reverses ShoppingTime: visible objects that turn transparent on freeze get their
                // alpha doubled back, and all are enabled again.
                foreach (BrightnessObject brightnessObject in from x in GetEntities(typeof(BrightnessObject)) where x.Visible select x)
                {
                    if (brightnessObject.TransparentOnFreeze) { brightnessObject.Alpha *= 2; }
                    brightnessObject.Enabled = true;
                }
                // Cleared before NextWave so the next Update resumes normal wave checks.
                shopping = false;
                NextWave();
            }
        }

        /// <summary>
        /// Freezes visible BrightnessObjects and halves the alpha of those that turn transparent on
        /// freeze. The later unfreeze picks up the objects that are visible at that time.
        /// </summary>
        private void ShoppingTime()
        {
            shopping = true;

            foreach (BrightnessObject brightnessObject in from x in GetEntities(typeof(BrightnessObject)) where x.Visible select x)
            {
                if (brightnessObject.TransparentOnFreeze) { brightnessObject.Alpha /= 2; }
                brightnessObject.Enabled = false;
            }

            shoppingTime.Show();

            AudioPlayer.FadeOutMusic();
        }

        /// <summary>
        /// Resets every shop's FinishedShopping so Update waits for all players again, and centres
        /// each cursor in its bounds.
        /// </summary>
        public void EnterShop()
        {
            shopping = true;
            Overlay.Alpha = 0;
            Overlay.Blending = Color.Black;
            Overlay.Visible = true;
            foreach (Shop shop in shops)
            {
                shop.FinishedShopping = false;
                shop.Show();
            }
            foreach (Cursor cursor in cursors)
            {
                cursor.Position = HelpFunctions.ToVector2(cursor.Bounds.Center);
            }
            AudioPlayer.ChangeMusic("Shop");
        }

        /// <summary>
        /// Hides the shops and building views, restores the GUI, and after 30 frames nextWaveTimer
        /// makes OnTimerSignal start the next wave.
        /// </summary>
        public void LeaveShop()
        {
            BuildingInfoVisible = false;

            Overlay.Visible = true;
            View.Visible = true;
            foreach (Shop shop in shops) { shop.Hide(); }
            foreach (View view in buildingViews)
            {
                view.Visible = false;
            }
            foreach (PlayerGUI gui in this.GetEntities<PlayerGUI>())
            {
                gui.Visible = true;
            }
            nextWaveTimer.Start(30);
        }

        /// <summary>
        /// Swaps the player's shop for a building view that follows a new placeable at the player's
        /// last building spot.
        /// </summary>
        public void EnterBuildingMode(Player owner, Placeables toBuild, int price)
        {
            int playerNumber = GetPlayerNumber(owner);

            shops[playerNumber].Hide();
            cursors[(int)owner.Index].Visible = false;

            Placeable placeable = null;

            switch (toBuild)
            {
                case Placeables.Castle:
                    // Castles, stairs and eyes hide the building info; archers, cannons and
                    // wizards show it.
                    placeable = new TheDefender2.Tiles.PlaceableObjects.Castle(this, finishedBuildingSpot[playerNumber], owner);
                    BuildingInfoVisible = false;
                    break;
                case Placeables.Stair:
                    placeable = new TheDefender2.Tiles.PlaceableObjects.Stair(this, finishedBuildingSpot[playerNumber], owner);
                    BuildingInfoVisible = false;
                    break;
                case Placeables.WatchfulEye:
                    placeable = new TheDefender2.Tiles.PlaceableObjects.WatchfulEye(this, finishedBuildingSpot[playerNumber], owner);
                    BuildingInfoVisible = false;
                    break;
                case Placeables.Archer:
                    placeable = new TheDefender2.Tiles.PlaceableObjects.Archer(this, finishedBuildingSpot[playerNumber], owner);
                    BuildingInfoVisible = true;
                    break;
                case Placeables.Cannon:
                    placeable = new TheDefender2.Tiles.PlaceableObjects.Cannon(this, finishedBuildingSpot[playerNumber], owner);
                    BuildingInfoVisible = true;
                    break;
                case Placeables.LightingWizard:
                    placeable = new TheDefender2.Tiles.PlaceableObjects.Wizard(this, finishedBuildingSpot[playerNumber], owner);
                    BuildingInfoVisible = true;
                    break;
                default:
                    // Any Placeables value without a case here throws before anything is shown.
                    throw new NotImplementedException();
            }
            placeable.Price = price;
            placeable.VirtualMouse.Position = finishedBuildingSpot[playerNumber];
            // Update then keeps this view centred on the placeable's virtual mouse.
            buildingViews[playerNumber].Follow = placeable;
            buildingViews[playerNumber].Visible = true;

            SetBuildingInstructionsVisible(owner, true);
        }

        public void LeaveBuildingMode(Player owner)
        {
            int playerNumber = GetPlayerNumber(owner);
            // Saves where the placeable's virtual mouse ended so the next building starts there.
            // Follow must already have been set by EnterBuildingMode.
            finishedBuildingSpot[playerNumber] = buildingViews[playerNumber].Follow.VirtualMouse.Position;

            shops[playerNumber].Show();
            BuildingInfoVisible = false;

            SetBuildingInstructionsVisible(owner, false);
        }

        public void SetBuildingInstructionsVisible(Player owner, bool value)
        {
            buildingInstructions[GetPlayerNumber(owner)].Visible = value;
        }

        public void HideBuildingView(Player owner)
        {
            buildingViews[GetPlayerNumber(owner)].Visible = false;
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for a Player that the constructor did
        /// not register.
        /// </summary>
        public int GetPlayerNumber(Player owner)
        {
            return playerNumbers[owner];
        }

        private bool buildingInfoVisible;
        public bool BuildingInfoVisible
        {
            get
            {
                return buildingInfoVisible;
            }
            set
            {
                // True is always accepted. False is ignored while any visible building view
                // follows a living Unit that is still positioning, so one player's change cannot
                // hide the info another player is using.
                bool otherPlayerSetIt = false;
                foreach (View view in buildingViews)
                {
                    if (view.Visible && view.Follow != null && !view.Follow.IsDestroyed
                        && view.Follow is Unit && ((Unit)view.Follow).Positioning)
                    {
                        otherPlayerSetIt = true;
                        break;
                    }
                }

                if (value || (!value && !otherPlayerSetIt))
                {
                    this.buildingInfoVisible = value;
                }
            }
        }

        public override void OnShowScene()
        {
            AudioPlayer.ChangeMusic("Battle");
            base.OnShowScene();
        }

        public override void OnHideScene()
        {
            // CleanUp runs after the base hide logic.
            base.OnHideScene();

            CleanUp();
        }

        /// <summary>
        /// Reuses a pooled particle when one is free; either way SetType configures it for the
        /// requested kind.
        /// </summary>
        public Particle CreateParticle(Vector2 position, ParticleTypes type)
        {
            Particle particle;
            if (deadParticles.Count == 0)
            {
                particle = new Particle(this, position);
            }
            else
            {
                particle = deadParticles.Dequeue();
                particle.Position = position;
            }
            particle.SetType(type);

            return particle;
        }

        public void KillParticle(Particle particle)
        {
            // The caller must stop using the particle, since CreateParticle may hand it out again.
            deadParticles.Enqueue(particle);
        }

        public Floating CreateFloating(Vector2 position)
        {
            Floating floating;
            if (deadFloating.Count == 0)
            {
                floating = new Floating(this, position);
            }
            else
            {
                floating = deadFloating.Dequeue();
                floating.Position = position;
            }
            // Reset prepares new and reused objects alike.
            floating.Reset();

            return floating;
        }

        public void KillFloating(Floating floating)
        {
            // Queued for reuse by CreateFloating.
            deadFloating.Enqueue(floating);
        }

        public override void Draw(GameTime gameTime)
        {
            // Visible building views are drawn first, then base.Draw does the scene's own drawing.
            for (int i = 0; i < GameEngine.Players; i++)
            {
                if (buildingViews[i].Visible)
                {
                    buildingViews[i].Draw(gameTime);
                }
            }
            base.Draw(gameTime);

        }
    }
}
