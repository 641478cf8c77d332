/*
 * Plays the battle through a GameDriver: each test queues steps on its driver (Do runs an action
 * once, Wait lets frames pass, Until checks its function every frame until it returns true, and
 * Press, Set, Axis and MoveCursor work gamepad 0), then Run plays them all, and the asserts read
 * the values the queued actions captured. The helpers chain the same way: Buy moves the cursor
 * onto a shop button and presses it, ToShop waits for every Shop to be fully shown, and Place buys
 * a unit, clicks until it is set down and then waits for the shops again.
 */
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
        /// <summary>
        /// Tests with one player steer this one with gamepad 0.
        /// </summary>
        private static Player FirstPlayer(GameDriver driver)
        {
            return driver.Battle.GetEntities(typeof(Player)).Cast<Player>().First();
        }

        [Fact]
        public void AWaveSpawnsItsTableAndTheNextComesWhenTheLastEnemyDiesSkippingOneInTheTrial()
        {
            GameDriver driver = new GameDriver(GameDriver.NewSaveFolder());
            int spawned = 0, moneyBefore = 0;
            // Waits until wave 0 has its five enemies out and its WaveText has faded, so the kill
            // lands inside the wave; the last Until then waits for the wave number to change.
            driver.ToBattle()
                .Until(() => driver.Battle.Wave == 0 && !driver.Battle.GetEntities(typeof(WaveText)).Cast<WaveText>().Any(t => t.Visible && t.Alpha > 0)
                    && driver.Battle.GetEntities(typeof(Enemy)).Count == 5)
                .Do(() =>
                {
                    // The count of all enemies alive, which the assert compares with the wave
                    // table's Ghost count.
                    spawned = driver.Battle.GetEntities(typeof(Enemy)).Count;
                    moneyBefore = FirstPlayer(driver).Money;
                    // ToArray takes a copy first, so the loop does not walk the scene's own list
                    // while the enemies are killed.
                    foreach (Enemy enemy in driver.Battle.GetEntities(typeof(Enemy)).Cast<Enemy>().ToArray())
                        enemy.TakeDamage(1000);
                })
                .Until(() => driver.Battle.Wave != 0);
            driver.Run();

            Assert.Equal(driver.Engine.GetWave(0).EnemyCount[(int)Enemies.Ghost], spawned);
            // The wave number goes from 0 straight to 2.
            Assert.Equal(2, driver.Battle.Wave);
            // Killing the wave must pay exactly 350 on top of the money held before it.
            Assert.Equal(moneyBefore + 350, FirstPlayer(driver).Money);
        }

        [Fact]
        public void APlayerWalksJumpsAndAims()
        {
            GameDriver driver = new GameDriver(GameDriver.NewSaveFolder());
            Vector2 start = Vector2.Zero;
            float highest = float.MaxValue, walked = 0, aim = 0;
            // Right is held for 20 frames, and 10 more frames pass before the walk is measured.
            // The jump's Until keeps the smallest Y seen (a jump lowers Y) and ends only once the
            // player is on the ground again after rising more than 20 pixels. The axis numbered 3
            // is pushed for 10 frames, then Aim is read and the axis centred.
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
                    // Frame % 10 < 5 holds the trigger on frames 0 to 4 of every ten and releases
                    // it on 5 to 9, so it is pressed anew every ten frames until the ghost set 70
                    // right and 60 up is destroyed.
                    driver.Axis(0, GameDriver.TriggerRight, driver.Frame % 10 < 5 ? short.MaxValue : short.MinValue);
                    return ghost.IsDestroyed;
                })
                .Do(() => { driver.Axis(0, GameDriver.TriggerRight, short.MinValue); new Ghost(driver.Battle, FirstPlayer(driver).Position + new Vector2(0, -60)); })
                .Until(() => FirstPlayer(driver).Life < FirstPlayer(driver).LifeMax);
            driver.Run();

            // The kill came from the weapon itself, not from any other bullet.
            Assert.Same(FirstPlayer(driver).Weapon, ghost.LastHitBullet);
            Assert.True(driver.Engine.GetPlayerInfo(PlayerIndex.One).EnemiesSlain >= 1);
        }

        [Fact]
        public void AHitEnemyIsInvulnerableForAMomentItsKillCountsOnceAndCrowdsOfBulletsAndEnemiesCollide()
        {
            GameDriver driver = new GameDriver(GameDriver.NewSaveFolder());
            GameEngine engine = driver.Engine;
            Enemy ghost = null;
            Enemy[] crowd = null;
            float lifeAfterTwoFireballs = 0;
            int slain = 0;
            driver.ToBattle().Do(() =>
            {
                // The ghost is set far off so the weapon cannot reach it, and its life is raised
                // to 1000 so the fireballs cannot kill it.
                ghost = new Ghost(driver.Battle, FirstPlayer(driver).Position + new Vector2(600, -300));
                ghost.Life = 1000;
                // Two fireballs land together, yet the assert expects 990, not 980: the second 10
                // is not taken.
                Fight.Fireball(engine, ghost, 10);
                Fight.Fireball(engine, ghost, 10);
            }).Until(() => ghost.Life < 1000).Wait(5).Do(() => lifeAfterTwoFireballs = ghost.Life)
                // once the fireballs are gone: killed while it waits to destroy itself, the ghost counts once
                .Wait(110).Do(() =>
                {
                    // The count is read before the ghost is both set to destroy itself and killed;
                    // 110 frames later the difference must be 1.
                    slain = engine.GetPlayerInfo(PlayerIndex.One).EnemiesSlain;
                    ghost.RandomSelfdestruct(100);
                    ghost.TakeDamage(1000);
                }).Wait(110).Do(() => slain = engine.GetPlayerInfo(PlayerIndex.One).EnemiesSlain - slain)
                // 130 fireballs far above 130 ghosts: every pair of them is tested for a collision
                .Do(() =>
                {
                    // Ghosts stand at x = 300, 315, ... 2235; each fireball starts 1500 above its
                    // ghost, so after 5 frames no ghost may be destroyed.
                    crowd = Enumerable.Range(0, 130).Select(i => (Enemy)new Ghost(driver.Battle, new Vector2(300 + i * 15, 200))).ToArray();
                    foreach (Enemy e in crowd)
                        new Fireball(driver.Battle, e.Position - new Vector2(0, 1500), FirstPlayer(driver));
                }).Wait(5);
            driver.Run();

            Assert.Equal(990, lifeAfterTwoFireballs);
            Assert.Equal(1, slain);
            Assert.All(crowd, e => Assert.False(e.IsDestroyed));
        }

        [Fact]
        public void BackPausesStartResumesAndHoldingBackLeavesTheBattle()
        {
            GameDriver driver = new GameDriver(GameDriver.NewSaveFolder());
            bool paused = false, screen = false, resumed = false;
            // One Back press pauses and shows the PauseScreen, Start resumes, and Back is then
            // pressed and held until the menu comes, then released.
            driver.ToBattle().Wait(10).Press(0, GameDriver.Back)
                .Do(() => { paused = driver.Engine.Paused; screen = driver.Battle.GetEntities(typeof(PauseScreen)).First().Visible; })
                .Press(0, GameDriver.Start).Do(() => resumed = !driver.Engine.Paused)
                .Press(0, GameDriver.Back).Do(() => driver.Set(0, GameDriver.Back, true))
                .Until(() => driver.Engine.CurrentScene is MenuScene).Do(() => driver.Set(0, GameDriver.Back, false));
            driver.Run();

            Assert.True(paused);
            Assert.True(screen);
            Assert.True(resumed);
            // Leaving the battle with Back must not leave the engine paused.
            Assert.False(driver.Engine.Paused);
        }

        [Fact]
        public void WhenEveryPlayerIsDeadTheGameIsOverAndTheRecordsAreSaved()
        {
            // The folder is kept so a second driver can read back what this run saved.
            string saves = GameDriver.NewSaveFolder();
            GameDriver driver = new GameDriver(saves);
            bool over = false;
            // Wave 0's five enemies are killed so wave 2 comes, then the only player takes 10000
            // damage; the GameOverController must exist on the very next step.
            driver.ToBattle().Until(() => driver.Battle.Wave == 0 && driver.Battle.GetEntities(typeof(Enemy)).Count == 5)
                .Do(() => { foreach (Enemy enemy in driver.Battle.GetEntities(typeof(Enemy)).Cast<Enemy>().ToArray()) enemy.TakeDamage(1000); })
                .Until(() => driver.Battle.Wave == 2)
                .Do(() => FirstPlayer(driver).TakeDamage(10000))
                .Do(() => over = driver.Battle.GetEntities(typeof(GameOverController)).Any())
                .Until(() => driver.Engine.CurrentScene is MenuScene);
            // A larger StepTimeout for this test's steps, whose last Until waits through the game
            // over back to the menu.
            driver.StepTimeout = 5000;
            driver.Run();

            Assert.True(over);
            // A new driver on the same folder loads the records: the best Normal wave of "Player
            // 1" must be the 2 reached.
            GameDriver next = new GameDriver(saves);
            next.Until(() => next.Engine.CurrentScene is VDScene);
            next.Run();
            Assert.Equal(2, next.Engine.GetPlayerInfo("Player 1").WaveMaxNormal);
        }

        [Fact]
        public void EachAbilityIsChosenWithTheShouldersAndCastingItSpendsManaAndCreatesItsEffect()
        {
            GameDriver driver = new GameDriver(GameDriver.NewSaveFolder());
            // IsInstanceOfType also matches subclasses of the effect's type.
            Func<Type, bool> exists = type => driver.Battle.GetEntities(typeof(Tile)).Any(t => type.IsInstanceOfType(t));
            Func<Player> player = () => FirstPlayer(driver);
            // Each ability is paired with the check that shows it worked; ChargedStrike's is a
            // weapon dealing three times the melee damage.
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
                // Waits until the player is alive, idle and on the ground with the weapon back in
                // hand, so the previous ability cannot block the next cast.
                driver.Until(() => player().Life > 0 && !player().AbilityInUse && !player().Weapon.AbilityInUse && !player().Attacking && player().Weapon.Attached && player().OnGround)
                    .Until(() =>
                    {
                        // Taps the right shoulder on a six-frame cycle (held on frames 0 to 2)
                        // while the wrong ability is selected, and ends only on a frame where
                        // Frame % 6 is 5, when the button is up.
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

            // Every ability must have been cast, in the table's order.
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
                    // A ghost is killed 100 above the player only while no Money lies in the
                    // scene, one drop at a time, until the player's money rises.
                    if (!driver.Battle.GetEntities(typeof(Money)).Any())
                        new Ghost(driver.Battle, FirstPlayer(driver).Position + new Vector2(0, -100)).TakeDamage(1000);
                    return FirstPlayer(driver).Money > before;
                })
                .Wait(2);
            driver.Run();

            Assert.Contains(driver.Battle.GetEntities(typeof(Floating)).Cast<Floating>(), f => f.Visible && f.Blending.R == 170 && f.Blending.G == 190);
        }

        private static Vector2 HoverPoint(BuyArea area)
        {
            // Scale.Y is used for both axes. With Scale.Y 1, Area.Height 200 and FrameHeight 100
            // the factor is 0.5, so a hover centre of (60, 40) gives Position + (30, 20).
            float factor = area.Scale.Y / area.Area.Height * area.Sprite.FrameHeight;
            return area.Position + new Vector2(area.HoverArea.Center.X, area.HoverArea.Center.Y) * factor;
        }

        private static GameDriver Buy(GameDriver driver, Func<BuyArea, bool> which, int button = GameDriver.A)
        {
            // The area is found again each time the cursor target is asked for; First throws if no
            // BuyArea matches.
            Func<BuyArea> area = () => driver.Battle.GetEntities(typeof(BuyArea)).Cast<BuyArea>().First(which);
            return driver.MoveCursor(0, () => HoverPoint(area())).Wait(2).Press(0, button);
        }

        private static GameDriver ToShop(GameDriver driver, int startState = 1)
        {
            // Waits until every Shop's Alpha reaches 1, when the shop is fully shown.
            return driver.ToBattle(startState).Until(() => driver.Battle.GetEntities(typeof(Shop)).Cast<Shop>().All(s => s.Alpha == 1));
        }

        [Fact]
        public void TheShopSellsAttributesItemsAndQuickButtonsFailsWhatCannotBeHadAndStartEndsIt()
        {
            GameDriver driver = new GameDriver(GameDriver.NewSaveFolder());
            Func<Player> player = () => FirstPlayer(driver);
            int start = 0, afterStrength = 0, afterWeapon = 0, afterFail = 0;
            bool medals = false;
            ToShop(driver).Do(() => start = player().Money);
            // One Strength costs 350 and raises Strength to 11.
            Buy(driver, b => b.Title == "Strength").Do(() => afterStrength = player().Money);
            Buy(driver, b => b.Changes == BuyArea.Parts.Weapon).Do(() => afterWeapon = player().Money);
            // Bought with X, the Boomerang is set on the X quick button.
            Buy(driver, b => b.Ability == Abilities.Boomerang, GameDriver.X);
            // The Lighting wizard purchase must fail and leave the money as it was; the money is
            // then raised to 5000 so price cannot stop the weapon buys below.
            Buy(driver, b => b.Title == "Lighting wizard").Do(() => { afterFail = player().Money; player().Money = 5000; });
            // The third weapon needs three medals: the player has one
            Buy(driver, b => b.Changes == BuyArea.Parts.Weapon);
            // After the second weapon buy, the right shoulder must leave every MedalBox visible;
            // Start then ends the shop and the test waits for wave 10.
            Buy(driver, b => b.Changes == BuyArea.Parts.Weapon)
                .Press(0, GameDriver.RightShoulder)
                .Do(() => medals = driver.Battle.GetEntities(typeof(MedalBox)).All(m => m.Visible))
                .Press(0, GameDriver.Start).Until(() => driver.Battle.Wave == 10);
            driver.Run();

            Assert.Equal(11, player().Strength);
            Assert.Equal(start - 350, afterStrength);
            Assert.Equal(2, player().WeaponImage);
            Assert.Equal(afterStrength - driver.Engine.GetItem(Items.Weapon, 0).Price, afterWeapon);
            Assert.Equal(Abilities.Boomerang, player().GetQuickButton(QuickButtons.X));
            Assert.Equal(afterWeapon, afterFail);
            Assert.True(medals);
        }

        private static GameDriver Place<T>(GameDriver driver, string title, Func<T, Vector2> at = null) where T : Placeable
        {
            // The unit being placed is the T still in its Positioning state; null once it is set
            // down or aborted.
            Func<T> placing = () => driver.Battle.GetEntities(typeof(T)).Cast<T>().FirstOrDefault(p => p.Positioning);
            Buy(driver, b => b.Title == title).Until(() => placing() != null);
            if (at != null)
                driver.MoveCursor(0, () => placing().VirtualMouse, () => at(placing()));
            // Clicks A on a six-frame cycle until no unit is positioning, releases A, then waits
            // for the shops to be fully shown again.
            return driver.Until(() => { driver.Set(0, GameDriver.A, driver.Frame % 6 < 3); return placing() == null; })
                .Do(() => driver.Set(0, GameDriver.A, false))
                .Until(() => driver.Battle.GetEntities(typeof(Shop)).Cast<Shop>().All(s => s.Alpha == 1));
        }

        [Fact]
        public void BoughtUnitsArePlacedOrAbortedAndThePlacedOnesDoTheirWork()
        {
            GameDriver driver = new GameDriver(GameDriver.NewSaveFolder());
            Func<Player> player = () => FirstPlayer(driver);
            // Castles are taken in the order the scene lists them.
            Func<int, Tiles.PlaceableObjects.Castle> castleAt = n => driver.Battle.GetEntities(typeof(Tiles.PlaceableObjects.Castle)).Cast<Tiles.PlaceableObjects.Castle>().ElementAt(n);
            Func<Tiles.PlaceableObjects.Castle> castle = () => castleAt(0);
            int beforeEye = 0, afterAbort = 0;
            bool arrows = false, bolts = false, lightings = false, seen = false;
            ToShop(driver, 4);
            // The first castle goes where the cursor stands; the second 75 to the left of it at
            // the cursor's height.
            Place<Tiles.PlaceableObjects.Castle>(driver, "Castle");
            Place<Tiles.PlaceableObjects.Castle>(driver, "Castle", c => new Vector2(castle().Position.X - 75, c.VirtualMouse.Position.Y));
            // B aborts the eye's placement; the money afterwards must be 300 more than right after
            // the purchase.
            Buy(driver, b => b.Title == "Watchful eye").Do(() => beforeEye = player().Money + 300)
                .Until(() => driver.Battle.GetEntities(typeof(Tiles.PlaceableObjects.WatchfulEye)).Any())
                .Press(0, GameDriver.B).Until(() => driver.Battle.GetEntities(typeof(Shop)).Cast<Shop>().All(s => s.Alpha == 1))
                .Do(() => afterAbort = player().Money);
            Place<Tiles.PlaceableObjects.Archer>(driver, "Archer", u => new Vector2(castle().UnitStandArea.Left + 50, castle().UnitStandArea.Top - 50));
            Place<Tiles.PlaceableObjects.Cannon>(driver, "Cannon", u => new Vector2(castleAt(1).UnitStandArea.Left + 150, castleAt(1).UnitStandArea.Top - 50));
            Place<Tiles.PlaceableObjects.Wizard>(driver, "Lighting wizard", u => new Vector2(castle().UnitStandArea.Left + 200, castle().UnitStandArea.Top - 50));
            Place<Tiles.PlaceableObjects.Stair>(driver, "Stair", u => new Vector2(castle().Position.X + 200, driver.Battle.GROUND_LEVEL - 10));
            Place<Tiles.PlaceableObjects.WatchfulEye>(driver, "Watchful eye", u => new Vector2(castleAt(1).Position.X + 50, castleAt(1).UnitStandArea.Top - 50));
            float climbed = float.MaxValue;
            Nightmare watched = null;
            // Keeps the player walking to the stair 200 right of the first castle and, within 15
            // pixels, tapping Down; healing each frame keeps them alive while every unit's
            // projectile is waited for.
            driver.Press(0, GameDriver.Start).Until(() =>
            {
                float distance = castle().Position.X + 200 - player().Position.X;
                driver.Set(0, GameDriver.DPadRight, distance > 15);
                driver.Set(0, GameDriver.DPadLeft, distance < -15);
                driver.Set(0, GameDriver.DPadDown, Math.Abs(distance) <= 15 && driver.Frame % 6 < 3);
                climbed = Math.Min(climbed, player().Position.Y);
                player().Heal(player().LifeMax);
                arrows |= driver.Battle.GetEntities(typeof(Arrow)).Any();
                bolts |= driver.Battle.GetEntities(typeof(CannonBolt)).Any();
                lightings |= driver.Battle.GetEntities(typeof(ChainLighting)).Any();
                // The eye shows a nightmare beside it, far from the player
                if (watched == null || watched.IsDestroyed)
                    watched = new Nightmare(driver.Battle, driver.Battle.GetEntities(typeof(Tiles.PlaceableObjects.WatchfulEye)).Single().Position - new Vector2(0, 100));
                // Counts only while the nightmare fades in past 0.75 more than 400 pixels from the
                // player, where the eye alone can show it.
                seen |= watched.AlphaGoto > 0.75f && Vector2.Distance(watched.Position, player().Position) > 400;
                // Also ends only after the player has climbed above GROUND_LEVEL - 300.
                return arrows && bolts && lightings && seen && climbed < driver.Battle.GROUND_LEVEL - 300;
            });
            driver.Run();

            Assert.Equal(beforeEye, afterAbort);
            Assert.True(arrows && bolts && lightings && seen);
        }

        [Fact]
        public void ADeadPlayerLeavesATombstoneWhereAnotherPlayerResurrectsThem()
        {
            GameDriver driver = new GameDriver(GameDriver.NewSaveFolder());
            Func<int, Player> player = n => driver.Battle.GetEntities(typeof(Player)).Cast<Player>().ElementAt(n);
            Func<Tombstone> stone = () => driver.Battle.GetEntities(typeof(Tombstone)).Cast<Tombstone>().FirstOrDefault();
            bool dead = false, lit = false;
            // Starts with two players; the second is killed and, once the tombstone appears, must
            // be neither enabled nor visible.
            driver.ToBattle(0, 2).Wait(10).Do(() => player(1).TakeDamage(10000))
                .Until(() => stone() != null).Do(() => dead = !player(1).Enabled && !player(1).Visible)
                .Until(() =>
                {
                    player(0).Heal(player(0).LifeMax);
                    // The first player walks to the stone and taps Down on a six-frame cycle there
                    // until the second is enabled again.
                    float distance = stone() == null ? 0 : stone().Position.X - player(0).Position.X;
                    driver.Set(0, GameDriver.DPadRight, distance > 15);
                    driver.Set(0, GameDriver.DPadLeft, distance < -15);
                    driver.Set(0, GameDriver.DPadDown, Math.Abs(distance) <= 15 && driver.Frame % 6 < 3);
                    lit |= driver.Battle.GetEntities(typeof(ResurrectLight)).Any();
                    return player(1).Enabled;
                });
            driver.Run();

            Assert.True(dead);
            Assert.True(player(1).Visible && player(1).Life > 0);
            Assert.True(lit);
            // The tombstone is gone after the resurrection.
            Assert.Null(stone());
        }
    }
}
