using System;
using System.Linq;
using Microsoft.Xna.Framework;
using TheDefender2.Scenes;
using TheDefender2.Tiles;
using TheDefender2.Tiles.Bullets;
using TheDefender2.Tiles.EnemyObjects;
using Xunit;

namespace TheDefender2.Tests
{
    public class BattleTests
    {
        private static Player FirstPlayer(GameDriver driver)
        {
            return driver.Battle.GetEntities(typeof(Player)).Cast<Player>().First();
        }

        [Fact]
        public void AWaveSpawnsItsTableAndTheNextComesWhenTheLastEnemyDiesSkippingOneInTheTrial()
        {
            GameDriver driver = new GameDriver(GameDriver.NewSaveFolder());
            int spawned = 0, moneyBefore = 0;
            driver.ToBattle()
                .Until(() => driver.Battle.Wave == 0 && !driver.Battle.GetEntities(typeof(WaveText)).Cast<WaveText>().Any(t => t.Visible && t.Alpha > 0)
                    && driver.Battle.GetEntities(typeof(Enemy)).Count == 5)
                .Do(() =>
                {
                    spawned = driver.Battle.GetEntities(typeof(Enemy)).Count;
                    moneyBefore = FirstPlayer(driver).Money;
                    foreach (Enemy enemy in driver.Battle.GetEntities(typeof(Enemy)).Cast<Enemy>().ToArray())
                        enemy.TakeDamage(1000);
                })
                .Until(() => driver.Battle.Wave != 0);
            driver.Run();

            Assert.Equal(driver.Engine.GetWave(0).EnemyCount[(int)Enemies.Ghost], spawned);
            Assert.Equal(2, driver.Battle.Wave);
            Assert.Equal(moneyBefore + 350, FirstPlayer(driver).Money);
        }

        [Fact]
        public void APlayerWalksJumpsAndAims()
        {
            GameDriver driver = new GameDriver(GameDriver.NewSaveFolder());
            Vector2 start = Vector2.Zero;
            float highest = float.MaxValue, walked = 0, aim = 0;
            driver.ToBattle().Wait(30).Do(() => start = FirstPlayer(driver).Position)
                .Do(() => driver.Set(0, GameDriver.DPadRight, true)).Wait(20).Do(() => driver.Set(0, GameDriver.DPadRight, false))
                .Wait(10).Do(() => walked = FirstPlayer(driver).Position.X - start.X)
                .Press(0, GameDriver.DPadUp)
                .Until(() => { highest = Math.Min(highest, FirstPlayer(driver).Position.Y); return FirstPlayer(driver).OnGround && highest < start.Y - 20; })
                .Do(() => driver.Axis(0, 3, -32767)).Wait(10).Do(() => { aim = FirstPlayer(driver).Aim; driver.Axis(0, 3, 0); });
            driver.Run();

            Assert.True(walked > 20);
            Assert.True(highest < start.Y - 20);
            Assert.NotEqual(0, aim);
        }

        [Fact]
        public void TheWeaponKillsAnEnemyThroughCollisionAndEnemiesHurtThePlayer()
        {
            GameDriver driver = new GameDriver(GameDriver.NewSaveFolder());
            Enemy ghost = null;
            driver.ToBattle()
                .Do(() => ghost = new Ghost(driver.Battle, FirstPlayer(driver).Position + new Vector2(70, -60)))
                .Until(() =>
                {
                    driver.Axis(0, GameDriver.TriggerRight, driver.Frame % 10 < 5 ? short.MaxValue : short.MinValue);
                    return ghost.IsDestroyed;
                })
                .Do(() => { driver.Axis(0, GameDriver.TriggerRight, short.MinValue); new Ghost(driver.Battle, FirstPlayer(driver).Position + new Vector2(0, -60)); })
                .Until(() => FirstPlayer(driver).Life < FirstPlayer(driver).LifeMax);
            driver.Run();

            Assert.Same(FirstPlayer(driver).Weapon, ghost.LastHitBullet);
            Assert.True(driver.Engine.GetPlayerInfo(PlayerIndex.One).EnemiesSlain >= 1);
        }

        [Fact]
        public void BackPausesStartResumesAndHoldingBackLeavesTheBattle()
        {
            GameDriver driver = new GameDriver(GameDriver.NewSaveFolder());
            bool paused = false, screen = false, resumed = false;
            driver.ToBattle().Wait(10).Press(0, GameDriver.Back)
                .Do(() => { paused = driver.Engine.Paused; screen = driver.Battle.GetEntities(typeof(PauseScreen)).First().Visible; })
                .Press(0, GameDriver.Start).Do(() => resumed = !driver.Engine.Paused)
                .Press(0, GameDriver.Back).Do(() => driver.Set(0, GameDriver.Back, true))
                .Until(() => driver.Engine.CurrentScene is MenuScene).Do(() => driver.Set(0, GameDriver.Back, false));
            driver.Run();

            Assert.True(paused);
            Assert.True(screen);
            Assert.True(resumed);
            Assert.False(driver.Engine.Paused);
        }

        [Fact]
        public void WhenEveryPlayerIsDeadTheGameIsOverAndTheRecordsAreSaved()
        {
            string saves = GameDriver.NewSaveFolder();
            GameDriver driver = new GameDriver(saves);
            bool over = false;
            driver.ToBattle().Until(() => driver.Battle.Wave == 0 && driver.Battle.GetEntities(typeof(Enemy)).Count == 5)
                .Do(() => { foreach (Enemy enemy in driver.Battle.GetEntities(typeof(Enemy)).Cast<Enemy>().ToArray()) enemy.TakeDamage(1000); })
                .Until(() => driver.Battle.Wave == 2)
                .Do(() => FirstPlayer(driver).TakeDamage(10000))
                .Do(() => over = driver.Battle.GetEntities(typeof(GameOverController)).Any())
                .Until(() => driver.Engine.CurrentScene is MenuScene);
            driver.StepTimeout = 5000;
            driver.Run();

            Assert.True(over);
            GameDriver next = new GameDriver(saves);
            next.Until(() => next.Engine.CurrentScene is VDScene);
            next.Run();
            Assert.Equal(2, next.Engine.GetPlayerInfo("Player 1").WaveMaxNormal);
        }

        [Fact]
        public void EachAbilityIsChosenWithTheShouldersAndCastingItSpendsManaAndCreatesItsEffect()
        {
            GameDriver driver = new GameDriver(GameDriver.NewSaveFolder());
            Func<Type, bool> exists = type => driver.Battle.GetEntities(typeof(Tile)).Any(t => type.IsInstanceOfType(t));
            Func<Player> player = () => FirstPlayer(driver);
            var effects = new (Abilities ability, Func<bool> done)[]
            {
                (Abilities.ChargedStrike, () => player().Attacking && player().Weapon.Damage == player().MeleeDamage * 3),
                (Abilities.Boomerang, () => !player().Weapon.Attached),
                (Abilities.Slam, () => exists(typeof(ShockWave))),
                (Abilities.Heal, () => exists(typeof(HealingLight))),
                (Abilities.Leap, () => exists(typeof(LeapFlame))),
                (Abilities.Whirlwind, () => player().Attacking && player().Weapon.ClearHitListTimer.Loop),
                (Abilities.Fireball, () => exists(typeof(Fireball))),
                (Abilities.SummonBrightlings, () => exists(typeof(Brightling))),
                (Abilities.Lighting, () => exists(typeof(Lighting))),
                (Abilities.LightingShield, () => exists(typeof(LightingShield))),
                (Abilities.ChainLighting, () => exists(typeof(ChainLightingDead))),
                (Abilities.LightFantastic, () => exists(typeof(LightFantastic))),
            };
            var cast = new System.Collections.Generic.List<Abilities>();
            float mana = 0;
            driver.ToBattle().Wait(20).Do(() => { player().Strength = 40; player().Agility = 40; player().Intelligence = 40; });
            foreach (var effect in effects)
            {
                driver.Until(() => player().Life > 0 && !player().AbilityInUse && !player().Weapon.AbilityInUse && !player().Attacking && player().Weapon.Attached && player().OnGround)
                    .Until(() =>
                    {
                        driver.Set(0, GameDriver.RightShoulder, driver.Frame % 6 < 3 && player().Ability != effect.ability);
                        return player().Ability == effect.ability && driver.Frame % 6 == 5;
                    })
                    .Do(() => { player().Mana = mana = player().ManaMax; player().Heal(player().LifeMax); })
                    .Do(() => driver.Axis(0, GameDriver.TriggerLeft, short.MaxValue))
                    .Until(effect.done)
                    .Do(() => driver.Axis(0, GameDriver.TriggerLeft, short.MinValue))
                    .Do(() => { if (player().Mana < mana || effect.ability == Abilities.LightFantastic) cast.Add(effect.ability); });
            }
            driver.Run();

            Assert.Equal(effects.Select(e => e.ability), cast);
        }

        [Fact]
        public void KilledEnemiesDropMoneyThatThePlayerPicksUp()
        {
            GameDriver driver = new GameDriver(GameDriver.NewSaveFolder());
            int before = 0;
            driver.ToBattle().Wait(20).Do(() => before = FirstPlayer(driver).Money)
                .Until(() =>
                {
                    if (!driver.Battle.GetEntities(typeof(Money)).Any())
                        new Ghost(driver.Battle, FirstPlayer(driver).Position + new Vector2(0, -100)).TakeDamage(1000);
                    return FirstPlayer(driver).Money > before;
                })
                .Wait(2);
            driver.Run();

            Assert.Contains(driver.Battle.GetEntities(typeof(Floating)).Cast<Floating>(), f => f.Visible && f.Blending.R == 170 && f.Blending.G == 190);
        }
    }
}
