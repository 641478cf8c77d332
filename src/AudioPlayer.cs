using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;

using System.IO;
using System.Linq;
using System.Threading;

namespace TheDefender2
{
    /// <summary>
    /// Component in charge of loading and playing 
    /// all the music and sounds in the game
    /// </summary>
    public class AudioPlayer : AudioEngine, Timeable
    {
        private float soundVolumeSetting = 0.5f;
        private float musicVolumeSetting = 0.3f;
        private bool goalOn = true; 

        public float SoundVolumeSetting { get { return soundVolumeSetting; } set { soundVolumeSetting = value; } }
        public float MusicVolumeSetting { get { return musicVolumeSetting; } set { musicVolumeSetting = value; } }

        private bool fading = false;
        private float soundVolume = 0.5f;
        public bool SoundEnabled
        {
            get { return soundEnabled; }
            set { soundEnabled = value; }
        }

        /// <summary>
        /// The volume of all sound effects
        /// </summary>
        public float SoundVolume
        {
            get { return soundVolume; } 
            set 
            { 
                // Clamp
                value = Math.Max(0f, value);
                value = Math.Min(1f, value);

                GetCategory("SoundEffects").SetVolume(value); 
                soundVolume = value;
            }
        }
         
        /// <summary>
        /// True if the music is muted
        /// </summary> 
        public bool MusicEnabled
        {
            get { return MediaPlayer.IsMuted; }
            set { MediaPlayer.IsMuted = value; }
        }

        /// <summary>
        /// The volume of all the music
        /// </summary>
        public float MusicVolume
        {
            // Clamp
            get { return MediaPlayer.Volume; }
            set { value = MathHelper.Clamp(value, 0.0f, 1.0f); MediaPlayer.Volume = value; }
        }

        /// <summary>
        /// The parent view
        /// </summary> 
        public View View 
        {
            get { return view; }
            set { view = value; } 
        }

        private struct Effect
        {
            public Cue Cue;
            public Tile Entity;
            public AudioEmitter Emitter;

            public Effect(Cue cue, Tile entity, AudioEmitter emitter)
            {
                Cue = cue;
                Entity = entity;
                Emitter = emitter;
            }
        }

        private Dictionary<string, Song> songs;
        private SoundBank sounds;
        private WaveBank waves;

        private AudioListener audioListener;
        private List<Effect> playingEffects;
        private Dictionary<string, Cue> playedCues = new Dictionary<string, Cue>();
        private bool soundEnabled;
        private View view;
        private GameEngine engine;
        private bool isFinishedLoading;
        private Timer fadeTimer;

        private string nextMusic;
        private string currentMusic;
        private float fadeFactor;

        /// <summary>
        /// In-game audio player
        /// </summary> 
        /// <param name="settings">audio settings xgs file path</param>
        public AudioPlayer(GameEngine game, string settings) : base(settings)
        {
            this.engine = game;

            songs = new Dictionary<string, Song>();

            // Audio listener always at 0,0,0
            // that is, in the top left corner
            audioListener = new AudioListener();
            audioListener.Position = Vector3.Zero;

            playingEffects = new List<Effect>();

            this.SoundVolumeSetting = 0.5f;
            this.MusicVolumeSetting = 0.3f;

            this.fadeTimer = new Timer(game, this);
        }

        public bool IsFinishedLoading
        {
            get { return this.isFinishedLoading; }
            private set { this.isFinishedLoading = value; }
        }

        
        public void LoadContent()
        {
            // Loading runs on a separate thread. Sound banks and songs are unusable until
            // IsFinishedLoading becomes true. If the music directory is missing, the exception is
            // raised on that thread and the flag stays false.
            Thread loadThread = new Thread(Load);
            loadThread.Start();
        }

        private void Load()
        {
            this.sounds = new SoundBank(this, "Content/Audio/Sounds.xsb");
            this.waves = new WaveBank(this, "Content/Audio/Sounds.xwb");

            DirectoryInfo musicDir = new DirectoryInfo(this.engine.Content.RootDirectory + "/Audio/Music");
            if (!musicDir.Exists)
            {
                throw new DirectoryNotFoundException();
            }

            foreach (FileInfo music in musicDir.GetFiles("*.xnb"))
            {
                // The file name without ".xnb" becomes both the songs key and the content asset
                // name.
                string fileName = music.Name.Replace(".xnb", "");
                this.songs[fileName] = this.engine.Content.Load<Song>("Audio/Music/" + fileName);
            }

            this.IsFinishedLoading = true;
        }

        /// <summary>
        /// Plays a sound effect
        /// </summary>
        /// <param name="name">name of the sound in sound file</param>
        public void PlaySound(string name)
        {
            PlaySound(name, 1.0f);
        }

        public void PlaySound(string name, float volume)
        {
            // Category volume applies to every cue in "Default", including ones already playing.
            this.GetCategory("Default").SetVolume(volume * this.SoundVolumeSetting);
            Cue cue = this.sounds.GetCue(name);
            cue.Play();
            // Only the most recent cue per name is kept, so IsPlaying reflects the last play of
            // that name.
            this.playedCues[name] = cue;
        }

        public bool IsPlaying(string name)
        {
            Cue cue;
            return (this.playedCues.TryGetValue(name, out cue) && cue.IsPlaying) || this.playingEffects.Any(e => e.Cue.Name == name && e.Cue.IsPlaying);
        }
        /// <summary>
        /// Plays a positional sound effect. This is a sound in the game world, 
        /// for example an eggplant being hit, as opposed to an announcer's voice.
        /// </summary>
        /// <param name="name">name of the sound in sound file</param> 
        public void PlaySound(string name, Tile entity)
        {
            PlaySound(name, entity, 1.0f);
        }

        public void PlaySound(string name, Tile entity, float volume)
        {
            this.GetCategory("Default").SetVolume(volume * SoundVolumeSetting);
            Cue cue = sounds.GetCue(name);
            AudioEmitter emitter = new AudioEmitter();

            Effect effect = new Effect(cue, entity, emitter);
            playingEffects.Add(effect);
            // Before Update has seen a View, fullSound is the default empty rectangle, so offsets
            // are measured from the origin.
            UpdateEffect(effect);

            // The cue is positioned before Play so it starts at the emitter's position.
            cue.Apply3D(audioListener, emitter);
            cue.Play();
        }

        /// <summary>
        /// Plays a music file once (not looping)
        /// </summary>
        /// <param name="name">name of the music file</param>
        public void PlayMusic(string name)
        {
            PlayMusic(name, false);
        }

        /// <summary>
        /// Plays a music file 
        /// </summary>
        /// <param name="name">name of the music file</param>
        /// <param name="loop">true if the music should loop</param>
        public void PlayMusic(string name, bool loop)
        {
            this.currentMusic = name;
            // Throws if the name was not among the loaded songs.
            MediaPlayer.Play(this.songs[name]);
            MediaPlayer.IsRepeating = loop;
        }

        /// <summary>
        /// Changes the music by first fading out and then playing the new song
        /// </summary> 
        public void ChangeMusic(string name)
        {
            // With no song active, the new one plays at once and loops. Asking for the current
            // song does nothing.
            if (currentMusic == null)
            {
                PlayMusic(name, true);            
            }
            else if (name != currentMusic)
            {
                // FadeOutMusic clears nextMusic, so the queued song must be assigned after it, not
                // before.
                this.FadeOutMusic();
                this.nextMusic = name;
            }
        }
       
        /// <summary>
        /// Gradually decreases the music volume
        /// </summary>      
        public void FadeOutMusic()
        {
			FadeOutMusic(90);	
        }
        /// <summary>
        /// Gradually decreases the music volume
        /// </summary> 
		public void FadeOutMusic(int overSteps)
        {
            this.nextMusic = null;
            this.fadeTimer.Loop = true;
            this.fadeTimer.Start(1); // This timer controls the volume of the music, use this ONLY

            // With overSteps of 0 this is float division and gives infinity, so the first tick
            // clamps the volume to zero and ends the fade.
            this.fadeFactor = 30f / overSteps;
        }

        /// <summary>
        /// Called by timer.
        /// Decreases music volume by a fair amount.
        /// If music volume is zero, stop the timer
        /// and play the next song if there is one.
        /// </summary>
        /// <param name="timer"></param>
        public void OnTimerSignal(Timer timer)
        {
            if (timer == this.fadeTimer)
            {
                // Each tick removes fadeFactor/30 of MusicVolumeSetting, so overSteps ticks take
                // it from the setting to zero. With the default 90 steps and a setting of 0.3,
                // fadeFactor is 30/90 ≈ 0.333, and the step is 0.333/30 × 0.3 ≈ 0.0033.
                this.MusicVolume -= this.fadeFactor * 1f / 30f * this.MusicVolumeSetting;
                // The MusicVolume setter clamps at 0, so this comparison is reached exactly rather
                // than overshooting.
                if (MusicVolume <= 0)
                {
                    this.fadeTimer.Stop();
                    // Clearing currentMusic lets the next ChangeMusic play straight away. It also
                    // keeps the idle branch in Update from restoring the volume of a stopped song.
                    this.currentMusic = null;
                    if (this.nextMusic != null)
                    {
                        this.PlayMusic(this.nextMusic, true);
                        // The fade left the volume at zero, so the new song needs the configured
                        // level restored after it starts.
                        this.MusicVolume = this.MusicVolumeSetting;
                    }
                }              
            }
            
        }

        private Rectangle fullSound;

        /// <summary>
        /// Updates the 3d perspective of the sounds
        /// </summary> 
        public void Update(GameTime gameTime)
        {
            if (this.View != null)
            {
                this.fullSound = this.View.Area;

                // Iterating backwards keeps indices valid when RemoveAt shifts later items.
                for (int i = playingEffects.Count - 1; i >= 0; i--)
                {
                    // Effect is a struct copy, but Cue and AudioEmitter are reference types, so
                    // UpdateEffect still changes the playing cue.
                    Effect effect = playingEffects[i];
                    if (!effect.Cue.IsPlaying)
                    {
                        playingEffects.RemoveAt(i);
                    }
                    else
                    {
                        UpdateEffect(effect);
                    }
                }
            }

            if (this.fading)
            {
                if (this.goalOn)
                {
                    bool finished = false;
                    // At 0.01 per Update call, rising from 0 to a 0.5 setting takes 50 frames.
                    this.SoundVolume += 0.01f;
                    this.MusicVolume += 0.01f;
                    if (SoundVolume >= SoundVolumeSetting)
                    {
                        SoundVolume = SoundVolumeSetting;
                        finished = true;
                    }
                    if (MusicVolume >= MusicVolumeSetting)
                    {
                        MusicVolume = MusicVolumeSetting;
                        if (finished)
                        {
                            this.fading = false;
                        }
                    }
                }
                else
                {
                    bool finished = false;
                    this.SoundVolume -= 0.01f;
                    this.MusicVolume -= 0.01f;
                    // Exact comparison works because the SoundVolume and MusicVolume setters clamp
                    // at 0.
                    if (SoundVolume == 0f)
                    {                        
                        finished = true;
                    }
                    if(MusicVolume == 0f)
                    {
                        // Fading ends only once both volumes have reached zero in the same frame.
                        if (finished)
                        {
                            this.fading = false;
                        }
                    }
                }
            }
            else if (this.goalOn && !this.fadeTimer.IsRunning && currentMusic != null)
            {
                this.SoundVolume = SoundVolumeSetting;
                this.MusicVolume = MusicVolumeSetting;
            }
            
            // The base engine update has to run every frame for cues to progress.
            Update();
        }

        /// <summary>
        /// Updates the sound 3d perspective for an effect
        /// based on their contrained situation within the View
        /// </summary>
        /// <param name="effect"></param>
        private void UpdateEffect(Effect effect)
        {
            float horizontal = 0f;
            // Inside the view area the offset is zero, which puts the emitter on the listener.
            // Outside it, the offset is the distance past the nearest edge. With Left 100 and
            // Right 900, x = 50 gives -50 and x = 1000 gives 100.
            if (effect.Entity.Position.X < fullSound.Left)
            {
                horizontal = effect.Entity.Position.X - fullSound.Left;
            }
            else if (effect.Entity.Position.X > fullSound.Right)
            {
                horizontal = effect.Entity.Position.X - fullSound.Right;
            }

            float vertical = 0f;
            if (effect.Entity.Position.Y < fullSound.Top)
            {
                vertical = effect.Entity.Position.Y - fullSound.Top;
            }
            else if (effect.Entity.Position.Y > fullSound.Bottom)
            {
                vertical = effect.Entity.Position.Y - fullSound.Bottom;
            }

            effect.Emitter.Position = new Vector3(horizontal, vertical, 0);

            effect.Cue.Apply3D(audioListener, effect.Emitter);
        }
		
		/// <summary>
		/// Slowly turns the sound on or off.
		/// </summary>
        /// <param name="on">Indicates the sound being on.</param>
        public void AudioEnabled(bool on)
        {
            this.fading = true;
            this.goalOn = on;
        }
    }
}
