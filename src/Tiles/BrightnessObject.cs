using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Scenes;

namespace TheDefender2.Tiles
{
    public class BrightnessObject : GameObject
    {
        #region Properties

        private BattleScene battleScene;
        /// <summary>
        /// <see cref="BattleScene"/> in which this <see cref="BrightnessObject"/> exists
        /// </summary>
        public BattleScene BattleScene
        {
            get { return battleScene; }
            private set { battleScene = value; }
        }

        private bool transparentOnFreeze = true;
        /// <summary>
        /// Is <see cref="BrightnessObject"/> transparent when the game is paused?
        /// </summary>
        public bool TransparentOnFreeze
        {
            get { return transparentOnFreeze; }
            set { transparentOnFreeze = value; }
        }

        private Color realBlending;
        /// <summary>
        /// The color of this <see cref="BrightnessObject"/>,
        /// in other words the value that was set from 
        ///     <see cref="BrightnessObject.Blending"/>
        /// </summary>
        public Color RealBlending
        {
            get { return realBlending; }
            private set { realBlending = value; }
        }

        /// <summary>
        /// The value that is computed realBlending * sqrt(BrightnessFactor) (<see cref="BattleScene.BrightnessFactor"/>)
        /// </summary>
        public new Color Blending
        {
            // Hides the base member, so writes through a GameObject reference skip this scaling.
            get { return blending; }
            set
            {
                realBlending = value;
                // The factor is applied only at assignment, so a later change shows only once
                // Blending is set again.
                float sqrt = (float)Math.Sqrt(BattleScene.BrightnessFactor);
                // The alpha of the assigned color is dropped in favour of the current Alpha. For
                // example, R 200 with BrightnessFactor 0.25 gives 200/255*0.5, about 100; factors
                // above 1 brighten until a channel clamps at 255.
                blending = new Color(value.R / 255f * sqrt, value.G / 255f * sqrt, value.B / 255f * sqrt, Alpha);
            }
        }

        #endregion

        /// <summary>
        /// Creates a new instance of the <see cref="BrightnessObject"/> class
        /// </summary>
        /// <param name="scene">The <see cref="BattleScene"/> where this <see cref="BrightnessObject"/> belongs</param>
        /// <param name="position">Initial position of the <see cref="BrightnessObject"/></param>
        public BrightnessObject(BattleScene scene, Vector2 position)
            : base (scene, position)
        {
            // Must come before Blending is set below, because the Blending setter reads
            // BattleScene.BrightnessFactor.
            BattleScene = scene;
            Blending = Color.White;
        }
    }
}
