using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace TheDefender2
{
	/// <summary>
	/// Info about the player like name and achievements.
	/// </summary>
	public class PlayerInfo
	{
		private string name = "N/A";
		/// <summary>
		/// The name of the player.
		/// </summary>
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// The achievements of the player.
		/// </summary>
		private bool[] achievements = new bool[12];

		/// <summary>
		/// The amount of achievements this player has.
		/// </summary>
		public int Achievements
		{
			// Counts the flags set by the last UpdateAchievements call, so it stays 0 until that
			// method first runs and does not change on its own when the stats change.
			get { return achievements.Count(x => x); }
		}

		/// <summary>
		/// Get a certain achievement.
		/// </summary>
		public bool AchievementUnlocked(int index)
		{
			// Valid indices are 0 to 11, the slots UpdateAchievements fills; any other index
			// throws IndexOutOfRangeException.
			return achievements[index];
		}

		/// <summary>
		/// Unlocks achievement 2 at 10 or more.
		/// </summary>
		private int butterfliesKilled;
		/// <summary>
		/// The amount of butterflies this player killed.
		/// </summary>
		public int ButterfliesKilled
		{
			get { return butterfliesKilled; }
			set { butterfliesKilled = value; }
		}

		/// <summary>
		/// Unlocks achievement 3 at 50 or more.
		/// </summary>
		private int maxKillingStreak;
		/// <summary>
		/// The max amount of kills in a row this player got.
		/// </summary>
		public int MaxKillingStreak
		{
			get { return maxKillingStreak; }
			set { maxKillingStreak = value; }
		}

		/// <summary>
		/// Unlocks achievement 4 once it reaches 1000.
		/// </summary>
		private float damageTanked;
		/// <summary>
		/// The amount of damage this player has tanked for other players.
		/// </summary>
		public float DamageTanked
		{
			get { return damageTanked; }
			set { damageTanked = value; }
		}

		/// <summary>
		/// Unlocks achievement 5 once it reaches 3500.
		/// </summary>
		private float manaUsed;
		/// <summary>
		/// The amount of mana this player has used.
		/// </summary>
		public float ManaUsed
		{
			get { return manaUsed; }
			set { manaUsed = value; }
		}

		private bool struckTheMoon;
		/// <summary>
		/// Did this player touch the moon?... he. he.
		/// </summary>
		public bool StruckTheMoon
		{
			get { return struckTheMoon; }
			set { struckTheMoon = value; }
		}

		/// <summary>
		/// Unlocks achievement 7 at 50 or more.
		/// </summary>
		private int projectilesParried;
		/// <summary>
		/// The amount of projectiles this player has parried.
		/// </summary>
		public int ProjectilesParried
		{
			get { return projectilesParried; }
			set { projectilesParried = value; }
		}

		/// <summary>
		/// Unlocks achievement 8 at 1000 or more.
		/// </summary>
		private int enemiesSlain;
		/// <summary>
		/// The amount of enemies this player has slain.
		/// </summary>
		public int EnemiesSlain
		{
			get { return enemiesSlain; }
			set { enemiesSlain = value; }
		}

		/// <summary>
		/// Has the player max waved on normal?...
		/// </summary>
		public bool NormalWin { get { return WaveMaxNormal >= 50; } }

		/// <summary>
		/// The setter stores any value, including a lower one, so callers must compare before
		/// assigning to keep the best wave.
		/// </summary>
		private int waveMaxNormal;
		/// <summary>
		/// The maxed wave this player was able to reach on normal mode.
		/// </summary>
		public int WaveMaxNormal
		{
			get { return waveMaxNormal; }
			set { waveMaxNormal = value; }
		}

		/// <summary>
		/// Has the player max waved on hard?...
		/// </summary>
		public bool HardWin { get { return WaveMaxHard >= 50; } }

		private int waveMaxHard;
		/// <summary>
		/// The maxed wave this player was able to reach on hard mode.
		/// </summary>
		public int WaveMaxHard
		{
			get { return waveMaxHard; }
			set { waveMaxHard = value; }
		}

		/// <summary>
		/// Has the player executed the bitches slamma-jamma?...
		/// </summary>
		public bool ImpossibleWin { get { return WaveMaxImpossible >= 50; } }

		private int waveMaxImpossible;
		/// <summary>
		/// The maxed wave this player was able to reach on impossible mode.
		/// </summary>
		public int WaveMaxImpossible
		{
			get { return waveMaxImpossible; }
			set { waveMaxImpossible = value; }
		}

		/// <summary>
		/// Info about the player like name and achievements.
		/// </summary>
		public PlayerInfo()
		{
		}

		/// <summary>
		/// This finds out if the player deserves any achievements and gives them to them.
		/// </summary>
		public void UpdateAchievements()
		{
			// Start the game
			achievements[0] = true;

			// Not trial
			achievements[1] = !Guide.IsTrialMode;

			// Kill enough butterflies
			achievements[2] = ButterfliesKilled >= 10;

			// Get a kill streak
			achievements[3] = MaxKillingStreak >= 50;

			// Tank a bunch of damage
			achievements[4] = DamageTanked >= 1000;

			// Waste a lot of mana
			achievements[5] = ManaUsed >= 3500;

			// Strike the moon
			achievements[6] = StruckTheMoon;

			// Parry a bunch of stuff
			achievements[7] = ProjectilesParried >= 50;

			// Kill a bunch of enemies
			achievements[8] = EnemiesSlain >= 1000;

			// Get a win in each difficulty
			achievements[9] = NormalWin;
			// Each difficulty has its own slot, so reaching wave 50 on impossible does not unlock
			// the hard or normal slots.
			achievements[10] = HardWin;
			achievements[11] = ImpossibleWin;
		}
	}
}
