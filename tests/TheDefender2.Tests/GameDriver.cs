using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using EasyStorage;
using Microsoft.Xna.Framework;
using TheDefender2.Scenes;
using TheDefender2.Tiles;

namespace TheDefender2.Tests
{
    /// <summary>
    /// Runs the real GameEngine in its own loop, with the save folder in a temporary directory,
    /// and drives it through SDL virtual gamepads, one step of the test per frame.
    /// </summary>
    public sealed class GameDriver : GameComponent
    {
        /// <summary>
        /// Button indices of the virtual gamepad. AttachPad gives it 15 buttons, so every index
        /// here has to stay below 15.
        /// </summary>
        public const int A = 0, B = 1, X = 2, Y = 3, Back = 4, Start = 6, LeftShoulder = 9, RightShoulder = 10,
            DPadUp = 11, DPadDown = 12, DPadLeft = 13, DPadRight = 14;
        /// <summary>
        /// Axis indices of the virtual gamepad. AttachPad gives it 6 axes, so every index here has
        /// to stay within 0 to 5.
        /// </summary>
        public const int LeftX = 0, LeftY = 1, TriggerLeft = 4, TriggerRight = 5;

        private readonly Queue<Func<bool>> steps = new Queue<Func<bool>>();
        private readonly List<IntPtr> pads = new List<IntPtr>();
        private int stepFrames, stepsDone;

        public GameEngine Engine { get; private set; }
        public int Frame { get; private set; }
        /// <summary>Frames a single step may take before the test fails.</summary>
        public int StepTimeout = 3000;

        static GameDriver()
        {
            // Mesa's GLX crashes when SDL opens a second window after quitting in the same process; EGL does not.
            setenv("SDL_VIDEO_X11_FORCE_EGL", "1", 1);
            // TryLoad returns false for a library that cannot be found instead of throwing, so a
            // machine without one of these still runs.
            foreach (string library in new[] { "libEGL.so.1", "libEGL_mesa.so.0", "libGL.so.1", "libGLX.so.0", "libGLdispatch.so.0", "libglapi.so.0" })
                NativeLibrary.TryLoad(library, out IntPtr handle);
        }

        /// <summary>
        /// The engine is built on the shared game thread, the same one that later runs it.
        /// </summary>
        public GameDriver(string saveRoot) : this(OnGameThread(() => CreateEngine(saveRoot))) { }

        /// <summary>
        /// Starts the single game thread when the type is first used. All engines of the test
        /// process run on it, one after another.
        /// </summary>
        private static readonly BlockingCollection<Action> gameThreadWork = StartGameThread();

        /// <summary>SDL and GL want every game of the process on the same thread: all of them run on this one.</summary>
        private static BlockingCollection<Action> StartGameThread()
        {
            BlockingCollection<Action> work = new BlockingCollection<Action>();
            // Runs the queued work one item at a time, in order. The collection is never
            // completed, so the thread waits for more work until the process ends.
            Thread thread = new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); });
            // As a background thread, it does not keep the test process alive once the tests are
            // done.
            thread.IsBackground = true;
            thread.Start();
            return work;
        }

        /// <summary>
        /// Blocks the caller until the game thread has run the function. An exception is thrown
        /// again on the caller with its original stack trace. Calling this from the game thread
        /// itself never returns, because the work would wait behind the caller.
        /// </summary>
        public static T OnGameThread<T>(Func<T> function)
        {
            T result = default(T);
            ExceptionDispatchInfo error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                gameThreadWork.Add(() =>
                {
                    try { result = function(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    // Set even after a failure, so the waiting caller is always released.
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
                error.Throw();
            return result;
        }

        private GameDriver(GameEngine engine) : base(engine)
        {
            Engine = engine;
            // Without a fixed time step, Update runs once per frame with no waiting, so steps
            // advance as fast as the loop can go.
            Engine.IsFixedTimeStep = false;
            // As a component of the engine, this driver gets its Update called every frame.
            Engine.Components.Add(this);
        }

        private static GameEngine CreateEngine(string saveRoot)
        {
            // This must be set before the engine is built, so that its saves go to the test
            // folder.
            SharedSaveDevice.RootDirectory = saveRoot;
            // Relative paths the engine uses are then resolved against the test output folder.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            return new GameEngine();
        }

        public static string NewSaveFolder()
        {
            // A fresh GUID gives each test its own folder, so saves from one test never reach
            // another.
            string folder = Path.Combine(Path.GetTempPath(), "defender-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Attaches a virtual gamepad: the first one is PlayerIndex.One, and so on.</summary>
        public int AttachPad()
        {
            // 6 axes, 15 buttons and no hats; the constants above index into these.
            int device = SDL_JoystickAttachVirtual(1, 6, 15, 0);
            pads.Add(SDL_JoystickOpen(device));
            // a virtual trigger at rest is at the bottom of its axis
            Axis(pads.Count - 1, TriggerLeft, short.MinValue);
            Axis(pads.Count - 1, TriggerRight, short.MinValue);
            // The pad's place in the list is also its player index.
            return pads.Count - 1;
        }

        public void Set(int pad, int button, bool down)
        {
            SDL_JoystickSetVirtualButton(pads[pad], button, (byte)(down ? 1 : 0));
        }

        public void Axis(int pad, int axis, short value)
        {
            SDL_JoystickSetVirtualAxis(pads[pad], axis, value);
        }

        /// <summary>Adds a step that runs every frame until it answers true.</summary>
        public GameDriver Until(Func<bool> step)
        {
            steps.Enqueue(step);
            return this;
        }

        public GameDriver Do(Action action)
        {
            return Until(() => { action(); return true; });
        }

        public GameDriver Wait(int frames)
        {
            int left = frames;
            // This answers true on its n-th call, so Wait(n) spans n frames. Wait(0) or a negative
            // count still takes one frame.
            return Until(() => --left <= 0);
        }

        /// <summary>Holds a button for a few frames, then lets it go.</summary>
        public GameDriver Press(int pad, int button)
        {
            // Both the held state and the released state last 4 frames, so the game sees the
            // button go down and come back up.
            return Do(() => Set(pad, button, true)).Wait(4).Do(() => Set(pad, button, false)).Wait(4);
        }

        /// <summary>Attaches a pad and skips the logo and the intro with A, as a player may, until the menu shows.</summary>
        public GameDriver ToMenu()
        {
            int pad = AttachPad();
            return Until(() =>
            {
                // While the logo or the intro shows, A is down for 3 frames out of every 6.
                // Elsewhere it stays up.
                Set(pad, A, Frame % 6 < 3 && Engine.CurrentScene is VDScene || Engine.CurrentScene is IntroScene && Frame % 6 < 3);
                return Engine.CurrentScene is MenuScene;
            }).Do(() => Set(pad, A, false)).Wait(3);
        }

        /// <summary>Joins the given pads (with the first one's pad already attached by ToMenu) and starts the battle.</summary>
        public GameDriver ToBattle(int startState = 0, int players = 1)
        {
            // ToMenu already attached pad 0. Each pad's first Start joins it, and one more Start
            // on pad 0 then leads to the battle.
            ToMenu().Do(() => Engine.StartState = startState);
            for (int pad = 0; pad < players; pad++)
            {
                if (pad > 0)
                    Do(() => AttachPad());
                Press(pad, Start);
            }
            return Press(0, Start).Until(() => Engine.CurrentScene is BattleScene);
        }

        public BattleScene Battle
        {
            get { return (BattleScene)Engine.CurrentScene; }
        }

        /// <summary>Steers a player's cursor with the left stick onto a point of the screen.</summary>
        public GameDriver MoveCursor(int pad, Func<Vector2> screenTarget)
        {
            return MoveCursor(pad, () => Engine.CurrentScene.GetCursor((PlayerIndex)pad), screenTarget);
        }

        /// <summary>Steers a cursor of a player (the scene's, or a placeable's virtual one) onto a point.</summary>
        public GameDriver MoveCursor(int pad, Func<Cursor> cursor, Func<Vector2> target)
        {
            int stillThere = 0;
            return Until(() =>
            {
                Vector2 distance = target() - cursor().Position;
                // Within 4 pixels on both axes counts as there, the same dead zone that Steer
                // uses.
                bool there = Math.Abs(distance.X) < 4 && Math.Abs(distance.Y) < 4;
                Axis(pad, LeftX, there ? (short)0 : Steer(distance.X));
                Axis(pad, LeftY, there ? (short)0 : Steer(distance.Y));
                // the stick is read a frame late: the cursor has to stay there once it is let go
                stillThere = there ? stillThere + 1 : 0;
                return stillThere > 3;
            });
        }

        /// <summary>Moves a player's cursor onto a tile of the scene and presses A.</summary>
        public GameDriver Click(int pad, Func<Tile> tile)
        {
            return MoveCursor(pad, () => Engine.CurrentScene.View.WorldToScreen(ToVector(tile().BoundingBox.Center))).Press(pad, A);
        }

        private static Vector2 ToVector(Point point)
        {
            return new Vector2(point.X, point.Y);
        }

        private static short Steer(float distance)
        {
            if (Math.Abs(distance) < 4)
                return 0;
            // Speed grows with distance and is at least 40% of full. For example, a distance of 6
            // gives 0.4 × 32767, about 13106, and 15 or more gives full deflection, 32767.
            return (short)(Math.Sign(distance) * MathHelper.Clamp(Math.Abs(distance) / 15f, 0.4f, 1f) * 32767);
        }

        /// <summary>Runs the game's own loop until every step is done.</summary>
        public void Run()
        {
            // Run blocks until Update calls Exit. The engine is disposed on the game thread even
            // if Run throws.
            OnGameThread(() =>
            {
                try
                {
                    Engine.Run();
                }
                finally
                {
                    Engine.Dispose();
                }
                return true;
            });
            // Steps that are still queued mean Update quit on the step timeout.
            if (steps.Count > 0)
                throw new TimeoutException("Step " + stepsDone + " of the test never finished (frame " + Frame + ")");
        }

        public override void Update(GameTime gameTime)
        {
            Frame++;
            // A finished step lets the next one run in the same frame, so a chain of Do steps
            // takes a single frame.
            while (steps.Count > 0 && steps.Peek()())
            {
                steps.Dequeue();
                stepFrames = 0;
                stepsDone++;
            }
            // stepFrames counts only the frames of the current step, so the timeout limits each
            // step and not the whole test.
            if (steps.Count == 0 || ++stepFrames > StepTimeout)
                Engine.Exit();
        }

        [DllImport("libc")] private static extern int setenv(string name, string value, int overwrite);
        private const string SDL = "libSDL2-2.0.so.0";
        [DllImport(SDL)] private static extern int SDL_JoystickAttachVirtual(int type, int axes, int buttons, int hats);
        [DllImport(SDL)] private static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(SDL)] private static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(SDL)] private static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
    }
}
