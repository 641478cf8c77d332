/*
 * Turns raw gamepad state for up to four players into logical game inputs. The constructor builds
 * a table from each logical Input to one or more physical gamepad controls. UpdateState must run
 * once per cycle, before any query: it shifts each player's snapshot history and clears the
 * per-cycle consumption and blocking. Get checks window focus, the block flag and Input.None, then
 * FulfillsCriteria compares the current and previous snapshots through GetGamePadButtonState to
 * decide whether any bound control was pressed, held or released. A caller can consume one input
 * so later checks this cycle miss its edges, or block every input with ConsumeAll until the next
 * UpdateState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TheDefender2
{
    /// <summary>
    /// Input handler handles input from different controllers.
    /// </summary>
    public class InputHandler
    {
        /// <summary>
        /// Possible gamepad inputs.
        /// </summary>
        enum GamePadInputs
        { 
            /// <summary>
            /// None has no case in GetGamePadButtonState, so it falls to the default and reads
            /// Released.
            /// </summary>
            None,
            Left,
            Right,
            Up,
            Down,
            A,
            B,
            X,
            Y,
            BumperLeft,
            BumperRight,
            TriggerLeft,
            TriggerRight,
            /// <summary>
            /// The four thumbstick entries turn the left stick's analog axes into digital presses,
            /// using THUMBSTICK_THRESHOLD as the cut-off.
            /// </summary>
            ThumbstickLeftLeft,
            ThumbstickLeftRight,
            ThumbstickLeftUp,
            ThumbstickLeftDown,
            Start,
            Back,
            BigButton
        }

        /// <summary>
        /// Possible mouse buttons.
        /// </summary>
        enum MouseButtons
        { 
            None,
            Left,
            Middle,
            MiddleScrollUp,
            MiddleScrollDown,
            Right
        }

        /// <summary>
        /// Deflection an axis must pass, in the stick's -1 to 1 range, before a thumbstick
        /// direction counts as pressed; e.g. X = -0.35 reads as ThumbstickLeftLeft, while X = -0.3
        /// does not, because the test is strict.
        /// </summary>
        const float THUMBSTICK_THRESHOLD = 0.3f;

        /// <summary>
        /// Its IsActive flag gates every read: when the window is not focused, Get returns false
        /// and every control reads Released.
        /// </summary>
        private Game engine;
        // Whether input should be blocked.
        private bool blocking;

        // Gamepad input button mappings.
        Dictionary<Input, List<GamePadInputs>> gamePadBindings = new Dictionary<Input, List<GamePadInputs>>();

        // Inputs that won't be checked anymore this cycle.
        HashSet<Input> consumedInput = new HashSet<Input>();

        // Gamepad states.
        GamePadState[] gamePadState = new GamePadState[4];
        /// <summary>
        /// Previous snapshot per player; Pressed and Released compare it with gamePadState to find
        /// a change between the two most recent UpdateState calls. All three arrays are indexed by
        /// (int)PlayerIndex, 0 to 3.
        /// </summary>
        GamePadState[] gamePadStateLast = new GamePadState[4];
        GamePadState[] gamePadStateSecondLast = new GamePadState[4];

        /// <summary>
        /// Constructor.
        /// </summary>
        public InputHandler(Game game)
        {
            engine = game;

            // Map gamepad inputs.
            Map(Input.Join, GamePadInputs.Start);
            // One control may drive several inputs: A serves Cursor, QuickButtonA and
            // PlacePlaceable. Consumption is tracked per Input, so consuming Cursor does not stop
            // QuickButtonA from also reading true on the same press.
            Map(Input.Cursor, GamePadInputs.A);

            Map(Input.Left, GamePadInputs.Left);
            // Each direction gets both the D-pad button and the matching stick direction; a check
            // succeeds if either one meets it.
            Map(Input.Left, GamePadInputs.ThumbstickLeftLeft);

            Map(Input.Right, GamePadInputs.Right);
            Map(Input.Right, GamePadInputs.ThumbstickLeftRight);

            Map(Input.Up, GamePadInputs.Up);
            Map(Input.Up, GamePadInputs.ThumbstickLeftUp);

            Map(Input.Down, GamePadInputs.Down);
            Map(Input.Down, GamePadInputs.ThumbstickLeftDown);

            // UseStair shares Down's controls, and Jump below shares Up's, so one push reads true
            // for both inputs.
            Map(Input.UseStair, GamePadInputs.Down);
            Map(Input.UseStair, GamePadInputs.ThumbstickLeftDown);

            Map(Input.Attack, GamePadInputs.TriggerRight);

            Map(Input.Jump, GamePadInputs.Up);
            Map(Input.Jump, GamePadInputs.ThumbstickLeftUp);

            Map(Input.CastSpell, GamePadInputs.TriggerLeft);

            Map(Input.Previous, GamePadInputs.BumperLeft);
            Map(Input.Next, GamePadInputs.BumperRight);

            Map(Input.QuickButtonA, GamePadInputs.A);
            Map(Input.QuickButtonB, GamePadInputs.B);
            Map(Input.QuickButtonX, GamePadInputs.X);
            Map(Input.QuickButtonY, GamePadInputs.Y);

            Map(Input.FinishShopping, GamePadInputs.Start);

            Map(Input.PlacePlaceable, GamePadInputs.A);
            Map(Input.AbortPlacing, GamePadInputs.B);

            Map(Input.Pause, GamePadInputs.Back);
            Map(Input.Back, GamePadInputs.Back);
        }

        /// <summary>
        /// Appends a control to the input's binding list and creates the list on first use. Mapping
        /// the same pair twice adds a second entry, which only repeats the same check.
        /// </summary>
        private void Map(Input input, GamePadInputs stroke)
        {
            if (!gamePadBindings.ContainsKey(input))
                gamePadBindings.Add(input, new List<GamePadInputs>());

            gamePadBindings[input].Add(stroke);
        }

        /// <summary>
        /// Updates the state.
        /// </summary>
        public void UpdateState()
        {
            // Each player's history shifts one step before fresh state is read, so an edge shows
            // on only one cycle. A second call within one cycle would shift again and could drop
            // an edge before callers see it.
            for (int i = 0; i < 4; i++)
            {
                gamePadStateSecondLast[i] = gamePadStateLast[i];
                gamePadStateLast[i] = gamePadState[i];
                gamePadState[i] = GamePad.GetState((PlayerIndex)i);
            }

            // Consumption and blocking last only until this point, so they apply to the rest of
            // the cycle in which they were set.
            consumedInput.Clear();
            blocking = false;
        }

        /// <summary>
        /// Returns value of the given input in given input state for given player index.
        /// Doesn't consume the input.
        /// </summary>
        public bool Get(Input input, InputState inputState, PlayerIndex index)
        {
            return Get(input, inputState, index, false);
        }

        /// <summary>
        /// Returns value of the given input in given input state for given player index.
        /// Optionally consumes the input.
        /// </summary>
        /// <param name="consumeInput">If true, input will be consumed.</param>
        public bool Get(Input input, InputState inputState, PlayerIndex index, bool consumeInput)
        {
            // Short-circuits in order: an unfocused window, a ConsumeAll block or Input.None each
            // return false without touching consumption. Only after those are the bindings
            // checked.
            return engine.IsActive && !blocking && input != Input.None && FulfillsCriteria(input, inputState, index, consumeInput);
        }

        /// <summary>
        /// Checks whether defined input fulfills the input check.
        /// </summary>
        /// <param name="consumeInput">If true, consumes the input.</param>
        private bool FulfillsCriteria(Input input, InputState inputState, PlayerIndex index, bool consumeInput)
        {
            // A consumed input hides its Pressed and Released edges from later callers this cycle,
            // but Down still reports the held state.
            if (consumedInput.Contains(input) && inputState != InputState.Down)
                return false;

            bool fulfill = false;

            // An InputState value other than the three handled here leaves fulfill false.
            switch (inputState)
            {
                case InputState.Pressed:
                    // An input with no gamepad binding never fulfils any state.
                    if (gamePadBindings.ContainsKey(input))
                    {
                        foreach (GamePadInputs s in gamePadBindings[input])
                        {
                            // Pressed needs the control Released in the previous snapshot and
                            // Pressed in the current one. E.g. if A was up last cycle and is down
                            // now, the result is true this cycle; if A is still held on the next
                            // cycle, it is false.
                            if (GetGamePadButtonState(gamePadStateLast[(int)index], gamePadStateSecondLast[(int)index], s) == ButtonState.Released &&
                                GetGamePadButtonState(gamePadState[(int)index], gamePadStateLast[(int)index], s) == ButtonState.Pressed)
                                fulfill = true;
                        }
                    }
                    break;
                case InputState.Down:
                    if (gamePadBindings.ContainsKey(input))
                    {
                        foreach (GamePadInputs s in gamePadBindings[input])
                        {
                            // Down reads only the current snapshot, so it stays true on every
                            // cycle the control is held.
                            if (GetGamePadButtonState(gamePadState[(int)index], gamePadStateLast[(int)index], s) == ButtonState.Pressed)
                                fulfill = true;
                        }
                    }
                    break;
                case InputState.Released:
                    if (gamePadBindings.ContainsKey(input))
                    {
                        foreach (GamePadInputs s in gamePadBindings[input])
                        {
                            // Released mirrors Pressed: down in the previous snapshot and up in
                            // the current one, true for that one cycle.
                            if (GetGamePadButtonState(gamePadStateLast[(int)index], gamePadStateSecondLast[(int)index], s) == ButtonState.Pressed &&
                                GetGamePadButtonState(gamePadState[(int)index], gamePadStateLast[(int)index], s) == ButtonState.Released)
                                fulfill = true;
                        }
                    }
                    break;
            }

            // Only a true result is consumed, so a failed check leaves the input free for later
            // callers.
            if (consumeInput && fulfill)
                Consume(input);

            return fulfill;
        }

        /// <summary>
        /// Consumes single input this cycle.
        /// </summary>
        public void Consume(Input input)
        {
            // Adding an already consumed input again has no further effect, since the set ignores
            // duplicates.
            consumedInput.Add(input);
        }

        /// <summary>
        /// Blocks all input for this cycle.
        /// </summary>
        public void ConsumeAll()
        {
            // Unlike Consume, this also makes Down read false, because Get tests the flag before
            // FulfillsCriteria.
            blocking = true;
        }

        /// <summary>
        /// Returns the button state of given gamepad in the current state.
        /// </summary>
        private ButtonState GetGamePadButtonState(GamePadState state, GamePadState stateLast, GamePadInputs input)
        {
            // When the window is not focused, every control reads Released here as well as being
            // rejected in Get.
            if (engine.IsActive)
            {
                switch (input)
                {
                    case GamePadInputs.Left:
                        return state.DPad.Left;
                    case GamePadInputs.Right:
                        return state.DPad.Right;
                    case GamePadInputs.Up:
                        return state.DPad.Up;
                    case GamePadInputs.Down:
                        return state.DPad.Down;

                    case GamePadInputs.A:
                        return state.Buttons.A;
                    case GamePadInputs.B:
                        return state.Buttons.B;
                    case GamePadInputs.X:
                        return state.Buttons.X;
                    case GamePadInputs.Y:
                        return state.Buttons.Y;

                    case GamePadInputs.Start:
                        return state.Buttons.Start;
                    case GamePadInputs.Back:
                        return state.Buttons.Back;
                    case GamePadInputs.BigButton:
                        return state.Buttons.BigButton;

                    case GamePadInputs.BumperLeft:
                        return state.Buttons.LeftShoulder;
                    case GamePadInputs.BumperRight:
                        return state.Buttons.RightShoulder;

                    case GamePadInputs.TriggerLeft:
                        // Triggers are analog from 0 to 1 and count as pressed only above 0.25;
                        // e.g. 0.3 is Pressed and 0.25 is Released.
                        if (state.Triggers.Left > 0.25f)
                            return ButtonState.Pressed;
                        else
                            return ButtonState.Released;
                    case GamePadInputs.TriggerRight:
                        if (state.Triggers.Right > 0.25f)
                            return ButtonState.Pressed;
                        else
                            return ButtonState.Released;

                    case GamePadInputs.ThumbstickLeftLeft:
                        if (state.ThumbSticks.Left.X < -THUMBSTICK_THRESHOLD)
                            return ButtonState.Pressed;
                        else
                            return ButtonState.Released;
                    case GamePadInputs.ThumbstickLeftRight:
                        if (state.ThumbSticks.Left.X > THUMBSTICK_THRESHOLD)
                            return ButtonState.Pressed;
                        else
                            return ButtonState.Released;
                    // Stick Y is positive when pushed up, so Up tests Y above the threshold and
                    // Down tests Y below its negative.
                    case GamePadInputs.ThumbstickLeftUp:
                        if (state.ThumbSticks.Left.Y > THUMBSTICK_THRESHOLD)
                            return ButtonState.Pressed;
                        else
                            return ButtonState.Released;
                    case GamePadInputs.ThumbstickLeftDown:
                        if (state.ThumbSticks.Left.Y < -THUMBSTICK_THRESHOLD)
                            return ButtonState.Pressed;
                        else
                            return ButtonState.Released;
                    // None, and any control not listed above, read Released.
                    default:
                        return ButtonState.Released;
                }
            }
            else
            {
                return ButtonState.Released;
            }
        }
    }
}
