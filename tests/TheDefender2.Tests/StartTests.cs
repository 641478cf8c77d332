/*
 * Checks start-up as a whole: the order of scenes from launch to the menu, and that player records
 * and settings changed in one run come back in the next run on the same save folder. The steps
 * only wait for scenes and call the engine directly, so no pad is attached. Each engine runs on
 * the shared game thread and exits when its steps run out.
 */
using Microsoft.Xna.Framework;
using TheDefender2.Scenes;
using Xunit;

namespace TheDefender2.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheGameGoesFromTheLoaderThroughLogoAndIntroToTheMenu()
        {
            GameDriver driver = new GameDriver(GameDriver.NewSaveFolder());
            GameEngine engine = driver.Engine;
            // Each Until waits for its scene in turn. If any scene never appears, its step runs
            // past StepTimeout and Run throws a TimeoutException.
            driver.Until(() => engine.CurrentScene is Loader)
                .Until(() => engine.CurrentScene is VDScene)
                .Until(() => engine.CurrentScene is IntroScene)
                .Until(() => engine.CurrentScene is MenuScene)
                .Wait(10);
            driver.Run();

            Assert.True(engine.DataLoaded);
            Assert.IsType<MenuScene>(engine.CurrentScene);
        }

        [Fact]
        public void SavedPlayersAndSettingsAreReadBackByTheNextStart()
        {
            string saves = GameDriver.NewSaveFolder();
            GameDriver first = new GameDriver(saves);
            // The values are changed once the menu is current, and GotoMenu is called before the
            // run ends. The second run's asserts need them to have been written to the folder by
            // then.
            first.Until(() => first.Engine.CurrentScene is MenuScene).Do(() =>
            {
                PlayerInfo info = first.Engine.GetPlayerInfo("Player 2");
                info.WaveMaxHard = 23;
                info.EnemiesSlain = 456;
                first.Engine.AudioPlayer.SoundVolumeSetting = 0.8f;
                first.Engine.AudioPlayer.MusicVolumeSetting = 0.1f;
                first.Engine.RumbleOn = false;
                first.Engine.GotoMenu();
            });
            first.Run();

            // A fresh driver and engine on the same folder; the values are read once it reaches
            // the menu.
            GameDriver second = new GameDriver(saves);
            GameEngine engine = second.Engine;
            second.Until(() => engine.CurrentScene is MenuScene);
            second.Run();

            PlayerInfo read = engine.GetPlayerInfo("Player 2");
            Assert.Equal(23, read.WaveMaxHard);
            Assert.Equal(456, read.EnemiesSlain);
            Assert.Equal(0.8f, engine.AudioPlayer.SoundVolumeSetting);
            Assert.Equal(0.1f, engine.AudioPlayer.MusicVolumeSetting);
            Assert.False(engine.RumbleOn);
        }
    }
}
