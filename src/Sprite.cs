using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace TheDefender2
{
    /// <summary>
    /// This class represents a sprite image, used on screen for the graphical representation of objects, animated or non-animated.
    /// </summary>
    public class Sprite
    {
        #region Fields

        private Texture2D texture;
        /// <summary>
        /// The effect index is the SpriteEffects value: 0 for none, 1 for a horizontal flip and 2
        /// for a vertical flip.
        /// </summary>
        private bool[,,] textureData; // For the [][][], the first index are effects, the second X coordinates and the third Y coordinates
        private Vector2 origin;
        private Vector2 originHorizontal;
        private Vector2 originVertical;
        private Rectangle[] boundingBoxes;
        private Rectangle[] sourceRectangles;
        private int frames;
        private int columns;
        private int rows;
        private int frameWidth;
        private int frameHeight;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the 2D texture containing the image(s) for this sprite.
        /// </summary>
        public Texture2D Texture
        {
            get { return texture; }
            private set { texture = value; }
        }

        /// <summary>
        /// Gets the texture data of the spritesheet, indicating wether each of them is solid or transparant.
        /// The value will be true when the pixel is solid, false when it is transparant.
        /// </summary>
        public bool[,,] TextureData
        {
            get { return textureData; }
            private set { textureData = value; }
        }

        /// <summary>
        /// This functions returns true if the specified x and y position are not transparant in the texture.
        /// </summary>
        /// <param name="x">The x-position on the texture.</param>
        /// <param name="y">The y-position on the texture.</param>
        /// <returns>True if the pixel at the specified position is not transparant.</returns>
        public bool ContainsPixel(int x, int y, SpriteEffects spriteEffect)
        {
            // Only valid for sprites that took the eager branch in the constructor. Otherwise
            // textureData is never built. Combined flip flags (3) fall outside the first
            // dimension.
            return textureData[(int)spriteEffect, x, y];
        }

        /// <summary>
        /// Returns the origin vector towards the draw origin for this sprite.
        /// </summary>
        /// <returns>The Vector2 origin of the frame.</returns>
        public Vector2 GetOrigin(SpriteEffects effect)
        {
            // Flipped origins are mirrored within the frame, e.g. a width of 64 with origin X 10
            // gives 54. Combined flags get the unflipped origin.
            switch (effect)
            {
                case SpriteEffects.FlipHorizontally:
                    return originHorizontal;

                case SpriteEffects.FlipVertically:
                    return originVertical;

                default:
                    return origin;
            }
        }

        /// <summary>
        /// Gets the boundingbox for a certain frame of the sprite.
        /// </summary>
        /// <param name="frameIndex">The index of the frame.</param>
        /// <returns>The bounding Rectangle for the specified frame.</returns>
        public Rectangle GetBoundingBox(int frameIndex)
        {
            return boundingBoxes[frameIndex];
        }

        /// <summary>
        /// Gets the sourceRectangle for a certain frame of the sprite.
        /// </summary>
        /// <param name="frameIndex">The index of the frame.</param>
        /// <returns>The source Rectangle for a certian frame in the sprite.</returns>
        public Rectangle GetSourceRectangle(int frameIndex)
        {
            return sourceRectangles[frameIndex];
        }

        /// <summary>
        /// Gets the amount of frames that this sprite has.
        /// </summary>
        public int Frames
        {
            get { return frames; }
            private set { frames = value; }
        }

        /// <summary>
        /// Gets the number of columns that the tilesheet has.
        /// </summary>
        public int Columns
        {
            get { return columns; }
            private set { columns = value; }
        }

        /// <summary>
        /// Gets the number of rows that the tilesheet has.
        /// </summary>
        public int Rows
        {
            get { return rows; }
            private set { rows = value; }
        }

        /// <summary>
        /// Gets the wide of a tile measured in pixels.
        /// </summary>
        public int FrameWidth
        {
            get { return frameWidth; }
            private set { frameWidth = value; }
        }

        /// <summary>
        /// Gets the height of a tile measured in pixels.
        /// </summary>
        public int FrameHeight
        {
            get { return frameHeight; }
            private set { frameHeight = value; }
        }

        #endregion

        #region Constructor, Destructor

        /// <summary>
        /// Load a new Sprite.
        /// </summary>
        /// <param name="texture">The Texture2D filled with the sprite image.</param>
        public Sprite(Texture2D texture, Vector2 origin, Rectangle boundingBox, int columns, int rows)
        {
            Texture = texture;

            Columns = columns;
            Rows = rows;
            Frames = columns * rows;
            // Frame size uses integer division, so the check below rejects sheets that don't split
            // evenly.
            FrameWidth = Texture.Width / columns;
            FrameHeight = Texture.Height / rows;

            if (Texture.Width % columns != 0 || Texture.Height % rows != 0)
            {
                throw new InvalidOperationException("Incorrect dimensions of the texture for the amount of columns and rows.");
            }

            // Determine the horizontal and vertical origins.
            this.origin = origin;
            originHorizontal = new Vector2(FrameWidth - origin.X, origin.Y);
            originVertical = new Vector2(origin.X, FrameHeight - origin.Y);

            // Load the sourceRectangles from the sprite.
            sourceRectangles = new Rectangle[Columns * Rows];
            for (int i = 0; i < Rows; i++)
            {
                for (int j = 0; j < Columns; j++)
                {
                    // Frames are indexed row-major, e.g. with 4 columns, frame 5 is row 1, column
                    // 1.
                    sourceRectangles[j + i * Columns] = new Rectangle(j * FrameWidth, i * FrameHeight, FrameWidth, FrameHeight);
                }
            }

            boundingBoxes = new Rectangle[Columns * Rows];

            // Uses some performance, so only for particular sprites. For smaller sprites it is fine to load everything in advance.
            if ((boundingBox == MINIMAL_BOUNDING_BOX && Texture.Height <= 400) || boundingBox.Height <= 400)
            {
                if (boundingBox == MINIMAL_BOUNDING_BOX)
                {
                    for (int i = 0; i < Rows; i++)
                    {
                        for (int j = 0; j < Columns; j++)
                        {
                            boundingBoxes[j + i * Columns] = GetMinimalBoundingBox(Texture, GetSourceRectangle(j + i * Columns));
                        }
                    }
                }
                else
                {
                    // Determine all the boundingBoxes.
                    int startX = boundingBox.X;
                    for (int i = 0; i < rows; i++)
                    {
                        // The given box is relative to the first frame. It is shifted by one frame
                        // width per column and one frame height per row, then shrunk to the solid
                        // pixels inside it.
                        boundingBox.X = startX;
                        for (int j = 0; j < columns; j++)
                        {
                            boundingBoxes[j + i * Columns] = GetMinimalBoundingBox(Texture, boundingBox);
                            boundingBox.X += FrameWidth;
                        }
                        boundingBox.Y += FrameHeight;
                    }
                }
                // Load all the textureData's from the sprite.
                Color[] color = GetColorData(Texture);
                textureData = new bool[3, Texture.Width, Texture.Height];
                for (int effect = 0; effect < 3; effect++)
                {
                    for (int j = 0; j < Texture.Height; j++)
                    {
                        for (int i = 0; i < Texture.Width; i++)
                        {
                            switch ((SpriteEffects)effect)
                            {
                                case SpriteEffects.FlipHorizontally:
                                    // Mirrors x within its own frame, e.g. with a frame width of
                                    // 32, x 33 (local 1) reads x 62 (local 30).
                                    textureData[effect, i, j] = color[(i + FrameWidth - 1 - (i % FrameWidth) * 2) + j * Texture.Width].A > SpriteLibrary.ALPHA_THRESHOLD;
                                    break;

                                case SpriteEffects.FlipVertically:
                                    // Mirrors y within its own frame in the same way.
                                    textureData[effect, i, j] = color[i + (j + FrameHeight - 1 - (j % FrameHeight) * 2) * Texture.Width].A > SpriteLibrary.ALPHA_THRESHOLD;
                                    break;

                                default:
                                    textureData[effect, i, j] = color[i + j * Texture.Width].A > SpriteLibrary.ALPHA_THRESHOLD;
                                    break;
                            }
                        }
                    }
                }
                return;
            }

            // Large sprites skip pixel scanning and use the whole frame as their bounding box.
            for (int i = 0; i < Rows; i++)
            {
                for (int j = 0; j < Columns; j++)
                {
                    boundingBoxes[j + i * Columns] = GetSourceRectangle(j + i * Columns);
                }
            }
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Use by supplying this rectangle to the constructor.
        /// </summary>
        public static readonly Rectangle MINIMAL_BOUNDING_BOX = new Rectangle(1337, 1337, 1337, 1337);

        /// <summary>
        /// Calculates the smalles possible bounding box around the sprite.
        /// </summary>
        /// <param name="tex">The texture to calculate the box around.</param>
        /// <returns>A bounding box as a Rectangle.</returns>
        public static Rectangle GetMinimalBoundingBox(Texture2D tex)
        {
            return GetMinimalBoundingBox(tex, new Rectangle(0, 0, tex.Width, tex.Height));
        }

        /// <summary>
        /// Calculates the smalles possible bounding box around the sprite.
        /// </summary>
        /// <param name="tex">The texture to calculate the box around.</param>
        /// <param name="frames">The wide of the spritesheet.</param>
        /// <returns>A bounding box as a Rectangle.</returns>
        public static Rectangle GetMinimalBoundingBox(Texture2D tex, int frames)
        {
            // Bounds only the first frame of a single-row sheet that is frames wide.
            return GetMinimalBoundingBox(tex, new Rectangle(0, 0, tex.Width / frames, tex.Height));
        }

        /// <summary>
        /// Calculates the smalles possible bounding box inside the given searchArea.
        /// </summary>
        /// <param name="tex">The sprite that we are working with.</param>
        /// <param name="searchArea">The part of the spritesheet that we are going to calculate the box around.</param>
        /// <returns>A bounding box as a Rectangle.</returns>
        public static Rectangle GetMinimalBoundingBox(Texture2D tex, Rectangle searchArea)
        {
            // Initial bounding box.
            int minX = searchArea.Right;
            int maxX = searchArea.Left;
            int minY = searchArea.Bottom;
            int maxY = searchArea.Top;

            // Get the color of every pixel in the texture.
            Color[] textColor = GetColorData(tex);

            // Go through all pixels to test the boundingbox.
            // Test every column and test alpha > 0.
            for (int i = searchArea.Top; i < searchArea.Bottom; i++)
            {
                for (int j = searchArea.Left; j < searchArea.Right; j++)
                {
                    // Check vertical columns using the alpha channel of each pixel.
                    if (textColor[j + i * tex.Width].A > 16)
                    {
                        //Pixel found. Why 16? Because, some old programs set the alpha > 0, but the pixels are actually not 'activated'. Thus 16 goed pretty well.

                        if (j < minX) minX = j; // New min X
                        if (j > maxX) maxX = j; // New max X
                        if (i < minY) minY = i; // New min Y
                        if (i > maxY) maxY = i; // New max Y
                    }
                }
            }

            // An empty search area has no pixels to bound.
            if (maxX < minX)
                return new Rectangle(searchArea.X, searchArea.Y, 0, 0);

            // Calculate the bounding box.
            return new Rectangle(minX,
                                 minY,
                                 maxX - minX + 1, // +1 is offset
                                 maxY - minY + 1); // +1 is offset
        }

        /// <summary>
        /// Returns a color array containing the textureData.
        /// </summary>
        /// <param name="tex">The spritesheet.</param>
        /// <returns>An array with Color's.</returns>
        public static Color[] GetColorData(Texture2D tex)
        {
            // One Color per pixel in row-major order, indexed as x + y * width.
            Color[] colors = new Color[tex.Width * tex.Height];
            tex.GetData<Color>(colors);
            return colors;
        }

        #endregion
    }
}
