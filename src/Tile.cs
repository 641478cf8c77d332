using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TheDefender2
{
    #region EventHandlers

    public delegate void TileEventHandler (Tile tile);

    #endregion

    /// <summary>
    /// Base class of all <see cref="GamePart"/> that are rendered to the screen
    /// </summary>
    public class Tile : GamePart
    {
        public const float HALF_PI = MathHelper.PiOver2;

        #region Properties

        private Sprite sprite;
        /// <summary>
        /// Sprite the <see cref="Tile"/> has at current point of time
        /// </summary>
        public Sprite Sprite
        {
            get { return sprite; }
            set
            { 
                sprite = value;
                // Re-applies the wrap rule against the new sprite's frame count, so an index past
                // the new sprite's last frame becomes 0. This needs a non-null sprite.
                FrameIndex = frameIndex;
                // The bounding box depends on the sprite's origin and frame size, so it is rebuilt
                // whenever the sprite changes.
                UpdateBoundingInfo();
                OnSpriteChange();
            }
        }

        private Vector2 scale = new Vector2(1, 1);
        /// <summary>
        /// Scale of the <see cref="Tile"/>
        /// </summary>
        public Vector2 Scale
        {
            get { return scale; }
            set 
            { 
                scale = value;
                UpdateBoundingInfo();
                OnScaleChange();
            }
        }

        private SpriteEffects spriteEffect;
        /// <summary>
        /// Effect which the sprite is drawn with
        /// </summary>
        public SpriteEffects SpriteEffect
        {
            get { return spriteEffect; }
            set { spriteEffect = value; }
        }

        private float frameCounter;
        private int frameIndex;
        /// <summary>
        /// Index of current frame of the sprite
        /// </summary>
        public int FrameIndex
        {
            get { return frameIndex; }
            set
            {
                // This wraps rather than clamps. Any negative value gives the last frame, and any
                // value at or past Frames gives 0, so -5 selects the last frame, not Frames - 5.
                if (value < 0)
                {
                    frameIndex = Sprite.Frames - 1;
                    return;
                }

                if (value >= Sprite.Frames)
                {
                    frameIndex = 0;
                    return;
                }
                
                frameIndex = value;
            }
        }
        
        private float frameSpeed;
        /// <summary>
        /// Speed of changing frame of the sprite.
        /// For example, FrameSpeed value of 0.5 means that 
        /// every second update the frame will change.
        /// </summary>
        public float FrameSpeed
        {
            get { return frameSpeed; }
            set 
            {
                frameSpeed = value;
                OnFrameSpeedChange();
            }
        }

        private float angle;
        /// <summary>
        /// Angle of rotation of the sprite
        /// </summary>
        public float Angle
        {
            get { return angle; }
            set 
            {
                // The angle is normalized before AngleChanged fires, so listeners only ever read
                // the normalized value.
                angle = HelpFunctions.ToZeroToTwoPiFormat (value);
                OnAngleChange ();
            }
        }
        /// <summary>
        /// Event which is invoked inside of <see cref="OnAngleChange"/>
        /// </summary>
        public event TileEventHandler AngleChanged;

        protected Color blending = Color.White;
        /// <summary>
        /// Color that overlaps with the sprite. 
        /// If color is <see cref="Color.White"/>, sprite will have its original coloring
        /// </summary>
        public Color Blending
        {
            get { return blending; }
            set 
            {
                // Only the RGB channels of the incoming color are kept. Its alpha is replaced by
                // the current Alpha, so opacity can only be changed through Alpha.
                blending = new Color (value.R / 255f, value.G / 255f, value.B / 255f, Alpha);
                OnBlendingChange();
            }
        }

        private float alpha = 1;
        /// <summary>
        /// Opacity value of the sprite (Ranges from 0 (transparent) to 1 (opaque))
        /// </summary>
        public float Alpha
        {
            get { return alpha; }
            set 
            {
                alpha = MathHelper.Clamp (value, 0, 1);
                // Only the alpha byte is rewritten and RGB is left alone. The byte conversion
                // truncates, so 0.5 gives 127.
                blending.A = (byte) (Alpha * 255);
                OnBlendingChange();
            }
        }

        private int depthValue; // Ranges from -10000 to 10000, 10000 means most front, -10000 means most backwards
        /// <summary>
        /// Depth value of the sprite. 
        /// This value cannot be greater than 10000 or less than -10000
        /// </summary>
        public int DepthValue
        {
            get { return depthValue; }
            set 
            {
                // GetDepth throws before either field is written, so a value outside -10000..10000
                // leaves both depth and depthValue unchanged. Each DepthValue step moves depth by
                // 0.00005.
                depth = GetDepth (value) + depthDifference;
                depthValue = value;

                OnDepthChange(); 
            }
        }

        private float depth;
        /// <summary>
        /// Current depth value of the sprite
        /// </summary>
        public float Depth
        {
            get { return depth; }
        }

        // Two values below are used for making it able to have two different game items with the same DepthValue.
        private float depthDifference;
        /// <summary>
        /// This counter is shared by every tile. Each new tile takes the current value as its
        /// offset, which gives tiles with equal DepthValue distinct draw depths.
        /// </summary>
        private static float depthDifferenceNext = 0;

        private Rectangle boundingBox;
        /// <summary>
        /// Bounding box of the <see cref="Tile"/> in the view.
        /// Not same as the picture bounds, this depends on the origin of the sprite, on rotation and on scaling.
        /// </summary>
        public Rectangle BoundingBox
        {
            get { return boundingBox; }
            private set { boundingBox = value; }
        }

        private Matrix transformation;
        /// <summary>
        /// The translating matrix
        /// </summary>
        public Matrix Transformation
        {
            get { return transformation; }
            private set { transformation = value; }
        }

        private Vector2 position = Vector2.Zero;
        /// <summary>
        /// Position of the <see cref="Tile"/>, in pixels
        /// </summary>
        public Vector2 Position
        {
            get { return position; }
            set 
            { 
                position = value;
                OnPositionChanged();
            }
        }
        /// <summary>
        /// Event which is invoked inside of <see cref="OnPositionChanged"/>
        /// </summary>
        public event TileEventHandler PositionChanged;

        private Vector2 startPosition = Vector2.Zero;
        /// <summary>
        /// Initial position of the <see cref="Tile"/> when it was constructed.
        /// </summary>
        public Vector2 StartPosition
        {
            get { return startPosition; }
            private set { startPosition = value; }
        }

        /// <summary>
        /// A boolean value that determines has the <see cref="Tile"/> exited the scene
        /// or not.
        /// </summary>
        public bool IsOutsideScene
        {
            get 
            { 
                // The tile counts as outside only when its bounding box misses the scene rectangle
                // entirely; a partial overlap counts as inside.
                return !new Rectangle (0, 0, 
                                        Scene.Width, 
                                        Scene.Height).Intersects(BoundingBox); 
            }
        }

        private Scene scene;
        /// <summary>
        /// <see cref="Scene"/> in which this <see cref="Tile"/> exists
        /// </summary>
        public Scene Scene
        {
            get { return scene; }
            private set 
            { 
                scene = value;

                // OnSceneShow runs as soon as a non-null scene is set. In the constructor this
                // happens before any sprite or position is assigned, so overrides must not rely on
                // them.
                if (Scene != null)
                    OnSceneShow();
            }
        }

        private bool interfaceItem = false;
        /// <summary>
        /// Determines if <see cref="Tile"/> is interface item or scene item.
        /// Interface items usually updates themselves even after scene is changed 
        /// unless <see cref="Scene.Remove(Tile)"/> is not invoked
        /// </summary>
        public bool InterfaceItem
        {
            get { return interfaceItem; }
            set
            {
                // Scaling is applied only on a real change, so setting the same value twice does
                // not compound. For example, a safe-area height of 1080 multiplies Scale by 1.35,
                // and turning the flag off divides it back. Scene must be set.
                if (InterfaceItem != value)
                {
                    if (value == true)
                    {
                        Scale *= new Vector2(Scene.View.SafeArea.Height / 800f);
                    }
                    else
                    {
                        Scale /= new Vector2(Scene.View.SafeArea.Height / 800f);
                    }
                }
                interfaceItem = value;
            }
        }

        private bool isDestroyed = false;
        /// <summary>
        /// Boolean value that shows is the <see cref="Tile"/> destroyed or not
        /// </summary>
        public bool IsDestroyed
        {
            get { return isDestroyed; }
            private set { isDestroyed = value; }
        }
        /// <summary>
        /// Event which is invoked inside of <see cref="OnDestroyed"/>
        /// </summary>
        public event TileEventHandler Destroyed;

        #endregion

        /// <summary>
        /// Creates a new instance of the <see cref="Tile"/> class
        /// </summary>
        /// <param name="scene">The <see cref="Scene"/> where the <see cref="Tile"/> belongs</param>
        /// <param name="position">The initial position of the <see cref="Tile"/></param>
        public Tile (Scene scene, Vector2 position)
            : base (scene.GameEngine)
        {
            // defining the scene
            Scene = scene;
            // A sprite must exist before DepthValue, Position or any bounding update runs, because
            // the Sprite setter and UpdateBoundingInfo dereference it.
            Sprite = SpriteLibrary.Get("NoSprite");
            Scene.Add(this);

            // defining depth of the tile
            depthDifference = depthDifferenceNext;
            // This must come after depthDifference is assigned, because the setter adds that
            // offset to the depth.
            DepthValue = 0;
            // Each tile lowers the shared offset by 0.000001.
            depthDifferenceNext -= 0.000001f;
            
            // The offset is reset once it reaches one DepthValue step (0.00005), which happens
            // after about 50 tiles. This keeps it from reordering tiles whose DepthValue differs
            // by 1.
            if (GetDepth(1) + depthDifferenceNext <= GetDepth(0))
            {
                depthDifferenceNext = 0;
            }

            // defining the position
            Position = position;
            // StartPosition is captured after the Position setter has already raised
            // PositionChanged.
            StartPosition = Position;
        }

        /// <summary>
        /// When destroyed, <see cref="Destroyed"/> event is invoked
        /// </summary>
        public void Destroy()
        {
            // The guard makes repeated Destroy calls harmless, so OnDestroyed and the Destroyed
            // event fire only once.
            if (IsDestroyed == false)
            {
                IsDestroyed = true;
                OnDestroyed();
            }
        }

        /// <summary>
        /// Updates animation of the sprite
        /// </summary>
        /// <param name="gameTime"></param>
        public virtual void UpdateBegin(GameTime gameTime)
        {
            // At most one frame advances per update. A FrameSpeed above 1 therefore plays no
            // faster than one frame per update, and the counter keeps growing.
            if (Sprite != null && FrameSpeed > 0 && Sprite.Frames > 1)
            {
                frameCounter += FrameSpeed;
                if (frameCounter >= 1)
                {
                    frameCounter -= 1;
                    FrameIndex++;
                }
            }
        }

        /// <summary>
        /// Updates bounding informations of the <see cref="Tile"/>
        /// </summary>
        /// <param name="gameTime">The <see cref="GameTime"/> of this update</param>
        public virtual void UpdateEnd(GameTime gameTime)
        {
            // The Position and Angle setters do not refresh the bounding info, so it is recomputed
            // here once per update.
            UpdateBoundingInfo();
        }

        private void UpdateBoundingInfo()
        {
            // The origin shift and the frame offset FrameIndex * FrameWidth are removed first,
            // then scale, rotation and position are applied. This is the same order
            // SpriteBatch.Draw applies to the drawn frame.
            Transformation = Matrix.CreateTranslation(new Vector3(-Sprite.GetOrigin(SpriteEffect).X - FrameIndex * Sprite.FrameWidth,
                                                                  -Sprite.GetOrigin(SpriteEffect).Y,
                                                                   0)) *
                             Matrix.CreateScale(new Vector3(Scale, 1)) *
                             Matrix.CreateRotationZ(Angle) *
                             Matrix.CreateTranslation(new Vector3(Position.X, Position.Y, 0));

            BoundingBox = HelpFunctions.CalculateBoundingRectangle(Sprite.GetBoundingBox(FrameIndex), Transformation);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch.Draw (Sprite.Texture,
                              Position,
                              Sprite.GetSourceRectangle(FrameIndex),
                              Blending,
                              Angle,
                              Sprite.GetOrigin(SpriteEffect),
                              Scale,
                              SpriteEffect,
                              Depth);
        }

        #region EventInvokers

        /// <summary>
        /// Invoked when sprite of the <see cref="Tile"/> is changed
        /// </summary>
        protected virtual void OnSpriteChange() { }

        /// <summary>
        /// Invoked inside of the <see cref="FrameSpeed"/> setter
        /// </summary>
        protected virtual void OnFrameSpeedChange () { }

        /// <summary>
        /// Invoked when <see cref="Scale"/> changes
        /// </summary>
        protected virtual void OnScaleChange () { }

        /// <summary>
        /// Invoked inside of the <see cref="Angle"/> setter.
        /// Directly invokes the event <see cref="AngleChanged"/>.
        /// </summary>
        protected virtual void OnAngleChange() 
        {
            if (AngleChanged != null)
            {
                AngleChanged (this);
            }
        }

        /// <summary>
        /// Invoked inside of the <see cref="Blending"/> and <see cref="Alpha"/> setters
        /// </summary>
        protected virtual void OnBlendingChange() { }

        /// <summary>
        /// Invoked inside of the <see cref="DepthValue"/> setter
        /// </summary>
        protected virtual void OnDepthChange() { }

        /// <summary>
        /// Invoked inside of <see cref="Position"/> setter.
        /// Directly invokes the event <see cref="PositionChanged"/>.
        /// </summary>
        protected virtual void OnPositionChanged () 
        {
            if (PositionChanged != null)
            {
                PositionChanged(this);
            }
        }

        /// <summary>
        /// Invoked when the <see cref="Tile"/>'s <see cref="Scene"/> is shown in the screen.
        /// If this is an <see cref="interfaceItem"/>, <see cref="Scene"/> means the interface's container.
        /// </summary>
        public virtual void OnSceneShow() { } 

        /// <summary>
        /// Invoked when <see cref="Destroy"/> is called.
        /// Directly invokes the event <see cref="Destroyed"/>.
        /// </summary>
        protected virtual void OnDestroyed ()
        {
            if (Destroyed != null)
            {
                Destroyed(this);
            }
        }

        #endregion

        /// <summary>
        /// This function is able to calculate the depth of any depthValue without actually sorting 
        /// the object. So when you don't need to set the depth of the <see cref="Tile"/> and you
        /// just want to know it, use Tile.GetDepth (<see cref="Tile.DepthValue"/>).
        /// </summary>
        /// <param name="depthValue">DepthValue</param>
        /// <returns>Depth that value would make</returns>
        public static float GetDepth(int depthValue)
        {
            // Both bounds are inclusive.
            if (depthValue < -10000)
            {
                throw new IndexOutOfRangeException("Depth cannot be < -1000.");
            }
            if (depthValue > 10000)
            {
                throw new IndexOutOfRangeException("Depth cannot be > 1000.");
            }

            // Maps -10000..10000 linearly onto 0..1. For example, -10000 gives 0, 0 gives 0.5,
            // 2500 gives 0.625 and 10000 gives 1.
            return 0.5f + (depthValue / 10000f * 0.5f);
        }
    }
}
