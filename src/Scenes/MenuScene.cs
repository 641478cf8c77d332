/*
 * Builds and runs the main menu. The constructor lays out the scene: background, player boxes,
 * difficulty and start-wave selectors, instructions, sound controls, story, and four hidden edge
 * "closers" with a get-ready banner. While the menu is idle, each Update rebuilds the player slots
 * from default names and signed-in gamers. It also re-checks which start waves the active players
 * have unlocked. Start() begins a closing animation through the CloseValue property, which Update
 * advances until it calls GameEngine.NewGame. OnShowScene resets all of this so the menu can be
 * shown again.
 */
using System;
using System.Linq;
using TheDefender2.Tiles;
using TheDefender2.Tiles.MainMenu;
using Microsoft.Xna.Framework;
using TheDefender2.Tiles.EnemyObjects;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace TheDefender2.Scenes
{
    public class MenuScene : Scene
    {
        /// <summary>
        /// Four interface tiles that slide in from the left, right, top and bottom edges while the
        /// game is starting. Their positions are recomputed by the CloseValue setter.
        /// </summary>
        private Tile[] closers = new Tile[4];
        /// <summary>
        /// -1 means the menu is idle. From 0 up to 1 it is the progress of the closing animation,
        /// where 0 puts the closers at the screen edges and 1 meets them at the centre.
        /// </summary>
        private float closeValue = -1;
        private Tile getReady;
        /// <summary>
        /// Indexed by PlayerIndex (0 to 3). Their Active flags decide which slots take part in the
        /// game and which high scores unlock start waves.
        /// </summary>
        private PlayerBox[] playerBoxes = new PlayerBox[4];
        /// <summary>
        /// Button i shows sprite frame i, and that frame index is what gets written to
        /// GameEngine.StartState. The array is typed Button but holds StartStateButton instances.
        /// </summary>
        private Button[] startStateButtons = new Button[5];
        private Instructions instructions;

        public MenuScene(GameEngine engine)
            : base(engine, 3000, 3000)
        {
            // Scales the camera so 1600 world units fill the safe-area height. For example, a
            // 720-pixel safe area gives a zoom of 0.45.
            View.Zoom = View.SafeArea.Height / 1600f;
            View.CenterLocation = new Vector2(Width / 2, Height / 2);
            //Background
            Background background = new Background(this, "Menu/NightSky");
            // Takes the larger of the two ratios so the sky covers the whole 3000x3000 scene in
            // both directions, cropping rather than leaving gaps.
            background.Scale = new Vector2(Math.Max((float)Width / (float)background.Sprite.FrameWidth,
                (float)Height / (float)background.Sprite.Texture.Height));
            background.Blending = Color.Gray;
            //Player boxes
            for (int i = 0; i < 4; i++)
            {
                // Stacks the four boxes vertically, 150 units apart, starting 400 above the scene
                // centre.
                playerBoxes[i] = new PlayerBox(this, new Vector2(Width / 2f - 1000, Height / 2f - 400 + 150 * i), (PlayerIndex)i);
            }
            //Church
            Tile church = new Tile(this, new Vector2(Width / 2f - 450, Height / 2f - 1000));
            church.Sprite = SpriteLibrary.Get("Church");
            church.Scale = new Vector2(2);
            //Copyright
            Text copyright = new Text(this, Vector2.Zero);
            copyright.Scale = new Vector2(0.5f);
            // Clamps the text inside the safe area, keeping a margin of at least 35 units times
            // its scale from the left and bottom edges.
            copyright.Position = new Vector2(
                Math.Max(View.SafeArea.Left, 35f * copyright.Scale.X),
                Math.Min(View.SafeArea.Bottom, View.Height - 35f * copyright.Scale.Y));
            copyright.InterfaceItem = true;
            copyright.Message = "©2012 studio.example, music by Sam Composer";
            // Shifts the text up by its measured height so the line sits on that bottom margin
            // instead of hanging below it. The message must already be set for the measurement to
            // be right.
            copyright.Position -= new Vector2(0, copyright.Font.MeasureString(copyright.Message).Y * copyright.Scale.Y);
            copyright.Blending = Color.White;
            copyright.DepthValue = church.DepthValue - 1;
            //Title
            Tile title = new Tile(this, new Vector2(View.SafeArea.Center.X, View.SafeArea.Top));
            title.Sprite = SpriteLibrary.Get("Menu/Title");
            title.Scale = new Vector2(0.45f);
            title.InterfaceItem = true;
            // Moves the title left by half its scaled width so it is centred horizontally on the
            // safe area.
            title.Position -= new Vector2(title.Sprite.FrameWidth / 2f * title.Scale.X, 0);
            //Let them come button
            Button letThemComeButton = new Button(this, church.Position + new Vector2(900, 1300));
            letThemComeButton.Sprite = SpriteLibrary.Get("Menu/LetThemCome");
            letThemComeButton.Scale = new Vector2(2);
            letThemComeButton.Clicked += new Button.ButtonEventHandler((Button sender, PlayerIndex clicker) =>
                {
                    Start();
                });
            //Difficulties background
            Tile difficultiesBackground = new Tile(this, new Vector2(Width / 2f - 950, Height / 2f + 250));
            difficultiesBackground.Sprite = SpriteLibrary.Get("Menu/DifficultiesBackground");
            difficultiesBackground.Scale = new Vector2(2);
            //Difficulties
            DifficultyButton[] difficultyButtons = new DifficultyButton[3];
            // The three buttons sit at x offsets 140, 260 and 380 on the background, scaled by 2,
            // so they land 280, 520 and 760 units right of its origin.
            difficultyButtons[0] = new DifficultyButton(this,
                difficultiesBackground.Position + new Vector2(140, 0) * difficultiesBackground.Scale, Difficulties.Normal);
            difficultyButtons[1] = new DifficultyButton(this,
                difficultiesBackground.Position + new Vector2(260, 0) * difficultiesBackground.Scale, Difficulties.Hard);
            difficultyButtons[2] = new DifficultyButton(this,
                difficultiesBackground.Position + new Vector2(380, 0) * difficultiesBackground.Scale, Difficulties.Impossible);
            foreach (DifficultyButton difficultyButton in difficultyButtons)
            {
                difficultyButton.DepthValue = difficultiesBackground.DepthValue - 10;
                // Acts as a radio group: every difficulty button is cleared, then only the clicked
                // one is marked active, and the engine difficulty is set from it. The unlock check
                // in UpdateStartStateButtons reads this difficulty.
                difficultyButton.Clicked += new Button.ButtonEventHandler((Button sender, PlayerIndex clicker) =>
                    {
                        foreach (DifficultyButton button in difficultyButtons)
                        {
                            button.Active = false;
                        }
                        sender.Active = true;
                        GameEngine.Difficulty = ((DifficultyButton)sender).Difficulty;
                        AudioPlayer.PlaySound("ButtonAction");
                    });
            }
            //Start state background
            Tile startStateBackground = new Tile(this, new Vector2(Width / 2f - 950, Height / 2f + 375));
            startStateBackground.Sprite = SpriteLibrary.Get("Menu/StartStateBackground");
            startStateBackground.Scale = new Vector2(2);
            //StartStates
            for (int i = 0; i < 5; i++)
            {
                // The offset is 8 + 82*(i+2) scaled by 2. For example, i=0 gives 344 units and
                // each later button is 164 units further right. It reuses
                // difficultiesBackground.Scale, which is also 2.
                startStateButtons[i] = new StartStateButton(this,
                    startStateBackground.Position + new Vector2(8 + 82 * (i + 2), 0) * difficultiesBackground.Scale, i);
                startStateButtons[i].Sprite = SpriteLibrary.Get("Menu/StartStates");
                startStateButtons[i].Scale = new Vector2(80f / 60f);
                startStateButtons[i].FrameIndex = i;
                // Only the first start state begins selected, matching a start state of 0.
                startStateButtons[i].Active = i == 0;
                startStateButtons[i].DepthValue = startStateBackground.DepthValue - 10;
                // Same radio-group pattern as the difficulties. The clicked button's frame index
                // becomes GameEngine.StartState.
                startStateButtons[i].Clicked += new Button.ButtonEventHandler((Button sender, PlayerIndex clicker) =>
                    {
                        foreach (Button button in startStateButtons)
                        {
                            button.Active = false;
                        }
                        sender.Active = true;
                        GameEngine.StartState = sender.FrameIndex;
                        AudioPlayer.PlaySound("ButtonAction");
                    });
            }
            // Runs once now so locked buttons show as disabled before the first frame.
            UpdateStartStateButtons();
            //How to play button
            Button howToPlayButton = new Button(this, new Vector2(Width / 2f - 950, Height / 2f + 500))
            {
                Sprite = SpriteLibrary.Get("Menu/HowToPlay"),
                Scale = new Vector2(2)
            };
            howToPlayButton.Clicked += new Button.ButtonEventHandler((Button sender, PlayerIndex clicker) =>
                {
                    ShowInstructions();
                    AudioPlayer.PlaySound("ButtonAction");
                });
            instructions = new Instructions(this);
            //Closers
            for (int i = 0; i < 4; i++)
            {
                closers[i] = new Tile(this, Vector2.Zero);
                closers[i].Sprite = SpriteLibrary.Get("Menu/Closer");
                closers[i].Scale = new Vector2(10);
                // Closers and the get-ready banner use large negative depth values. They are set
                // below every other tile here, with the banner 100 lower than the closers.
                closers[i].DepthValue = -1100;
                closers[i].Visible = false;
                closers[i].InterfaceItem = true;
            }
            // Rotates each closer to match the edge it enters from: indices 0 and 1 come from the
            // left and right, 2 and 3 from the top and bottom.
            closers[0].Angle = -MathHelper.PiOver2;
            closers[1].Angle = MathHelper.PiOver2;
            closers[2].Angle = 0;
            closers[3].Angle = MathHelper.Pi;
            //Get ready
            getReady = new Tile(this, new Vector2(View.Width / 2, View.Height / 2));
            getReady.Sprite = SpriteLibrary.Get("Menu/GetReady");
            getReady.InterfaceItem = true;
            // Centres the banner on the view by subtracting half its scaled frame size from the
            // view centre.
            getReady.Position -= new Vector2(getReady.Sprite.FrameWidth / 2, getReady.Sprite.FrameHeight / 2) * getReady.Scale;
            getReady.DepthValue = -1200;
            //Sound settings
            new SoundSettings(this, SoundSettings.Audios.Sound);
            new SoundSettings(this, SoundSettings.Audios.Music);
            //Story
            new Story(this, letThemComeButton);
        }

        /// <summary>
        /// Disables every cursor so input goes to the instructions panel, then restarts the panel
        /// at its first stage.
        /// </summary>
        private void ShowInstructions()
        {
            foreach (Cursor cursor in GetEntities(typeof(Cursor)))
            {
                cursor.Enabled = false;
            }
            instructions.Stage = 0;
            instructions.Visible = true;
        }

        public override void Update(GameTime gameTime)
        {
            // When a start is in progress, player updates are skipped so the slots chosen in
            // Start() are not rebuilt.
            if (CloseValue != -1)
            {
                if (CloseValue < 1)
                {
                    // Steps of 0.02 take about 50 updates to go from 0 to 1.
                    CloseValue += 0.02f;
                }
                else
                {
                    // The banner fades in by 0.015 per update, about 67 updates. The new game
                    // begins once it is fully opaque.
                    getReady.Alpha += 0.015f;
                    if (getReady.Alpha >= 1)
                    {
                        GameEngine.NewGame();
                    }
                }
            }
            else
            {
                UpdatePlayers();
            }
            UpdateStartStateButtons();
            base.Update(gameTime);
        }

        /// <summary>
        /// Clears all four slots, fills each with a default "Player N" record, then overwrites the
        /// slots of signed-in gamers with their gamertag records. A signed-in gamer therefore takes
        /// priority over the default name for the same index.
        /// </summary>
        private void UpdatePlayers()
        {
            for (int i = 0; i < 4; i++)
            {
                GameEngine.SetPlayerInfo((PlayerIndex)i, null);
            }
            for (int i = 0; i < 4; i++)
            {
                SetPlayer((PlayerIndex)i, "Player " + (i + 1));
            }
            foreach (SignedInGamer player in Gamer.SignedInGamers)
            {
                SetPlayer(player.PlayerIndex, player.Gamertag);
            }
        }

        /// <summary>
        /// Runs from the last button down to index 1; button 0 is never locked. A button counts as
        /// unlocked when any active player's best wave, on the current difficulty or a harder one,
        /// is at least its frame index times 10. For example, button 3 needs wave 30. Buttons 2 and
        /// up are also disabled in trial mode. If the selected button becomes disabled, the one
        /// below it is clicked. Because the loop runs downward, the selection keeps stepping down
        /// until it reaches an enabled button.
        /// </summary>
        private void UpdateStartStateButtons()
        {
            for (int i = startStateButtons.Length - 1; i > 0; i--)
            {
                bool locked = false;
                for (int p = 0; p < 4; p++)
                {
                    if (playerBoxes[p].Active)
                    {
                        switch (GameEngine.Difficulty)
                        {
                            case Difficulties.Normal:
                                locked = GameEngine.GetPlayerInfo((PlayerIndex)p).WaveMaxNormal >= (startStateButtons[i].FrameIndex) * 10
                                    || GameEngine.GetPlayerInfo((PlayerIndex)p).WaveMaxHard >= (startStateButtons[i].FrameIndex) * 10
                                    || GameEngine.GetPlayerInfo((PlayerIndex)p).WaveMaxImpossible >= (startStateButtons[i].FrameIndex) * 10;
                                break;
                            case Difficulties.Hard:
                                locked = GameEngine.GetPlayerInfo((PlayerIndex)p).WaveMaxHard >= (startStateButtons[i].FrameIndex) * 10
                                    || GameEngine.GetPlayerInfo((PlayerIndex)p).WaveMaxImpossible >= (startStateButtons[i].FrameIndex) * 10;
                                break;
                            case Difficulties.Impossible:
                                locked = GameEngine.GetPlayerInfo((PlayerIndex)p).WaveMaxImpossible >= (startStateButtons[i].FrameIndex) * 10;
                                break;
                        }
                        if (locked)
                        {
                            break;
                        }
                    }
                }
                bool shouldBeDisabled = (!locked) || (i > 1 && Guide.IsTrialMode);
                if (startStateButtons[i].Active)
                {
                    if (shouldBeDisabled)
                    {
                        // Clicking as PlayerIndex.One sets GameEngine.StartState and the radio
                        // selection through the normal click handler.
                        startStateButtons[i - 1].Click(PlayerIndex.One);
                    }
                }
                startStateButtons[i].Disabled = shouldBeDisabled;
            }
        }

        /// <summary>
        /// Looks up a stored record by name and creates and registers one if none exists. The same
        /// name therefore always maps to the same record, so progress stays tied to the name.
        /// </summary>
        private void SetPlayer(PlayerIndex index, string name)
        {
            PlayerInfo info = GameEngine.GetPlayerInfo(name);
            if (info == null)
            {
                info = new PlayerInfo();
                info.Name = name;
                GameEngine.AddPlayer(info);
            }
            GameEngine.SetPlayerInfo(index, info);
        }

        public void Start()
        {
            // Ignores repeat calls while a start is already running.
            if (closeValue == -1)
            {
                CloseValue = 0;
                foreach (Tile closer in closers)
                {
                    closer.Visible = true;
                }
                AudioPlayer.FadeOutMusic();
                AudioPlayer.PlaySound("GetReady");
                foreach (Cursor cursor in cursors)
                {
                    cursor.Visible = false;
                }
                // Empties the slots of inactive boxes so only joined players enter the game, and
                // locks every box against changes during the animation.
                for (int i = 0; i < 4; i++)
                {
                    if (!playerBoxes[i].Active)
                    {
                        GameEngine.SetPlayerInfo((PlayerIndex)i, null);
                    }
                    playerBoxes[i].Enabled = false;
                }
            }
        }

        /// <summary>
        /// Setting the value moves all four closers. At 0 they sit on the screen edges and at 1
        /// they meet at the view centre; for example, 0.5 puts the left closer at a quarter of the
        /// view width. Any negative value also hides them.
        /// </summary>
        private float CloseValue
        {
            get
            {
                return closeValue;
            }
            set
            {
                closeValue = value;
                closers[0].Position = new Vector2(CloseValue * View.Width / 2, View.Height / 2);
                closers[1].Position = new Vector2(View.Width - CloseValue * View.Width / 2, View.Height / 2);
                closers[2].Position = new Vector2(View.Width / 2, CloseValue * View.Height / 2);
                closers[3].Position = new Vector2(View.Width / 2, View.Height - CloseValue * View.Height / 2);
                if (CloseValue < 0)
                {
                    foreach (Tile closer in closers)
                    {
                        closer.Visible = false;
                    }
                }
            }
        }

        public override void OnShowScene()
        {
            // Setting -1 both returns the menu to idle and hides the closers through the setter.
            CloseValue = -1;
            getReady.Alpha = 0;
            foreach (PlayerBox playerBox in GetEntities(typeof(PlayerBox)))
            {
                if (playerBox.Active)
                {
                    // Restores the cursors that Start() hid, but only for players whose box is
                    // active.
                    GetCursor(playerBox.Owner).Visible = true;
                }
            }
            for (int i = 0; i < 4; i++)
            {
                playerBoxes[i].Enabled = true;
            }
            AudioPlayer.PlayMusic("Menu", true);
            UpdatePlayers();
            UpdateStartStateButtons();
            base.OnShowScene();
        }
    }
}
