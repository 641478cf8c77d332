/*
 * A full-view interface rectangle whose colour and alpha ease toward GotoColor and GotoAlpha. A
 * Blending change from outside runs OnBlendingChange, which records the new colour and the current
 * alpha as the targets. Update sets ignore during its own easing writes, so those writes do not
 * replace the targets.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TheDefender2.Tiles
{
    public class Overlay : Tile
    {
        #region properties
        public Color GotoColor
        {
            get { return this.gotoColor; }
            set { this.gotoColor = value; }
        }

        public float GotoAlpha
        {
            get { return this.gotoAlpha; }
            set { this.gotoAlpha = value; }
        }
        #endregion

        private Color gotoColor = Color.White;
        float gotoAlpha;
        /// <summary>
        /// True only while Update is assigning Blending and Alpha.
        /// </summary>
        bool ignore;


        #region construction
        public Overlay(Scene scene)
            : base(scene, Vector2.Zero)
        {
            this.Sprite = this.SpriteLibrary.Get("Rectangle");
            this.InterfaceItem = true;

            this.Scale = new Vector2(this.Scene.View.Width / (float)this.Sprite.FrameWidth,
                                    this.Scene.View.Height / (float)this.Sprite.Texture.Height);
            this.Alpha = 0;
        }
        #endregion


        protected override void OnBlendingChange()
        {
            // When Blending is set directly, the targets become the values just set. The overlay
            // then stays there rather than easing back.
            if (!this.ignore)
            {
                this.GotoColor = this.Blending;
                this.GotoAlpha = this.Alpha;
            }
            base.OnBlendingChange();
        }

        #region update
        public override void Update(GameTime gameTime)
        {
            this.ignore = true;

            // Covers 10% of the remaining colour difference per update, so it approaches the
            // target ever more slowly.
            this.Blending = Color.Lerp(this.Blending, this.GotoColor, 0.1f);
            // Alpha is moved toward GotoAlpha through HelpFunctions.PointVariableTowardsVariable
            // with a step of 0.01.
            this.Alpha = HelpFunctions.PointVariableTowardsVariable(this.Alpha, this.GotoAlpha, 0.01f);

            this.ignore = false;

            base.Update(gameTime);
        }
        #endregion
    }
}
