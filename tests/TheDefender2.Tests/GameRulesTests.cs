/*
 * Checks game rules that need no input. One test works out the starting money straight from the
 * loaded enemy and wave tables. The other builds a tiny two-frame texture and checks how a
 * vertical flip and a sprite change are handled. Both create their GameEngine on the driver's
 * single game thread. The assembly attribute turns off parallel test runs, so engines never run at
 * the same time.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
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
            // OnGameThread runs the engine on the shared game thread. It hands back the result, or
            // throws again any exception raised there.
            int[] money = GameDriver.OnGameThread(() =>
            {
                using (GameEngine engine = new GameEngine())
                {
                    engine.LoadEnemies();
                    engine.LoadWaves();
                    // Start state 0 is expected to give no money and start state 1 the sum the
                    // comment below explains.
                    return new[] { engine.GetStartMoney(0), engine.GetStartMoney(1) };
                }
            });

            // Waves 1-10: 100 ghosts (50 gold) and 36 nightmares (70 gold) drop a third of their gold,
            // Diepede always drops 500, the fifth wave adds 500; 85% of that is handed out.
            Assert.Equal(new[] { 0, 2980 }, money);
        }

        [Fact]
        public void AVerticallyFlippedFrameOfASheetWithRowsMirrorsInItsOwnFrameAndATileKeepsToTheFramesOfItsSprite()
        {
            GameDriver driver = new GameDriver(GameDriver.NewSaveFolder());
            Sprite sheet = null;
            int frameAfterChange = -1;
            // The texture and tile are built inside a step because they need the running engine's
            // GraphicsDevice and current scene.
            driver.ToMenu().Do(() =>
            {
                // one column of two 4x4 frames: only the top two rows of the first frame are solid
                Texture2D texture = new Texture2D(driver.Engine.GraphicsDevice, 4, 8);
                Color[] pixels = new Color[32];
                for (int i = 0; i < 8; i++)
                    pixels[i] = Color.White;
                texture.SetData(pixels);
                sheet = new Sprite(texture, new Vector2(1, 1), Sprite.MINIMAL_BOUNDING_BOX, 1, 2);

                Tile tile = new Tile(driver.Engine.CurrentScene, Vector2.Zero);
                tile.Sprite = sheet;
                tile.FrameIndex = 1;
                tile.Sprite = driver.Engine.CurrentScene.SpriteLibrary.Get("NoSprite");
                frameAfterChange = tile.FrameIndex;
            });
            driver.Run();

            // Flipped inside frame 0 (rows 0–3), row 3 reads from row 0, which is solid.
            Assert.True(sheet.ContainsPixel(0, 3, SpriteEffects.FlipVertically));
            // Row 7 lies in frame 1; flipped inside that frame it reads from row 4, which is
            // transparent.
            Assert.False(sheet.ContainsPixel(0, 7, SpriteEffects.FlipVertically));
            // Origin (1, 1) flipped in a frame 4 pixels high becomes (1, 4 − 1) = (1, 3).
            Assert.Equal(new Vector2(1, 3), sheet.GetOrigin(SpriteEffects.FlipVertically));
            // Frame 1 was chosen on the two-frame sheet; after the sprite is swapped the index is
            // expected back at 0.
            Assert.Equal(0, frameAfterChange);
        }
    }
}
