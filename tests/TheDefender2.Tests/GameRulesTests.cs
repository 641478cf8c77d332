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
            using (GameEngine engine = new GameEngine())
            {
                engine.LoadEnemies();
                engine.LoadWaves();

                // Waves 1-10: 100 ghosts (50 gold) and 36 nightmares (70 gold) drop a third of their gold,
                // Diepede always drops 500, the fifth wave adds 500; 85% of that is handed out.
                Assert.Equal(0, engine.GetStartMoney(0));
                Assert.Equal(2980, engine.GetStartMoney(1));
            }
        }
    }
}
