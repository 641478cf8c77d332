/*
 * Keeps a battle going by itself for tests. Start queues steps on a GameDriver that set the
 * engine's start wave and difficulty, add a Fight component to the engine if it has none, and
 * pulse player one's Start button until a BattleScene is current. From then on Fight's Update runs
 * each frame beside the driver and refills every player's life. The static helpers cast the
 * current scene to BattleScene, so they can only be used while a battle is showing.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using TheDefender2.Scenes;
using TheDefender2.Tiles;

namespace TheDefender2.Tests
{
    /// <summary>Plays along in a one-player battle: heals the player, leaves each shop with Start, draws one frame in sixteen.</summary>
    public sealed class Fight : GameComponent
    {
        private readonly GameDriver driver;
        /// <summary>
        /// Counts this component's own updates; it is separate from driver.Frame.
        /// </summary>
        private int frames;

        private Fight(GameDriver driver) : base(driver.Engine) { this.driver = driver; }

        public override void Update(GameTime gameTime)
        {
            // Draw runs only when the count is a multiple of 16 (16, 32, …), so 15 of every 16
            // frames only update.
            if (++frames % 16 != 0)
                Game.SuppressDraw();
            BattleScene scene = driver.Engine.CurrentScene as BattleScene;
            if (scene == null)
                return;
            foreach (Player player in scene.GetEntities(typeof(Player)))
                player.Heal(player.LifeMax);
            // While shopping, Start is down for five frames and up for five, so each press is a
            // new press; outside a shop the button is left up.
            driver.Set(0, GameDriver.Start, scene.Shopping && frames % 10 < 5);
        }

        // From the menu: player one starts a battle with the waves from startState * 10
        public static GameDriver Start(GameDriver driver, int startState, Difficulties difficulty)
        {
            GameEngine engine = driver.Engine;
            return driver.Do(() =>
            {
                engine.StartState = startState;
                engine.Difficulty = difficulty;
                // Calling Start again on the same engine does not add a second Fight.
                if (!engine.Components.OfType<Fight>().Any())
                    engine.Components.Add(new Fight(driver));
            }).Until(() =>
            {
                // Pulses Start the same five-down, five-up way until the battle scene replaces the
                // menu.
                driver.Set(0, GameDriver.Start, !(engine.CurrentScene is BattleScene) && driver.Frame % 10 < 5);
                return engine.CurrentScene is BattleScene;
            });
        }

        public static BattleScene Scene(GameEngine engine) { return (BattleScene)engine.CurrentScene; }

        public static List<Enemy> Enemies(GameEngine engine) { return Scene(engine).GetEntities(typeof(Enemy)).Cast<Enemy>().ToList(); }

        public static Player Player(GameEngine engine) { return (Player)Scene(engine).GetEntities(typeof(Player)).First(); }

        // The player's fireball on the enemy: it strikes through the scene's collisions
        public static void Fireball(GameEngine engine, Enemy enemy, float damage)
        {
            // The fireball appears at the centre of the enemy's box, owned by the first player,
            // and its damage is set after it is built.
            new Tiles.Bullets.Fireball(Scene(engine), enemy.BoundingBox.Center.ToVector2(), Player(engine)).Damage = damage;
        }
    }
}
