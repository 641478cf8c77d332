/*
 * Drives the game to the last boss on all three difficulties, through the ending scene back to the
 * menu, and checks PlayerInfo's medals against its records. The medal test turns the trial off and
 * restores it in a finally, so other tests still run as the trial.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using TheDefender2.Scenes;
using TheDefender2.Tiles.EnemyObjects;
using Xunit;

namespace TheDefender2.Tests
{
    public class EndingTests
    {
        [Fact]
        public void KillingTheMuunOnWaveFiftyRecordsTheWinAndShowsTheEndingOfTheDifficulty()
        {
            GameDriver driver = new GameDriver(GameDriver.NewSaveFolder());
            GameEngine engine = driver.Engine;
            // Difficulty 0, 1 and 2 read the Normal, Hard and Impossible win flags.
            Func<int, bool> won = d => new[] { engine.GetPlayerInfo(PlayerIndex.One).NormalWin,
                engine.GetPlayerInfo(PlayerIndex.One).HardWin, engine.GetPlayerInfo(PlayerIndex.One).ImpossibleWin }[d];
            List<string> endings = new List<string>();
            // Waves 40 to 48 bring nobody: wave 49 comes after the shops
            driver.ToMenu().Do(() => Enumerable.Range(40, 9).ToList().ForEach(i => Array.Clear(engine.GetWave(i).EnemyCount, 0, 16)));
            for (int d = 0; d < 3; d++)
            {
                int difficulty = d, frames = 0;
                string stages = "";
                // When TheMuunHead appears the wave must be 49 and that difficulty not yet won.
                Fight.Start(driver, 4, (Difficulties)d).Until(() => Fight.Enemies(engine).OfType<TheMuunHead>().Any())
                    .Do(() => Assert.True(Fight.Scene(engine).Wave == 49 && !won(difficulty))).Until(() =>
                    {
                        // In battle, every ten frames each enemy that is not invulnerable and not
                        // a Spiteling gets a 100 fireball.
                        if (engine.CurrentScene is BattleScene && driver.Frame % 10 == 0)
                            Fight.Enemies(engine).Where(e => !e.Invulnerable && !(e is Spiteling)).ToList().ForEach(e => Fight.Fireball(engine, e, 100));
                        return engine.CurrentScene is EndingScene;
                    }).Do(() => Assert.True(won(difficulty)));
                // A skips each stage once it is half shown, back to the menu
                driver.Until(() =>
                {
                    EndingScene ending = engine.CurrentScene as EndingScene;
                    driver.Set(0, GameDriver.A, ending != null && driver.Frame % 10 < 5);
                    // Records each ending stage once, as it changes.
                    if (ending != null && !stages.EndsWith(ending.Stage.ToString()))
                        stages += ending.Stage;
                    frames++;
                    return engine.CurrentScene is MenuScene;
                }).Do(() => endings.Add(stages + (frames < 125 ? "" : " slow")));
            }
            driver.StepTimeout = 6000;
            driver.Run();

            Assert.Equal(new[] { "0", "2", "123" }, endings);
        }

        [Fact]
        public void EachMedalIsGrantedByItsRecord()
        {
            PlayerInfo info = new PlayerInfo();
            Action<int> records = n =>
            {
                info.ButterfliesKilled = 10 + n;
                info.MaxKillingStreak = info.ProjectilesParried = 50 + n;
                info.DamageTanked = info.EnemiesSlain = 1000 + n;
                info.ManaUsed = 3500 + n;
                info.StruckTheMoon = n == 0;
                info.WaveMaxNormal = info.WaveMaxHard = info.WaveMaxImpossible = 50 + n;
                info.UpdateAchievements();
            };
            try
            {
                // With n = -1 every count is one below the n = 0 values and StruckTheMoon is
                // false; only StartGame is unlocked.
                records(-1);
                Assert.Equal(1, info.Achievements);
                Assert.True(info.AchievementUnlocked((int)AchievementList.StartGame));
                Guide.IsTrialMode = false;
                // With the trial off and n = 0, all twelve medals are unlocked.
                records(0);
                Assert.All(Enumerable.Range(0, 12), i => Assert.True(info.AchievementUnlocked(i)));
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
        }
    }
}
