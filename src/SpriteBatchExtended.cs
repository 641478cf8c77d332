/*
 * Extends SpriteBatch with simple shape drawing built from two textures created once in the
 * constructor: a 1x1 white pixel and a 512x512 white disc with transparent corners. Lines,
 * rectangle outlines, filled rectangles and dots all stretch or rotate the pixel. Circles scale
 * the disc. Every shape is tinted by the color passed in. Like any SpriteBatch draw, these calls
 * must happen between Begin and End.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TheDefender2
{
    public class SpriteBatchExtended : SpriteBatch
    {
        /// <summary>
        /// Side length of the generated circle texture; its radius is half of this, 256.
        /// </summary>
        const int CIRCLE_DIAMETER = 512;
        private Texture2D pixel;
        private Texture2D circle;

        public Texture2D Pixel
        {
            get
            {
                return pixel;
            }
        }

        public Texture2D Circle
        {
            get
            {
                return circle;
            }
        }

        public SpriteBatchExtended(GraphicsDevice graphicsDevice)
            : base(graphicsDevice)
        {
            // A single white pixel can be stretched and tinted into any solid rectangle or line.
            pixel = new Texture2D(graphicsDevice, 1, 1);
            pixel.SetData<Color>(new Color[] { Color.White });
            //Circle generator
            circle = new Texture2D(graphicsDevice, CIRCLE_DIAMETER, CIRCLE_DIAMETER);
            Color[] colors = new Color[CIRCLE_DIAMETER * CIRCLE_DIAMETER];
            {
                for (int y = 0; y < CIRCLE_DIAMETER; y++)
                {
                    for (int x = 0; x < CIRCLE_DIAMETER; x++)
                    {
                        // Pixels closer than 256 to the point (256,256) are opaque white; the rest
                        // are fully transparent white. This gives a hard-edged disc filling the
                        // texture.
                        float distance = Vector2.Distance(new Vector2(x, y), Vector2.One * CIRCLE_DIAMETER / 2);
                        if (distance < CIRCLE_DIAMETER / 2)
                        {
                            colors[x + y * CIRCLE_DIAMETER] = new Color(255, 255, 255, 255);
                        }
                        else
                        {
                            colors[x + y * CIRCLE_DIAMETER] = new Color(255, 255, 255, 0);
                        }
                    }
                }
            }
            circle.SetData(colors);
        }

        /// <summary>
        /// Scales the pixel to thickness by the start-to-end distance and rotates it by
        /// HelpFunctions.Angle. The origin (0.5, 1) is the pixel's bottom centre, so the line is
        /// centred across its thickness and rotates around the start point.
        /// </summary>
        public void DrawLine(Vector2 start, Vector2 end, Color color, int thickness, float depth)
        {
            base.Draw(Pixel, //Texture2D
                start, //Position
                null, //Source rectangle
                color, //Color
                HelpFunctions.Angle(start, end), //Angle
                new Vector2(.5f, 1), //Origin
                new Vector2(thickness, Vector2.Distance(start, end)), //Scale
                SpriteEffects.None, //SpriteEffect
                depth //Depth
                );
        }

        public void DrawRectangle(Vector2 position, Vector2 size, Color color, int thickness, float depth)
        {
            // These overloads cast to int, so fractional positions and sizes are truncated before
            // drawing.
            DrawRectangle(position, (int)size.X, (int)size.Y, color, thickness, depth);
        }

        public void DrawRectangle(Vector2 position, int width, int height, Color color, int thickness, float depth)
        {
            DrawRectangle((int)position.X, (int)position.Y, width, height, color, thickness, depth);
        }

        public void DrawRectangle(Rectangle rectangle, Color color, int thickness, float depth)
        {
            DrawRectangle(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, color, thickness, depth);
        }

        /// <summary>
        /// Each edge line is moved inward by half the thickness so the stroke stays inside the
        /// rectangle. For example, a thickness of 4 at x=0 draws the left edge centred at x=2,
        /// covering 0 to 4.
        /// </summary>
        public void DrawRectangle(int x, int y, int width, int height, Color color, int thickness, float depth)
        {
            float adjust = thickness / 2f;
            DrawLine(new Vector2(x + adjust, y), new Vector2(x + adjust, y + height), color, thickness, depth);
            DrawLine(new Vector2(x + width - adjust, y), new Vector2(x + width - adjust, y + height), color, thickness, depth);
            DrawLine(new Vector2(x, y + adjust), new Vector2(x + width, y + adjust), color, thickness, depth);
            DrawLine(new Vector2(x, y + height - adjust), new Vector2(x + width, y + height - adjust), color, thickness, depth);
        }

        /// <summary>
        /// Stretches the pixel over the whole destination rectangle, with no rotation.
        /// </summary>
        public void DrawRectangleFilled(Rectangle rectangle, Color color, float depth)
        {
            base.Draw(Pixel, //Texture2D
                rectangle,
                null, //Source rectangle
                color, //Color
                0, //Angle
                Vector2.Zero, //Origin
                SpriteEffects.None, //SpriteEffect
                depth //Depth
                );
        }

        /// <summary>
        /// Draws a square of side thickness centred on the position, because the origin is the
        /// pixel's middle.
        /// </summary>
        public void DrawDot(Vector2 position, int thickness, Color color, float depth)
        {
            base.Draw(Pixel, //Texture2D
                position, //Position
                null, //Source rectangle
                color, //Color
                0, //Angle
                Vector2.One * .5f, //Origin
                thickness, //Scale
                SpriteEffects.None, //SpriteEffect
                depth //Depth
                );
        }

        /// <summary>
        /// The origin is the texture centre, so position is the circle's centre. The scale is
        /// radius/256; for example, radius 64 gives 0.25, a 128-pixel diameter.
        /// </summary>
        public void DrawCircle(Vector2 position, float radius, Color color, float depth)
        {
            base.Draw(Circle, //Texture2D
                position, //Position
                null, //Source rectangle
                color, //Color
                0, //Angle
                Vector2.One * Circle.Width / 2f, //Origin
                new Vector2(radius / Circle.Width * 2), //Scale
                SpriteEffects.None, //SpriteEffect
                depth //Depth
                );
        }
    }
}
