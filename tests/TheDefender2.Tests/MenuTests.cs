/*
 * Drives the main menu through virtual gamepad input and checks what it does to the engine:
 * joining players, difficulty and start wave, the how-to-play pages, the volume sliders, the story
 * text and the start of a battle. Each test makes a GameDriver on a fresh save folder, queues
 * steps that usually begin with ToMenu, and calls Run. It asserts only after Run returns, when the
 * engine has exited. Values the steps capture into locals are read after Run, because the lambdas
 * run inside the game loop.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using TheDefender2.Scenes;
using TheDefender2.Tiles;
using TheDefender2.Tiles.MainMenu;
using Xunit;

namespace TheDefender2.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Returns the first entity of type T in the current scene that passes which, or the first
        /// of any when which is null. First throws when nothing matches, and that exception reaches
        /// the test through Run.
        /// </summary>
        private static T Find<T>(GameEngine engine, System.Func<T, bool> which = null) where T : Tile
        {
            return engine.CurrentScene.GetEntities(typeof(T)).Cast<T>().First(x => which == null || which(x));
        }

        [Fact]
        public void StartOnAPadJoinsThatPlayerAndTheStickMovesItsCursor()
        {
            GameDriver driver = new GameDriver(GameDriver.NewSaveFolder());
            GameEngine engine = driver.Engine;
            Vector2 joined = Vector2.Zero;
            // joined is taken right after Start lets go. The stick is then held fully right for
            // ten frames and centred for two, so the final position is read with the stick still.
            driver.ToMenu().Press(0, GameDriver.Start)
                .Do(() => joined = engine.CurrentScene.GetCursor(PlayerIndex.One).Position)
                .Do(() => driver.Axis(0, GameDriver.LeftX, 32767)).Wait(10).Do(() => driver.Axis(0, GameDriver.LeftX, 0)).Wait(2);
            driver.Run();

            Assert.True(Find<PlayerBox>(engine, b => b.Owner == PlayerIndex.One).Active);
            Assert.False(Find<PlayerBox>(engine, b => b.Owner == PlayerIndex.Two).Active);
            Assert.True(engine.CurrentScene.GetCursor(PlayerIndex.One).Visible);
            Assert.Equal("Player 1", engine.GetPlayerInfo(PlayerIndex.One).Name);
            // Ten frames at full stick are expected to carry the cursor more than 40 pixels right
            // of where it joined.
            Assert.True(engine.CurrentScene.GetCursor(PlayerIndex.One).Position.X > joined.X + 40);
        }

        [Fact]
        public void ClickingADifficultyButtonSetsTheDifficultyAndMakesItTheActiveOne()
        {
            GameDriver driver = new GameDriver(GameDriver.NewSaveFolder());
            GameEngine engine = driver.Engine;
            // Start joins player one first, so the cursor exists for Click to steer.
            driver.ToMenu().Press(0, GameDriver.Start)
                .Click(0, () => Find<DifficultyButton>(engine, b => b.Difficulty == Difficulties.Impossible));
            driver.Run();

            Assert.Equal(Difficulties.Impossible, engine.Difficulty);
            Assert.True(Find<DifficultyButton>(engine, b => b.Difficulty == Difficulties.Impossible).Active);
            Assert.False(Find<DifficultyButton>(engine, b => b.Difficulty == Difficulties.Normal).Active);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void StartWavesUnlockByTheJoinedPlayersRecordAndTheTrialKeepsThemLocked(bool trial)
        {
            GameDriver driver = new GameDriver(GameDriver.NewSaveFolder());
            GameEngine engine = driver.Engine;
            try
            {
                // IsTrialMode is static, so finally sets it back to true even when a step throws.
                // It is set before ToMenu so the whole menu sees the chosen mode.
                Guide.IsTrialMode = trial;
                driver.ToMenu()
                    .Do(() => engine.GetPlayerInfo("Player 1").WaveMaxHard = 31)
                    .Press(0, GameDriver.Start)
                    .Click(0, () => Find<DifficultyButton>(engine, b => b.Difficulty == Difficulties.Hard))
                    .Click(0, () => Find<StartStateButton>(engine, b => b.State == 3));
                driver.Run();
            }
            finally
            {
                Guide.IsTrialMode = true;
            }

            // Ordering by State makes each array index equal to that button's state.
            bool[] disabled = engine.CurrentScene.GetEntities(typeof(StartStateButton)).Cast<StartStateButton>()
                .OrderBy(b => b.State).Select(b => b.Disabled).ToArray();
            // With a Hard record of 31, full mode leaves states 0–3 enabled, so the click on 3
            // sets it. Trial mode keeps only 0 and 1 enabled, so the same click leaves StartState
            // at 0.
            if (trial)
            {
                Assert.Equal(new[] { false, false, true, true, true }, disabled);
                Assert.Equal(0, engine.StartState);
            }
            else
            {
                Assert.Equal(new[] { false, false, false, false, true }, disabled);
                Assert.Equal(3, engine.StartState);
            }
        }

        [Fact]
        public void HowToPlayShowsTheInstructionsPageByPageAndGivesTheCursorsBack()
        {
            GameDriver driver = new GameDriver(GameDriver.NewSaveFolder());
            GameEngine engine = driver.Engine;
            Instructions instructions = null;
            bool shown = false, cursorsOff = false;
            driver.ToMenu().Press(0, GameDriver.Start)
                .Click(0, () => engine.CurrentScene.GetEntities(typeof(Button)).Cast<Button>()
                    .First(b => b.Sprite == engine.SpriteLibrary.Get("Menu/HowToPlay")))
                .Do(() =>
                {
                    // Captured right after the click's press ends, while the instructions are up
                    // and the cursor is off.
                    instructions = Find<Instructions>(engine);
                    shown = instructions.Visible;
                    cursorsOff = !engine.CurrentScene.GetCursor(PlayerIndex.One).Enabled;
                });
            // Five A presses, each after 12 frames, page through to the end. After that the
            // instructions must be hidden and the cursor enabled again.
            for (int page = 0; page < 5; page++)
                driver.Wait(12).Press(0, GameDriver.A);
            driver.Run();

            Assert.True(shown);
            Assert.True(cursorsOff);
            Assert.False(instructions.Visible);
            Assert.True(engine.CurrentScene.GetCursor(PlayerIndex.One).Enabled);
        }

        [Fact]
        public void TheSlidersSetSoundAndMusicVolumeWhichAreSavedForTheNextStart()
        {
            string saves = GameDriver.NewSaveFolder();
            GameDriver driver = new GameDriver(saves);
            GameEngine engine = driver.Engine;
            // Steps for both sliders are queued in the loop; ToMenu and joining happen only before
            // the first one.
            foreach (SoundSettings.Audios audio in new[] { SoundSettings.Audios.Sound, SoundSettings.Audios.Music })
            {
                System.Func<SoundSettings> slider = () => Find<SoundSettings>(engine, x => x.Controls == audio);
                // Maps a fraction along the slider to a screen point. For example, part 0.5 gives
                // (60 + 75, 45) = (135, 45), times Scale, past the slider's Position.
                System.Func<float, Vector2> at = part => slider().Position + new Vector2(60 + 150 * part, 45) * slider().Scale;
                if (audio == SoundSettings.Audios.Sound)
                    driver.ToMenu().Press(0, GameDriver.Start);
                // A is held on the middle of the slider while the cursor drags to 0.9 for sound or
                // 0.05 for music, then let go. The later range checks expect those ends.
                driver.MoveCursor(0, () => at(0.5f)).Do(() => driver.Set(0, GameDriver.A, true)).Wait(3)
                    .MoveCursor(0, () => at(audio == SoundSettings.Audios.Sound ? 0.9f : 0.05f))
                    .Do(() => driver.Set(0, GameDriver.A, false)).Wait(3);
            }
            // The Off values start at 1, so the zero checks pass only if the reading step ran.
            float sound = 0, music = 0, soundOff = 1, musicOff = 1;
            // The settings are read before audio is turned off. The 150-frame wait then gives the
            // actual volumes time to fade while the settings stay unchanged.
            driver.Do(() => { sound = engine.AudioPlayer.SoundVolumeSetting; music = engine.AudioPlayer.MusicVolumeSetting; })
                // audio turned off fades out and stays off
                .Do(() => engine.AudioPlayer.AudioEnabled(false)).Wait(150)
                .Do(() => { soundOff = engine.AudioPlayer.SoundVolume; musicOff = engine.AudioPlayer.MusicVolume; })
                .Press(0, GameDriver.Start).Until(() => engine.CurrentScene is BattleScene);
            driver.Run();

            Assert.Equal(0f, soundOff);
            Assert.Equal(0f, musicOff);

            Assert.InRange(sound, 0.7f, 1f);
            Assert.InRange(music, 0f, 0.2f);
            // A new engine on the same folder runs only until the logo scene. The asserts expect
            // both settings to be read back by then.
            GameDriver next = new GameDriver(saves);
            next.Until(() => next.Engine.CurrentScene is VDScene);
            next.Run();
            Assert.Equal(sound, next.Engine.AudioPlayer.SoundVolumeSetting);
            Assert.Equal(music, next.Engine.AudioPlayer.MusicVolumeSetting);
        }

        [Fact]
        public void TheStoryFadesItsLinesInAndOutOneAfterAnother()
        {
            GameDriver driver = new GameDriver(GameDriver.NewSaveFolder());
            GameEngine engine = driver.Engine;
            Story story = null;
            float brightest = 0;
            Vector2 firstPlace = Vector2.Zero;
            // The first Until records the highest alpha until the line is fully shown. The second
            // waits until the story is fading in again.
            driver.ToMenu().Do(() => { story = Find<Story>(engine); firstPlace = story.Position; })
                .Until(() => { brightest = System.Math.Max(brightest, story.Alpha); return story.Alpha >= 1; })
                .Until(() => story.AlphaGoto == 1);
            driver.Run();

            Assert.Equal(1, brightest);
            // At that point the current line is expected to be almost fully transparent.
            Assert.True(story.Alpha <= 0.02f);
            // The Y position must not lie on a steady upward drift of 0.25 per counted frame from
            // the first line's spot.
            Assert.NotEqual(firstPlace.Y - 0.25f * driver.Frame, story.Position.Y);
        }

        [Fact]
        public void LetThemComeStartsTheBattleWithTheJoinedPlayersAtTheChosenDifficultyAndWave()
        {
            GameDriver driver = new GameDriver(GameDriver.NewSaveFolder());
            GameEngine engine = driver.Engine;
            // The two extra pads become indexes 1 and 2. Start on pads 0 and 2 joins players One
            // and Three, and Two stays out.
            driver.ToMenu().Do(() => { driver.AttachPad(); driver.AttachPad(); })
                .Do(() => engine.GetPlayerInfo("Player 3").WaveMaxHard = 12)
                .Press(0, GameDriver.Start).Press(2, GameDriver.Start)
                .Click(2, () => Find<DifficultyButton>(engine, b => b.Difficulty == Difficulties.Hard))
                .Click(0, () => Find<StartStateButton>(engine, b => b.State == 1))
                .Click(0, () => engine.CurrentScene.GetEntities(typeof(Button)).Cast<Button>()
                    .First(b => b.Sprite == engine.SpriteLibrary.Get("Menu/LetThemCome")))
                .Until(() => engine.CurrentScene is BattleScene);
            driver.Run();

            BattleScene battle = (BattleScene)engine.CurrentScene;
            Player[] players = battle.GetEntities(typeof(Player)).Cast<Player>().ToArray();
            Assert.Equal(new[] { PlayerIndex.One, PlayerIndex.Three }, players.Select(p => p.Index).OrderBy(p => p));
            Assert.Equal(Difficulties.Hard, engine.Difficulty);
            Assert.Equal(1, battle.StartState);
            // Every joined player starts with the money that start state 1 gives.
            Assert.All(players, p => Assert.Equal(engine.GetStartMoney(1), p.Money));
        }
    }
}
