using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Scenes;
using System.Linq;

namespace TheDefender2.Tiles
{
    /// <summary>
    /// Displays how many waves there still are left.
    /// </summary>
    public class WaveCounter : Tile
    {
        /// <summary>
        /// The scene this tile belongs to.
        /// </summary>
        private BattleScene battleScene;
        /// <summary>
        /// Font which is used to display the amount of waves.
        /// </summary>
        private SpriteFont font;

        /// <summary>
        /// The scene to which this wave counter belongs to.
        /// </summary>
        public BattleScene BattleScene
        {
            get { return battleScene; }
            private set { battleScene = value; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="scene">The scene to which this tile belongs to.</param>
        public WaveCounter(BattleScene scene)
            : base(scene, Vector2.Zero)
        {
            BattleScene = scene;
            font = Game.Content.Load<SpriteFont>(@"Fonts/CurrentWave");
            Scale = new Vector2(0.5f);
            Alpha = 0f;
            Sprite = SpriteLibrary.Get("CurrentWave");
            DepthValue = -1100;
            InterfaceItem = true;
            // Centred horizontally using the scaled half frame width. A 1280-wide view with a
            // 300-wide frame at scale 0.5 gives X = 565.
            Position = new Vector2(BattleScene.View.Width / 2 - (Sprite.FrameWidth / 2f) * Scale.X, BattleScene.View.SafeArea.Top);
        }

        /// <summary>
        /// Updates the wave counter.
        /// </summary>
        /// <param name="gameTime">Time passed since the last call of Update.</param>
        public override void Update(GameTime gameTime)
        {
            // Hides while any boss life bar is visible. Fading out takes 40 updates, fading in
            // takes 100.
            if (Scene.GetEntities<BossLife>().Any(x => x.Alpha > 0))
            {
                Alpha = HelpFunctions.MoveTowards(Alpha, 0f, 0.025f);
            }
            else if (BattleScene.Wave >= 0 && BattleScene.Wave < 49)
            {
                Alpha = HelpFunctions.MoveTowards(Alpha, 1f, 0.010f);
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the wave counter
        /// </summary>
        /// <param name="gameTime">Tiem passed since the last call of the draw method.</param>
        public override void Draw(GameTime gameTime)
        {
            // Wave is zero-based, so it is shown plus one.
            string text = "Wave: " + (BattleScene.Wave + 1);
            // Centres the text on point (150, 60) of the unscaled sprite, drawn just in front of
            // it.
            SpriteBatch.DrawString(font, text, Position + (new Vector2(150f, 60f) - font.MeasureString(text) / 2f) * Scale,
                HelpFunctions.ChangeAlpha(Color.Black, Alpha), 0f, Vector2.Zero, Scale, SpriteEffects.None, Depth - 0.0000001f);
            base.Draw(gameTime);
        }
    }
}
