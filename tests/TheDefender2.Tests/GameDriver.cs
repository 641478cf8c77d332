using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using EasyStorage;
using Microsoft.Xna.Framework;

namespace TheDefender2.Tests
{
    /// <summary>
    /// Runs the real GameEngine in its own loop, with the save folder in a temporary directory,
    /// and drives it through SDL virtual gamepads, one step of the test per frame.
    /// </summary>
    public sealed class GameDriver : GameComponent
    {
        public const int A = 0, B = 1, X = 2, Y = 3, Back = 4, Start = 6, LeftShoulder = 9, RightShoulder = 10,
            DPadUp = 11, DPadDown = 12, DPadLeft = 13, DPadRight = 14;
        public const int LeftX = 0, LeftY = 1, TriggerLeft = 4, TriggerRight = 5;

        private readonly Queue<Func<bool>> steps = new Queue<Func<bool>>();
        private readonly List<IntPtr> pads = new List<IntPtr>();
        private int stepFrames;

        public GameEngine Engine { get; private set; }
        public int Frame { get; private set; }
        /// <summary>Frames a single step may take before the test fails.</summary>
        public int StepTimeout = 3000;

        static GameDriver()
        {
            // Mesa's GLX crashes when SDL opens a second window after quitting in the same process; EGL does not.
            setenv("SDL_VIDEO_X11_FORCE_EGL", "1", 1);
        }

        public GameDriver(string saveRoot) : this(CreateEngine(saveRoot)) { }

        private GameDriver(GameEngine engine) : base(engine)
        {
            Engine = engine;
            Engine.IsFixedTimeStep = false;
            Engine.Components.Add(this);
        }

        private static GameEngine CreateEngine(string saveRoot)
        {
            SharedSaveDevice.RootDirectory = saveRoot;
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            return new GameEngine();
        }

        public static string NewSaveFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "defender-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Attaches a virtual gamepad: the first one is PlayerIndex.One, and so on.</summary>
        public int AttachPad()
        {
            int device = SDL_JoystickAttachVirtual(1, 6, 15, 0);
            pads.Add(SDL_JoystickOpen(device));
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
            return Until(() => --left <= 0);
        }

        /// <summary>Holds a button for a few frames, then lets it go.</summary>
        public GameDriver Press(int pad, int button)
        {
            return Do(() => Set(pad, button, true)).Wait(4).Do(() => Set(pad, button, false)).Wait(4);
        }

        /// <summary>Runs the game's own loop until every step is done.</summary>
        public void Run()
        {
            try
            {
                Engine.Run();
            }
            finally
            {
                Engine.Dispose();
            }
            if (steps.Count > 0)
                throw new TimeoutException("A step of the test never finished (frame " + Frame + ")");
        }

        public override void Update(GameTime gameTime)
        {
            Frame++;
            while (steps.Count > 0 && steps.Peek()())
            {
                steps.Dequeue();
                stepFrames = 0;
            }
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
