/*
 * Camera for one viewport of a scene. It keeps a world location and a zoom, builds the matrix that
 * maps world to screen, and converts points and rectangles both ways. Each Update eases the shown
 * area toward the requested GotoArea and centres on it with edge clamping off. It then applies the
 * zoom at which that area fits in both dimensions and re-applies the centre with clamping on. Draw
 * binds the viewport and renders every visible non-interface tile in one back-to-front batch using
 * the world matrix.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Scenes;
using TheDefender2.Tiles;
using TheDefender2.Tiles.EnemyObjects;

namespace TheDefender2
{
    public class View
    {
        public const float ZOOM_SPEED = 0.001f;

        private Scene scene;
        /// <summary>
        /// Zoom factor: 1 is one world unit per pixel, smaller values zoom out, and it never
        /// exceeds 1.
        /// </summary>
        private float pZoom = 1;
        /// <summary>
        /// Turned on only inside Update while centring on the area, so the Location setter skips
        /// edge clamping there.
        /// </summary>
        private bool letLocationBeOutside;
        private Vector2 location;
        /// <summary>
        /// gotoArea is the area currently shown and eased each update; gotoAreaGoto is the target
        /// written through the GotoArea setter.
        /// </summary>
        private Rectangle gotoArea = Rectangle.Empty;
        private Rectangle gotoAreaGoto = Rectangle.Empty;
        private Viewport viewport;
        private SpriteBatchExtended spriteBatch;
        private Matrix worldMatrix;
        private bool visible = true;
        private Placeable follow;
        private bool instantJump;
        /// <summary>
        /// Step size passed to MorphTo each update, truncated to int.
        /// </summary>
        private float panSpeed;

        public float Zoom
        {
            get
            {
                return pZoom;
            }
            set
            {
                float prevValue = pZoom;
                
                // Limits zooming out so the scene still covers the viewport. A 1280x720 view of a
                // 2560x1080 scene cannot go below max(0.5, 0.667) = 0.667.
                if (scene.Width * value < Width || scene.Height * value < Height)
                {
                    pZoom = Math.Max(Width / (float)scene.Width, Height / (float)scene.Height);
                }
                else
                {
                    pZoom = value;
                }

                if (pZoom > 1)
                {
                    pZoom = 1;
                }

                // Shifts Location so the world point at the screen centre stays put, since that
                // point is Location + ScreenCenter/zoom. With ScreenCenter (640,360) and zoom
                // going from 1 to 0.5, Location moves by -(640,360). The shift goes through the
                // clamping Location setter.
                Location -= ScreenCenter * (1 / pZoom - 1 / prevValue);

                UpdateWorldMatrix();
            }
        }

        public Vector2 Location
        {
            get 
            {
                return location;
            }
            set 
            {
                // Keeps the visible area (Width/Zoom by Height/Zoom world units) inside the scene.
                // When the scene is smaller than that area, Max pins the coordinate to 0.
                if (!letLocationBeOutside)
                {
                    if (value.X < 0)
                    {
                        value.X = 0;
                    }
                    else if (value.X > scene.Width - Width / Zoom)
                    {
                        value.X = Math.Max(0, scene.Width - Width / Zoom);
                    }

                    if (value.Y < 0)
                    {
                        value.Y = 0;
                    }
                    else if (value.Y > scene.Height - Height / Zoom)
                    {
                        value.Y = Math.Max(0, scene.Height - Height / Zoom);
                    }
                }
                
                location = value;

                // Every change to Location or Zoom rebuilds the matrix, so WorldMatrix is always
                // current.
                UpdateWorldMatrix();
            }
        }

        public Rectangle Area
        {
            get
            {
                // The visible world rectangle, truncated to integers.
                return new Rectangle((int)Location.X, (int)Location.Y, (int)(Width / Zoom), (int)(Height / Zoom));
            }
        }

        public Rectangle Bounds
        {
            get
            {
                return viewport.Bounds;
            }
        }

        public Rectangle GotoArea
        {
            get
            {
                // Returns the eased current area, not the last value set; a new target reaches it
                // over later Update calls.
                return gotoArea;
                
            }
            set
            {
                gotoAreaGoto = value;
            }
        }

        public Vector2 CenterLocation
        {
            get
            {
                // The world point at the middle of the viewport; setting it goes through Location,
                // including its clamping.
                return Location + ScreenCenter / Zoom;
            }
            set
            {
                Location = value - ScreenCenter / Zoom;
            }
        }

        public Vector2 ScreenCenter
        {
            get
            {
                // Uses integer halves of the viewport size.
                return new Vector2(Width / 2, Height / 2);
            }
        }

        public int Width
        {
            get
            {
                return viewport.Width;
            }
        }

        public int Height
        {
            get
            {
                return viewport.Height;
            }
        }

        public int X
        {
            get
            {
                return viewport.X;
            }
        }

        public int Y
        {
            get
            {
                return viewport.Y;
            }
        }

        public Rectangle SafeArea
        {
            get
            {
                return viewport.TitleSafeArea;
            }
        }

        public SpriteBatchExtended SpriteBatch
        {
            get
            {
                return spriteBatch;
            }
            private set
            {
                spriteBatch = value;
            }
        }

        public Matrix WorldMatrix
        {
            get
            {
                return worldMatrix;
            }
            private set
            {
                worldMatrix = value;
            }
        }

        private void UpdateWorldMatrix()
        {
            // Scales world coordinates by Zoom and then translates by -Location*Zoom, which
            // matches WorldToScreen: screen = (world - Location) * Zoom.
            WorldMatrix = Matrix.CreateScale(Zoom) * Matrix.CreateTranslation(-Location.X * Zoom, -Location.Y * Zoom, 0);
        }

        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                visible = value;
            }
        }


        public Placeable Follow
        {
            get { return follow; }
            set { follow = value; }
        }

        public bool InstantJump
        {
            get { return instantJump; }
            set { instantJump = value; }
        }

        public float PanSpeed
        {
            get { return panSpeed; }
            set { panSpeed = value; }
        }

        public View(Scene scene, Rectangle area)
        {
            this.scene = scene;
            // The cast requires a SpriteBatchExtended to be registered as a game service.
            SpriteBatch = (SpriteBatchExtended)scene.Game.Services.GetService(typeof(SpriteBatchExtended));
            // Depends only on the default zoom and location, so it can run before the viewport
            // fields are set.
            UpdateWorldMatrix();
            
            viewport.X = area.X;
            viewport.Y = area.Y;
            viewport.Width = area.Width;
            viewport.Height = area.Height;
        }

        public Vector2 WorldToScreen(Vector2 position)
        {
            // Ignores the viewport's X and Y, so the result is relative to the viewport's top-left
            // corner.
            return Vector2.Subtract(position, Location) * Zoom;
        }

        public Rectangle WorldToScreen(Rectangle rectangle)
        {
            return new Rectangle((int)((rectangle.X - Location.X) * Zoom), (int)((rectangle.Y - Location.Y) * Zoom), (int)(rectangle.Width * Zoom), (int)(rectangle.Height * Zoom));
        }

        public Vector2 ScreenToWorld(Vector2 position)
        {
            // Inverse of WorldToScreen: divide by Zoom, then add Location.
            return Vector2.Add(position / Zoom, Location);
        }

        public Vector2 ScreenToWorld(int x, int y)
        {
            return ScreenToWorld(new Vector2(x, y));
        }

        public Rectangle ScreenToWorld(Rectangle rectangle)
        {
            return new Rectangle((int)(rectangle.X / Zoom + Location.X), (int)(rectangle.Y / Zoom + Location.Y), (int)(rectangle.Width / Zoom), (int)(rectangle.Height / Zoom));
        }

        public void Update(GameTime gameTime)
        {
            if (InstantJump)
            {
                gotoArea = gotoAreaGoto;
            }
            else
            {
                // Eases the shown area toward the target by PanSpeed through MorphTo; InstantJump
                // skips the easing.
                gotoArea = HelpFunctions.MorphTo(gotoArea, gotoAreaGoto, (int)PanSpeed);
            }

            // Clamping is off so the centre lands on the area's centre, which gives correct side
            // distances for the zoom calculation.
            letLocationBeOutside = true;
            CenterLocation = HelpFunctions.ToVector2(gotoArea.Center);

            float[] zooms = new float[4];
            // Each entry is the zoom that fits one side's half-extent into half the viewport. A
            // 1280-wide view of an area 2000 wide gives 1280/1000/2 = 0.64. The minimum fits all
            // four sides, and the Zoom setter then clamps it and shifts Location. A zero-size area
            // gives very large zooms, which the setter caps at 1.
            zooms[0] = Width / (CenterLocation.X - GotoArea.Left) / 2;
            zooms[1] = Width / (GotoArea.Right - CenterLocation.X) / 2;
            zooms[2] = Height / (CenterLocation.Y - GotoArea.Top) / 2;
            zooms[3] = Height / (GotoArea.Bottom - CenterLocation.Y) / 2;

            Zoom = zooms.Min();
            letLocationBeOutside = false;
            // With clamping back on, assigning CenterLocation to itself re-runs the Location
            // setter so the final position respects the scene edges.
            CenterLocation = CenterLocation;
        }

        public void Draw(GameTime gameTime)
        {
            // The viewport is set on the device before Begin, so drawing is confined to this
            // view's rectangle.
            scene.Game.GraphicsDevice.Viewport = viewport;
            // Back-to-front sorting lets tiles be drawn in any order, with layer depth deciding
            // overlap. LinearWrap lets source rectangles larger than a texture repeat it.
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, SamplerState.LinearWrap, null, null, null, WorldMatrix);
            // The batch uses the world matrix, so interface items are left out here.
            foreach (Tile child in scene.Components.Where(x => x.Visible && !x.InterfaceItem))
            {
                child.Draw(gameTime);
            }
            spriteBatch.End();
        }
    }
}
