using TheDefender2;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TheDefender2.Tests
{
    public class GameRulesTests
    {
        [Fact]
        public void StartMoneyForALaterStartWaveComesFromTheWaveAndEnemyTables()
        {
            int[] money = GameDriver.OnGameThread(() =>
            {
                using (GameEngine engine = new GameEngine())
                {
                    engine.LoadEnemies();
                    engine.LoadWaves();
                    return new[] { engine.GetStartMoney(0), engine.GetStartMoney(1) };
                }
            });

            // Waves 1-10: 100 ghosts (50 gold) and 36 nightmares (70 gold) drop a third of their gold,
            // Diepede always drops 500, the fifth wave adds 500; 85% of that is handed out.
            Assert.Equal(new[] { 0, 2980 }, money);
        }
    }
}
