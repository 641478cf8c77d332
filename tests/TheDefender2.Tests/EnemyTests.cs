using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using TheDefender2.Tiles;
using TheDefender2.Tiles.EnemyObjects;
using Xunit;
using Types = System.Collections.Generic.HashSet<System.Type>;

namespace TheDefender2.Tests
{
    public class EnemyTests
    {
        [Fact]
        public void EveryEnemyOfTheTableSpawnsMovesAttacksAndDiesByTheWeaponAndAFireball()
        {
            GameDriver driver = new GameDriver(GameDriver.NewSaveFolder());
            GameEngine engine = driver.Engine;
            Types table = new Types(), spawned = new Types(), moved = new Types(), struck = new Types();
            List<Enemy> alive = null;
            bool grabbed = false, money = false;
            // This updates the sets from the enemies alive now. A kind counts as moved once one of
            // it is more than 500 pixels from its start.
            Action look = () =>
            {
                alive = Fight.Enemies(engine);
                spawned.UnionWith(alive.Select(e => e.GetType()));
                moved.UnionWith(alive.Where(e => (e.Position - e.StartPosition).Length() > 500).Select(e => e.GetType()));
                struck.UnionWith(alive.Where(e => e.LastHitBullet is Weapon).Select(e => e.GetType()));
                grabbed |= Fight.Player(engine).Grabbed;
                money |= Fight.Scene(engine).GetEntities(typeof(Money)).Count > 0;
            };
            // The first wave brings three of each of the eleven enemies of the table, on Hard
            driver.ToMenu().Do(() =>
            {
                for (int i = 0; i < 11; i++)
                {
                    engine.GetWave(0).EnemyCount[i] = 3;
                    table.Add(engine.GetEnemy((Enemies)i).Type);
                }
            });
            // They come, and Handsy grabs the player (before the swings kill the Handsys around him; a new one comes if all died)
            Fight.Start(driver, 0, Difficulties.Hard).Until(() =>
            {
                look();
                // A new Handsy comes from the left only when every kind has moved, nobody has
                // grabbed the player and no Handsy is alive.
                if (moved.IsSupersetOf(table) && !grabbed && !alive.OfType<Handsy>().Any())
                    new Handsy(Fight.Scene(engine), new Vector2(-200, 0));
                return moved.IsSupersetOf(table) && grabbed;
            });
            // Charged swings: one of each kind is put on the weapon (its bounds along, as an egg hatches right there)
            // until the weapon struck that kind; so many at once would kill the player
            driver.Until(() =>
            {
                look();
                Player player = Fight.Player(engine);
                // The player is invulnerable while the enemies are piled on the weapon.
                player.Invulnerable = true;
                // The trigger is held for 64 of every 80 frames for a charged swing, then released
                // for 16.
                driver.Axis(0, GameDriver.TriggerRight, driver.Frame % 80 < 64 ? short.MaxValue : short.MinValue);
                foreach (Enemy e in alive.Where(e => player.Attacking && !struck.Contains(e.GetType())).GroupBy(e => e.GetType()).Select(g => g.First()))
                {
                    e.Position = player.Weapon.Position;
                    e.UpdateEnd(null);
                }
                return struck.IsSupersetOf(table);
            });
            // The others come and attack: Spite spits, eggs hatch, Telephony makes illusions
            driver.Until(() =>
            {
                look();
                // Vulnerability is back on so Tanked can grow, while Fight heals the player every
                // frame.
                Fight.Player(engine).Invulnerable = false;
                driver.Axis(0, GameDriver.TriggerRight, short.MinValue);
                return Fight.Player(engine).Tanked > 0 && spawned.IsSupersetOf(new[] { typeof(Stiggy), typeof(Spiteling), typeof(GhostIllusion) });
            });
            // Fireballs until the wave is over: all died
            driver.Until(() =>
            {
                look();
                // Every ten frames a fireball of 1000 goes at every enemy, until wave 1 begins.
                if (driver.Frame % 10 == 0)
                    alive.ForEach(e => Fight.Fireball(engine, e, 1000));
                return Fight.Scene(engine).Wave > 0;
            });
            driver.StepTimeout = 6000;
            driver.Run();

            Assert.True(money);
            Assert.True(engine.GetPlayerInfo(PlayerIndex.One).EnemiesSlain >= 27);
        }

        [Fact]
        public void EachBossFightsWithItsPartsUntilItDiesAndItsWaveEnds()
        {
            GameDriver driver = new GameDriver(GameDriver.NewSaveFolder());
            GameEngine engine = driver.Engine;
            string[] songs = { "Walker", "Hangten", "Soucanze", "Enorm", "TheMuun" };
            // What shows the boss's phase: Diepede's roar, Hangten's hands, Soucanze's fire, Enorm's poison, TheMuun's ghosts
            Type[] phases = { typeof(Stinger), typeof(HangtenHand), typeof(Spiteling), typeof(Spiteling), typeof(Ghost) };
            Types seen = new Types();
            // Waves 10 to 14 bring the five bosses, on Hard
            driver.ToMenu().Do(() =>
            {
                for (int i = 0; i < 5; i++)
                {
                    Array.Clear(engine.GetWave(10 + i).EnemyCount, 0, 16);
                    // Boss b is the b-th entry after Diepede in Enemies.
                    engine.GetWave(10 + i).EnemyCount[(int)Enemies.Diepede + i] = 1;
                }
            });
            // Start state 1 begins at wave 10, the first boss.
            Fight.Start(driver, 1, Difficulties.Hard);
            for (int i = 0; i < 5; i++)
            {
                int b = i;
                Boss boss = null;
                BossLife bar = null;
                bool phase = false, dead = false;
                driver.Until(() => (boss = Fight.Enemies(engine).OfType<Boss>().FirstOrDefault()) != null).Until(() =>
                {
                    bar = Fight.Scene(engine).GetEntities(typeof(BossLife)).Cast<BossLife>().Single();
                    // The attack starts once the boss has appeared, its bar is fully shown and its
                    // own song plays.
                    return boss.Appeared && bar.Alpha >= 1 && MediaPlayer.Queue.ActiveSong?.Name == songs[b];
                });
                // A fireball every twenty frames at the boss and its parts (soft until its phase showed), then at the rest
                driver.Until(() =>
                {
                    // After the last boss the scene is the ending, where Fight.Scene would throw,
                    // so this returns first.
                    if (engine.CurrentScene is Scenes.EndingScene)
                        return dead && bar.IsDestroyed;
                    List<Enemy> enemies = Fight.Enemies(engine);
                    seen.UnionWith(enemies.Select(e => e.GetType()));
                    phase |= enemies.Any(e => e.GetType() == phases[b]);
                    List<Enemy> targets = enemies.Where(e => !e.Invulnerable && !(e is Spiteling || e is Stinger)
                        && (dead || e is Boss || e is HangtenHand || e is EnormPart)).ToList();
                    if (driver.Frame % 20 == 0 && targets.Count > 0)
                        Fight.Fireball(engine, targets[driver.Frame / 20 % targets.Count], phase ? 100 : 1);
                    if (boss.IsDestroyed && !dead)
                    {
                        dead = true;
                        Assert.True(boss.Life <= 0);
                        // Every boss except TheMuun must drop money worth 500.
                        Assert.True(b == 4 || Fight.Scene(engine).GetEntities(typeof(Money)).Any(m => ((Money)m).Value == 500));
                    }
                    // This ends once the bar is gone, the next wave (11 + b) has begun and no
                    // sound wave is left.
                    return dead && bar.IsDestroyed && Fight.Scene(engine).Wave == 11 + b && !Fight.Scene(engine).GetEntities(typeof(SoundWave)).Any();
                });
            }
            driver.StepTimeout = 4000;
            driver.Run();

            // This passes when every phase marker and the three part types were seen at least
            // once.
            Assert.Subset(seen, new Types(phases) { typeof(Handsy), typeof(SoucanzeEye), typeof(EnormPart) });
        }
    }
}
