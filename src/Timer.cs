/*
 * A tick-counting timer driven by an ITimerUpdater. Changing IsRunning adds the timer to the
 * updater or removes it, and the updater calls Tick. Each Tick counts AlarmTimeLeft down. On
 * reaching zero the timer reloads when looping or stops otherwise, then calls the listener's
 * OnTimerSignal and raises the Alarm event. If the listener is a destroyed GameObject, the timer
 * removes itself from the updater instead of signalling.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace TheDefender2
{
    public class Timer
    {
        public delegate void TimerEventHandler(Timer sender);

        private ITimerUpdater updater;
        private Timeable listener;
        /// <summary>
        /// Cached at construction so Tick can check IsDestroyed without repeating the type test.
        /// </summary>
        private bool listenerIsGameObject;

        private bool loop;
        private int alarmTimeLeft;
        private int alarmTime;

        private bool running;

        public event TimerEventHandler Alarm;

        private ITimerUpdater Updater
        {
            get { return this.updater; }
            set
            {
                this.updater = value;
            }
        }

        private Timeable Listener
        {
            get { return this.listener; }
            set
            {
                this.listener = value;
            }
        }

        public bool Loop
        {
            get { return this.loop; }
            set
            {
                this.loop = value;
            }
        }

        public int AlarmTimeLeft
        {
            get { return this.alarmTimeLeft; }
            set
            {
                this.alarmTimeLeft = value;
            }
        }

        public int AlarmTime
        {
            get { return this.alarmTime; }
            // Setting AlarmTime also reloads AlarmTimeLeft, so Start(int) always begins with a
            // full period.
            set
            {
                this.alarmTime = value;

                this.AlarmTimeLeft = this.AlarmTime;
            }
        }

        public bool IsRunning
        {
            get { return this.running; }
            private set
            {
                // Every set adds to or removes from the updater. Start, Stop and Reset only set it
                // when the state actually changes, so the updater gets one add per start.
                this.running = value;

                if (this.IsRunning)
                {
                    this.Updater.Add(this);
                }
                else
                {
                    this.Updater.Remove(this);
                }
            }
        }

        public void Start()
        {
            if (!this.IsRunning)
            {
                this.IsRunning = true;
            }
        }

        public void Start(int alarmTime)
        {
            // If the timer is already running, the countdown still restarts with the new time and
            // the timer keeps running.
            this.AlarmTime = alarmTime;
            this.Start();
        }

        public void Stop()
        {
            if (this.IsRunning)
            {
                this.IsRunning = false;
            }
        }

        /// <summary>
        /// Reset reloads the countdown and also stops the timer; Start must be called again to
        /// resume.
        /// </summary>
        public void Reset()
        {
            this.AlarmTimeLeft = this.AlarmTime;
            if (this.IsRunning)
            {
                this.IsRunning = false;
            }
        }

        public Timer(ITimerUpdater updater)
        {
            this.Updater = updater;
        }

        public Timer(ITimerUpdater updater, Timeable listener)
            : this(updater)
        {
            this.Listener = listener;
            this.listenerIsGameObject = listener is GameObject;
        }

        public void Tick()
        {
            // With AlarmTime 10 the signal fires on the 10th Tick. An AlarmTime of 0 or below
            // fires on the first Tick.
            this.AlarmTimeLeft -= 1;

            if (this.AlarmTimeLeft <= 0)
            {
                // The timer reloads or stops before signalling, so a Start or Stop made by the
                // listener during the signal is kept.
                if (this.Loop)
                {
                    this.AlarmTimeLeft = this.AlarmTime;
                }
                else
                {
                    this.Stop();
                }

                // For a destroyed GameObject listener, neither OnTimerSignal nor the Alarm
                // subscribers are called on this tick.
                if (this.listenerIsGameObject && ((GameObject)this.listener).IsDestroyed)
                {
                    this.Updater.Remove(this);
                }
                else
                {
                    if (this.listener != null)
                    {
                        this.listener.OnTimerSignal(this);
                    }
                    if (Alarm != null)
                    {
                        this.Alarm(this);
                    }
                }
            }
        }
    }
}
