using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Scenes;
using TheDefender2.Tiles;

namespace TheDefender2
{
    public abstract class Scene : GamePart
    {
        private readonly int PIXEL_SIZE = 7;
        private const int COLLISION_CHUNKS = 4;

        private Tuple<Tile, Tile>[] possibleCollisionPairs = new Tuple<Tile, Tile>[16384];
        private int possibleCollisionPairsSize;
        private Tuple<Tile, Tile>[,] collisions = new Tuple<Tile, Tile>[COLLISION_CHUNKS, 16384 / COLLISION_CHUNKS + 1];
        private Thread[] collisionThreads = new Thread[COLLISION_CHUNKS];
        private AutoResetEvent[] workEvents = new AutoResetEvent[COLLISION_CHUNKS];
        private AutoResetEvent[] workFinishedEvents = new AutoResetEvent[COLLISION_CHUNKS];
        private volatile bool disposed = false;
        private int[] affinityIds = new int[] {1, 3, 4, 5};

        private void InitializeCollisionHandler()
        {
            for (int i = 0; i < COLLISION_CHUNKS; i++)
            {
                int workerIndex = i;
                collisionThreads[i] = new Thread(() => FindCollisions(workerIndex));
                workEvents[i] = new AutoResetEvent(false);
                workFinishedEvents[i] = new AutoResetEvent(false);
                collisionThreads[i].IsBackground = true;
                collisionThreads[i].Start();
            }
            ExecuteCollisions();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;
            disposed = true;

            for (int i = 0; i < COLLISION_CHUNKS; i++)
            {
                workEvents[i].Set();
                collisionThreads[i].Join();
                workEvents[i].Dispose();
                workFinishedEvents[i].Dispose();
            }

            base.Dispose(disposing);
        }

        private void ExecuteCollisions()
        {
            possibleCollisionPairsSize = 0;
            foreach (Type typeFirst in GameEngine.GetCollisionTypes())
            {
                foreach (Type typeSecond in GameEngine.GetCollisionTypes(typeFirst))
                {
                    foreach (Tile tileFirst in GetEntities(typeFirst))
                    {
                        foreach (Tile tileSecond in GetEntities(typeSecond))
                        {
                            if (possibleCollisionPairsSize == possibleCollisionPairs.Length)
                            {
                                Array.Resize(ref possibleCollisionPairs, possibleCollisionPairs.Length * 2);
                                collisions = new Tuple<Tile, Tile>[COLLISION_CHUNKS, possibleCollisionPairs.Length / COLLISION_CHUNKS + 1];
                            }
                            possibleCollisionPairs[possibleCollisionPairsSize++] = new Tuple<Tile, Tile>(tileFirst, tileSecond);
                        }
                    }
                }
            }

            for (int i = 0; i < COLLISION_CHUNKS; i++)
            {
                workEvents[i].Set();
            }

            foreach (IDisposable disposable in toDispose)
                disposable.Dispose();
            toDispose.Clear();
            GC.Collect();

            WaitHandle.WaitAll(workFinishedEvents);

            for (int i = 0; i < COLLISION_CHUNKS; i++)
            {
                for (int j = 0; collisions[i, j] != null; j++)
                {
                    Tuple<Tile, Tile> pair = collisions[i, j];
                    if (!pair.Item1.IsDestroyed && pair.Item1.Enabled && !pair.Item2.IsDestroyed && pair.Item2.Enabled)
                    {
                        var collisionMethod = pair.Item1.GetType().GetMethod("Collide", new Type[] { pair.Item2.GetType() });
                        collisionMethod.Invoke(pair.Item1, new object[] { pair.Item2 });
                    }
                }
            }
        }

        private void FindCollisions(int workerIndex)
        {
#if XBOX
            Thread.CurrentThread.SetProcessorAffinity(new int[] {affinityIds[workerIndex]});
#endif
            workEvents[workerIndex].WaitOne();
            while (!disposed)
            {
                int collisionIndex = 0;
                for (int i = workerIndex; i < possibleCollisionPairsSize; i+=COLLISION_CHUNKS)
                {
                    if (Collides(possibleCollisionPairs[i].Item1, possibleCollisionPairs[i].Item2))
                    {
                        collisions[workerIndex, collisionIndex++] = possibleCollisionPairs[i];
                    }
                }
                collisions[workerIndex, collisionIndex] = null;
                workFinishedEvents[workerIndex].Set();
                workEvents[workerIndex].WaitOne();
            }
        }

        private bool Collides(Tile first, Tile second)
        {
            if (first.BoundingBox.Intersects(second.BoundingBox) && !first.IsDestroyed && !second.IsDestroyed && first != second)
            {
                Rectangle intersection = HelpFunctions.Intersection(first.BoundingBox, second.BoundingBox);
                Rectangle intersectRegionFirst = HelpFunctions.CalculateBoundingRectangle(
                    intersection,
                    Matrix.Invert(first.Transformation));

                Rectangle sourceRectFirst = first.Sprite.GetBoundingBox(first.FrameIndex);
                Rectangle sourceRectSecond = second.Sprite.GetBoundingBox(second.FrameIndex);
                intersectRegionFirst.X = (int) MathHelper.Clamp(intersectRegionFirst.X, sourceRectFirst.X, sourceRectFirst.Right);
                intersectRegionFirst.Y = (int) MathHelper.Clamp(intersectRegionFirst.Y, sourceRectFirst.Y, sourceRectFirst.Bottom);
                intersectRegionFirst.Width = (int) MathHelper.Clamp(intersectRegionFirst.Width, 0, sourceRectFirst.Right - intersectRegionFirst.Left);
                intersectRegionFirst.Height = (int) MathHelper.Clamp(intersectRegionFirst.Height, 0, sourceRectFirst.Bottom - intersectRegionFirst.Top);

                Matrix transformSecondFirst = first.Transformation * Matrix.Invert(second.Transformation);
                Vector2 stepX = Vector2.TransformNormal(Vector2.UnitX, transformSecondFirst) * PIXEL_SIZE;
                Vector2 stepY = Vector2.TransformNormal(Vector2.UnitY, transformSecondFirst) * PIXEL_SIZE;

                Vector2 yPosInSecond = Vector2.Transform(new Vector2(intersectRegionFirst.X, intersectRegionFirst.Y), transformSecondFirst);
                for (int firstY = intersectRegionFirst.Y; firstY < intersectRegionFirst.Bottom; firstY+=PIXEL_SIZE)
                {
                    Vector2 xPosInSecond = yPosInSecond;
                    for (int firstX = intersectRegionFirst.X; firstX < intersectRegionFirst.Right; firstX+=PIXEL_SIZE)
                    {
                        int secondX = (int) xPosInSecond.X;
                        int secondY = (int) xPosInSecond.Y;
                        if (secondX >= sourceRectSecond.Left && secondX < sourceRectSecond.Right &&
                            secondY >= sourceRectSecond.Top && secondY < sourceRectSecond.Bottom &&
                            first.Sprite.TextureData[(int) first.SpriteEffect, firstX, firstY] &&
                            second.Sprite.TextureData[(int) second.SpriteEffect, secondX, secondY])
                        {
                            return true;
                        }
                        xPosInSecond += stepX;
                    }
                    yPosInSecond += stepY;
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether a point overlaps any entities in the scene.
        /// </summary>
        /// <param name="point">The point to check.</param>
        /// <param name="entity">The entity to check for overlap.</param>
        /// <returns>True if the point overlaps the entity.</returns>
        public bool CollisionPoint(Vector2 point, Tile entity)
        {
            return CollisionRectangle(new Rectangle((int) point.X, (int) point.Y, 1, 1), entity);
        }

        /// <summary>
        /// Determines whether a point overlaps an entity from a list.
        /// </summary>
        /// <param name="point">The point to check.</param>
        /// <param name="type">The collision type(s) to check for.</param>
        /// <returns>The first entity that collided with the point, or null if no collision occurred.</returns>
        public GameObject CollisionPoint(Vector2 point, Type type)
        {
            return CollisionPoint(point, type, null);
        }

        /// <summary>
        /// Determines whether a point overlaps an entity from a list.
        /// </summary>
        /// <param name="point">The point to check.</param>
        /// <param name="type">The collision type(s) to check for.</param>
        /// <param name="ignore">An entity to ignore when checking for the collision.</param>
        /// <returns>The first entity that collides with the point, or null if no collision occurred.</returns>
        public GameObject CollisionPoint(Vector2 point, Type type, Tile ignore)
        {
            foreach (var entity in GetEntities(type))
            {
                if (entity != ignore && CollisionPoint(point, entity))
                {
                    return (GameObject)entity;
                }
            }
            return null;
        }

        /// <summary>
        /// Determines whether rectangular region overlaps an entity from a list.
        /// </summary>
        /// <param name="area">The area to check.</param>
        /// <param name="type">The collision type(s) to check for.</param>
        /// <returns>The first entity that collides with the rectangle, or null if no collision occurred.</returns>
        public GameObject CollisionRectangle(Rectangle area, Type type)
        {
            return CollisionRectangle(area, type, null);
        }

        /// <summary>
        /// Determines whether rectangular region overlaps an entity from a list.
        /// </summary>
        /// <param name="area">The area to check.</param>
        /// <param name="type">The collision type(s) to check for.</param>
        /// <param name="ignore">An entity to ignore when checking for the collision.</param>
        /// <returns>The first entity that collides with the rectangle, or null if no collision occurred.</returns>
        public GameObject CollisionRectangle(Rectangle area, Type type, GameObject ignore)
        {
            foreach (Tile entity in GetEntities(type))
            {
                if (entity != ignore && CollisionRectangle(area, entity))
                {
                    return (GameObject)entity;
                }
            }
            return null;
        }

        /// <summary>
        /// Determines whether a rectangular region overlaps an entity.
        /// </summary>
        /// <param name="area">The area to check.</param>
        /// <param name="entity">The entity to check for collision.</param>
        /// <returns>True if the rectangular region overlaps the entity.</returns>
        public bool CollisionRectangle(Rectangle area, Tile entity)
        {
            if (area.Contains(entity.BoundingBox))
            {
                return true;
            }
            else if (area.Intersects(entity.BoundingBox))
            {
                //Use per-pixel collision for the sprites
                Rectangle intersection = HelpFunctions.Intersection(area, entity.BoundingBox);
                Matrix transformation = Matrix.CreateTranslation(new Vector3(area.X, area.Y, 0));
                Rectangle intersectRegionFirst = HelpFunctions.CalculateBoundingRectangle(
                    intersection,
                    Matrix.Invert(transformation));

                //Clamp the dimensions to make sure we stay within the source rect's bounds
                Rectangle source = new Rectangle(0, 0, area.Width, area.Height);
                Rectangle sourceRectSecond = entity.Sprite.GetSourceRectangle(entity.FrameIndex);
                intersectRegionFirst.X = (int)MathHelper.Clamp(intersectRegionFirst.X, source.X, source.Right);
                intersectRegionFirst.Y = (int)MathHelper.Clamp(intersectRegionFirst.Y, source.Y, source.Bottom);
                intersectRegionFirst.Width = (int)MathHelper.Clamp(intersectRegionFirst.Width, 0, source.Right - intersectRegionFirst.Left);
                intersectRegionFirst.Height = (int)MathHelper.Clamp(intersectRegionFirst.Height, 0, source.Bottom - intersectRegionFirst.Top);

                Matrix transformSecondFirst = transformation * Matrix.Invert(entity.Transformation);
                Vector2 stepX = Vector2.TransformNormal(Vector2.UnitX, transformSecondFirst);
                Vector2 stepY = Vector2.TransformNormal(Vector2.UnitY, transformSecondFirst);

                Vector2 yPosInSecond = Vector2.Transform(new Vector2(intersectRegionFirst.X, intersectRegionFirst.Y), transformSecondFirst);
                for (int firstY = intersectRegionFirst.Y; firstY < intersectRegionFirst.Bottom; firstY++)
                {
                    Vector2 xPosInSecond = yPosInSecond;
                    for (int firstX = intersectRegionFirst.X; firstX < intersectRegionFirst.Right; firstX++)
                    {
                        if (HelpFunctions.ContainsPoint(source, firstX, firstY))
                        {
                            int secondX = (int)Math.Round(xPosInSecond.X);
                            int secondY = (int)Math.Round(xPosInSecond.Y);

                            if (HelpFunctions.ContainsPoint(sourceRectSecond, secondX, secondY) &&
                                entity.Sprite.TextureData[(int)entity.SpriteEffect, secondX, secondY])
                            {
                                return true;
                            }
                        }

                        xPosInSecond += stepX;
                    }
                    yPosInSecond += stepY;
                }

                return false;
            }
            else return false;
        }

        /// <summary>The width of the game area in pixels.</summary>
        public int Width { get; private set; }
        /// <summary>The height of the game area in pixels.</summary>
        public int Height { get; private set; }
        /// <summary>The view, through which the scene is drawn.</summary>
        public View View { get; private set; }

        protected Cursor[] cursors;
        public Cursor GetCursor(PlayerIndex index)
        {
            return cursors[(int)index];
        }

        public Overlay Overlay { get; private set; }

        /// <summary>
        /// Creates a new scene.
        /// </summary>
        /// <param name="engine">The engine responsible for the scene.</param>
        /// <param name="width">The width in pixels.</param>
        /// <param name="height">The height in pixels.</param>
        public Scene(GameEngine engine, int width, int height) : base(engine)
        {
            Width = width;
            Height = height;

            View = new View(this, new Rectangle(0, 0, GameEngine.DefaultView.Width, GameEngine.DefaultView.Height));
            AudioPlayer.View = View;

            foreach (Type type in GameEngine.GetAllEntityTypes())
            {
                entities.Add(type, new List<Tile>());
            }

            cursors = new Cursor[4];

            if (!(this is Loader))
            {
                for (int i = 0; i < 4; i++)
                {
                    cursors[i] = new Cursor(this, (PlayerIndex) i, true);
                    cursors[i].Visible = false;
                }
                Overlay = new Overlay(this);
            }

            InitializeCollisionHandler();

            Visible = false;
            Enabled = false;
            Game.Components.Add(this);
        }

        private Dictionary<Type, List<Tile>> entities = new Dictionary<Type, List<Tile>>();
        private List<Tile> collideables = new List<Tile>();
        private List<Tile> components = new List<Tile>();
        public ReadOnlyCollection<Tile> Components
        {
            get
            {
                return components.AsReadOnly();
            }
        }

        private List<Tile> toInitialize = new List<Tile>();
        private List<Tile> toDispose = new List<Tile>();

        /// <summary>
        /// Adds an entity to the scene.
        /// </summary>
        /// <param name="entity">The entity to add.</param>
        public void Add(Tile entity)
        {
            if (GetEntities(entity.GetType()).Contains(entity))
            {
                throw new InvalidOperationException("A scene cannot contain duplicates.");
            }
            toInitialize.Add(entity);
            foreach (Type key in GameEngine.GetTypes(entity))
            {
                entities[key].Add(entity);
            }
            
            if (GameEngine.GetCollisionTypes(entity.GetType()) != null)
            {
                collideables.Add(entity);
            }
        }

        /// <summary>
        /// Removes an entity from the scene.
        /// </summary>
        /// <param name="entity">The entity to remove.</param>
        public void Remove(Tile entity)
        {
            if (components.Remove(entity) || toInitialize.Remove(entity))
            {
                foreach (Type key in GameEngine.GetTypes(entity))
                {
                    entities[key].Remove(entity);
                }
                if (GameEngine.GetCollisionTypes(entity.GetType()) != null)
                {
                    collideables.Remove(entity);
                }
            }
        }

        /// <summary>
        /// Finds the closest entity of the specified type.
        /// </summary>
        /// <param name="position">The position from which to calculate distance.</param>
        /// <param name="type">The type(s) of object(s) to check for.</param>
        /// <returns>The closest entity to the position.</returns>
        public Tile Nearest(Vector2 position, Type type)
        {
            return Nearest(position, type, (Tile) null);
        }

        /// <summary>
        /// Finds the closest entity of the specified type.
        /// </summary>
        /// <param name="position">The position from which to calculate distance.</param>
        /// <param name="type">The type(s) of object(s) to check for.</param>
        /// <param name="ignoreTile">An entity to ignore from the check.</param>
        /// <returns>The closest entity to the position.</returns>
        public Tile Nearest(Vector2 position, Type type, Tile ignoreTile)
        {
            return Nearest(position, type, new Tile[] {ignoreTile}, null);
        }

        /// <summary>
        /// Finds the closest entity of the specified type.
        /// </summary>
        /// <param name="position">The position from which to calculate distance.</param>
        /// <param name="type">The type(s) of object(s) to check for.</param>
        /// <param name="ignoreTiles">Entities to ignore from the check.</param>
        /// <returns>The closest entity to the position.</returns>
        public Tile Nearest(Vector2 position, Type type, IEnumerable<Tile> ignoreTiles)
        {
            return Nearest(position, type, ignoreTiles, null);
        }

        /// <summary>
        /// Finds the closest entity of the specified type.
        /// </summary>
        /// <param name="position">The position from which to calculate distance.</param>
        /// <param name="type">The type(s) of object(s) to check for.</param>
        /// <param name="predicate">A predicate for optional filtering.</param>
        /// <returns>The closest entity to the position.</returns>
        public Tile Nearest(Vector2 position, Type type, Func<Tile, bool> predicate)
        {
            return Nearest(position, type, null, predicate);
        }

        /// <summary>
        /// Finds the closest entity of the specified type.
        /// </summary>
        /// <param name="position">The position from which to calculate distance.</param>
        /// <param name="type">The type(s) of object(s) to check for.</param>
        /// <param name="ignoreTiles">Entities to ignore from the check.</param>
        /// <param name="predicate">A predicate for optional filtering.</param>
        /// <returns>The closest entity to the position.</returns>
        public Tile Nearest(Vector2 position, Type type, IEnumerable<Tile> ignoreTiles, Func<Tile, bool> predicate)
        {
            Tile nearest = null;
            float nearestDistance = -1;

            IEnumerable<Tile> entities = GetEntities(type).Where(x => x.Enabled && x.Visible);
            if (predicate != null)
            {
                entities = entities.Where(predicate);
            }
            foreach (var entity in entities)
            {
                if (ignoreTiles != null && ignoreTiles.Contains(entity))
                {
                    continue;
                }

                float newDistance = Vector2.Distance(entity.Position, position);
                if (newDistance < nearestDistance || nearest == null)
                {
                    nearest = entity;
                    nearestDistance = newDistance;
                }
            }
            return nearest;
        }

        /// <summary>
        /// Gets the closest entity in a certain direction from the passed
        /// coordinates.
        /// </summary>
        /// <param name="position">Position to check from.</param>
        /// <param name="direction">Direction to check in.</param>
        /// <param name="type">Entity types to check for.</param>
        /// <returns>Closest colliding entity.</returns>
        public Tile FirstEncounter(Vector2 position, Directions direction, Type type)
        {
            return FirstEncounter(position, direction, type, null);
        }

        /// <summary>
        /// Gets the closest entity in a certain direction from the passed
        /// coordinates.
        /// </summary>
        /// <param name="position">Position to check from.</param>
        /// <param name="direction">Direction to check in.</param>
        /// <param name="type">Entity types to check for.</param>
        /// <param name="predicate">A where predicate. Can be null.</param>
        /// <returns>Closest colliding entity.</returns>
        public Tile FirstEncounter(Vector2 position, Directions direction, Type type, Func<Tile, bool> predicate)
        {
            Vector2 targetPos = Vector2.Zero;
            switch (direction)
            {
                case Directions.Left:
                    targetPos = new Vector2(0, position.Y);
                    break;
                case Directions.Right:
                    targetPos = new Vector2(Width, position.Y);
                    break;
                case Directions.Up:
                    targetPos = new Vector2(position.X, 0);
                    break;
                case Directions.Down:
                    targetPos = new Vector2(position.X, Height);
                    break;
            }

            Tile firstEncounter = null;
            Rectangle searchBounds = new Rectangle(
                (int) Math.Min(position.X, targetPos.X), (int) Math.Min(position.Y, targetPos.Y),
                (int) Math.Abs(position.X - targetPos.X) + 1, (int) Math.Abs(position.Y - targetPos.Y) + 1);

            IEnumerable<Tile> set = GetEntities(type);
            if (predicate != null)
            {
                set = set.Where(predicate);
            }
            foreach (var entity in set)
            {
                if (firstEncounter != null)
                {
                    if (Vector2.Distance(position, entity.BoundingBox.Center.ToVector2()) >=
                        Vector2.Distance(position, firstEncounter.BoundingBox.Center.ToVector2()))
                    {
                        continue;
                    }
                }

                if (CollisionRectangle(searchBounds, entity))
                {
                    firstEncounter = entity;
                }
            }
            return firstEncounter;
        }

        /// <summary>
        /// Gets a read-only collection of the entities of the given type.
        /// </summary>
        /// <param name="type">The type of the entities to retrieve.</param>
        /// <returns>The entities.</returns>
        public ReadOnlyCollection<Tile> GetEntities(Type type)
        {
            return entities[type].AsReadOnly();
        }

        /// <summary>
        /// Gets a read-only collection of the entities of the given type.
        /// </summary>
        /// <typeparam name="E">The type of the entities to retrieve.</typeparam>
        /// <returns>The entities.</returns>
        public ReadOnlyCollection<Tile> GetEntities<E>()
        {
            return entities[typeof(E)].AsReadOnly();
        }

        /// <summary>
        /// Gets a list of all entities of the specified type in the scene.
        /// Do not store the returned list for future use, it is no dynamic!
        /// </summary>
        /// <typeparam name="E">The type of the entities to retrieve.</typeparam>
        /// <returns>A list of entities.</returns>
        public List<E> Entities<E>()
        {
            return entities[typeof(E)].Cast<E>().ToList();
        }
        
        public override void Update(GameTime gameTime)
        {
            foreach (Tile entity in components.ToArray())
            {
                if (entity.IsDestroyed)
                {
                    Remove(entity);
                    toDispose.Add(entity);
                }
            }

            foreach (Tile entity in toInitialize)
            {
                entity.Initialize();
                components.Add(entity);
            }
            toInitialize.Clear();

            ExecuteCollisions();

            var toUpdate = components.ToArray();
            for (int i = 0; i < toUpdate.Length; i++)
            {
                Tile entity = toUpdate[i];
                if (entity.Enabled)
                {
                  entity.UpdateBegin(gameTime);
                }
            }
            for (int i = 0; i < toUpdate.Length; i++)
            {
                Tile entity = toUpdate[i];
                if (entity.Enabled)
                {
                    entity.Update(gameTime);
                }
            }
            for (int i = 0; i < toUpdate.Length; i++)
            {
                Tile entity = toUpdate[i];
                if (entity.Enabled)
                {
                    entity.UpdateEnd(gameTime);
                }
            }

            base.Update(gameTime);
        }

	    public virtual void OnShowScene()
	    {
	        foreach (var entity in Components)
	        {
	            entity.OnSceneShow();
	        }
	    }

	    public virtual void OnHideScene() {}

        /// <summary>
        /// Cleans up the scene. The scene is empty afterwards.
        /// </summary>
        public void CleanUp()
        {
            foreach (Tile entity in Components)
            {
                entity.Destroy();
            }
            Update(null);
        }

        public override void Draw(GameTime gameTime)
        {
            if (View.Visible)
            {
                View.Draw(gameTime);
            }
            Game.GraphicsDevice.Viewport = GameEngine.DefaultView;
            SpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, SamplerState.LinearWrap, null, null, null);
            foreach (var entity in components.Where(x => x.Visible && x.InterfaceItem))
            {
                entity.Draw(gameTime);
            }
            SpriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
