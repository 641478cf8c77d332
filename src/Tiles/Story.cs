using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TheDefender2.Tiles
{
    /// <summary>
    /// This tile contains dialogs for the players. Displays them all around
    /// the screen.
    /// </summary>
    public class Story : Tile
    {
        /// <summary>
        /// The font used for displaying the story.
        /// </summary>
        private SpriteFont font;

        /// <summary>
        /// Stores the next story to be displayed.
        /// </summary>
        private int storyCurrent;
        /// <summary>
        /// Between which bounds the story is allowed to display.
        /// </summary>
        private Rectangle toBeInArea;

        /// <summary>
        /// The alpha value currently goto.
        /// </summary>
        public float AlphaGoto
        {
            get { return alphaGoto; }
            set { alphaGoto = value; }
        }
        /// <summary>
        /// The alpha value currently goto.
        /// </summary>
        private float alphaGoto = 1.0f;

        /// <summary>
        /// All the story messages.
        /// </summary>
        private string[] story = { "This was supposed to be an era of peace...",
                                                    "A time for joy...", 
                                                    "But They never rest... never sleep...",
                                                    "The second wave is coming...",
                                                    "A war is inevitable...",
                                                    "But we will stand our ground...",
                                                    "We will show no fear...", 
                                                    "Darkness will not devour us...",
                                                    "We will, we MUST, prevail...",
                                                    "No one else can stop them...",
                                                    "At dawn we will face them...",
                                                    "At dawn we will fight...",
                                                    "Too many have already died...",
                                                    "Too many gone too early, ahead of their time...",
                                                    "But we are stronger...",
                                                    "At this night we will be victorius...",
                                                    "When sun sets we will still stand...",
                                                    "We will stand strong...", 
                                                    "The last line of defense...",
                                                    "The last of a dynasty...",
                                                    "The last... ",
                                                    "Defenders...",
                                                    "And... yet..."};

        /// <summary>
        /// All the allowed positions for displaying a story message.
        /// </summary>
        private Vector2[] positions = { new Vector2(2200, 1000),
                                                           new Vector2(2300, 1500),
                                                           new Vector2(2300, 1750),
                                                           new Vector2(700, 900),
                                                           new Vector2(1500, 1900)};

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="scene">The scene which to which this tile belongs to.</param>
        /// <param name="beAboveThis">The tile above which the story is displayed.</param>
        public Story(Scene scene, Tile beAboveThis)
            : base(scene, Vector2.Zero)
        {
            font = Game.Content.Load<SpriteFont>(@"Fonts/Story");
            // Starts almost transparent and fades in toward an AlphaGoto of 1.
            Alpha = 0.01f;
            DepthValue = 10;
            InterfaceItem = true;
            // The display area begins 200 scaled units right of and above the safe-area centre. It
            // reaches the safe area's right edge and ends at the screen position of the given
            // tile's top. If that top is above Y, the height is negative.
            int X = (int)(Scene.View.SafeArea.Center.X + 200 * Scale.X), Y = (int)(Scene.View.SafeArea.Center.Y - 200 * Scale.Y), W = Scene.View.SafeArea.Center.X + Scene.View.SafeArea.Width / 2 - X, H = (int)(Scene.View.WorldToScreen(new Vector2(0, beAboveThis.BoundingBox.Top)).Y - Y);

            toBeInArea = new Rectangle(X, Y, W, H);

            NewPosition();
        }

        
        /// <summary>
        /// Goes to a new position.
        /// </summary>
        private void NewPosition()
        {
            // Picks a random top-left so the current message, measured at this scale, fits inside
            // the area. Random.Next throws on a negative bound, hence Math.Max. A message wider or
            // taller than the area is placed at the area's edge. Example: a 500-wide area and a
            // 300-wide message give an X offset of 0 to 199.
            Position = new Vector2(toBeInArea.X + GameEngine.Random.Next(Math.Max(0, (int)(toBeInArea.Width - (font.MeasureString(story[storyCurrent]).X) * Scale.X))), toBeInArea.Y + GameEngine.Random.Next(Math.Max(0, (int)(toBeInArea.Height - font.MeasureString(story[storyCurrent]).Y * Scale.Y))));
        }

        /// <summary>
        /// Updates the story tile.
        /// </summary>
        /// <param name="gameTime">Time passed since the last call of Update.</param>
        public override void Update(GameTime gameTime)
        {
            // Alpha steps 0.015 per update toward AlphaGoto. Reaching 1 flips the goal to 0, so
            // each message fades in and out over about 66 updates each way.
            if (Alpha < AlphaGoto)
            {
                Alpha += 0.015f;
            }if (Alpha > AlphaGoto)
            {
                Alpha -= 0.015f;
            }
            if (Alpha >= 1)
            {
                AlphaGoto = 0f;
            }
            // The message drifts upward 0.25 scaled units per update while shown.
            Position -= new Vector2(0, 0.25f * Scale.Y);
            // Once faded out, the next message starts at a fresh position measured for its own
            // size. After the last message it wraps to the first.
            if (Alpha <= 0)
            {
                AlphaGoto =1;
                storyCurrent++;
                if (storyCurrent >= story.Length)
                {
                    storyCurrent = 0;
                }
                NewPosition();
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the story tile.
        /// </summary>
        /// <param name="gameTime">Time passed since the last call of the draw method.</param>
        public override void Draw(GameTime gameTime)
        {
            // Draws in white with the tile's Alpha and ignores Blending and Angle.
            SpriteBatch.DrawString(font, story[storyCurrent], Position, new Color(1.0f, 1.0f, 1.0f, Alpha), 0f, Vector2.Zero, Scale, SpriteEffects.None, Depth);
        }
    }
}
