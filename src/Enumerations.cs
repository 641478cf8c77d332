using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using TheDefender2.Tiles;

namespace TheDefender2
{
    /// <summary>
    /// Ein Enumerator, der alle verschiedenen Möglichkeiten der Blickrichtung angibt
    /// </summary>
    public enum Directions
    {
        Left,    //links
        Right,   //rechts
        Up,      //hoch
        Down     //runter
    }

    /// <summary>
    /// Logical actions rather than keys; the trailing comments list the keys and buttons each one
    /// is read from.
    /// </summary>
    public enum Input
    {
        None,
        Pause,      //ESC oder Start (Maus am linken Rand)
        Back,       //ESC oder Start (Maus am linken Rand)
        Join,       //in der Menüauswahl A oder Maus links
        Cursor,
        Left,       //links oder Maus links
        Right,      //rechts oder Maus rechts
        Up,         //hoch
        Down,       //runter
        Attack,     //E
        Jump,       //Maus links oder W
        UseStair,   //Maus links oder S
        CastSpell,  //Q
        Previous,   //Q oder W
        Next,       //E oder R
        FinishShopping,
        PlacePlaceable,
        AbortPlacing,
        QuickButtonA,
        QuickButtonB,
        QuickButtonX,
        QuickButtonY
    }

    public enum InputState
    {
        Pressed,
        Down,
        Released
    }

    /// <summary>
    /// The ordinal is the row of the 5×5 item table in GameEngine, so this order must match the
    /// rows filled in LoadItems.
    /// </summary>
    public enum Items
    {
        Weapon,
        Head,
        Arms,
        Body,
        Feet
    }

    /// <summary>
    /// The ordinal indexes the ability table, whose length ABILITIES_COUNT must equal the number of
    /// values here (13).
    /// </summary>
    public enum Abilities
    {
        None,
        ChargedStrike,
        Boomerang,
        Slam,
        Heal,
        Leap,
        Whirlwind,
        Fireball,
        SummonBrightlings,
        Lighting,
        LightingShield,
        ChainLighting,
        LightFantastic
    }

    public struct AbilityData
    {
        public String Name;
        public String Text;
        public int ManaCost;
        public int StrengthRequirement;
        public int AgilityRequirement;
        public int IntelligenceRequirement;
    }

    public struct ItemData
    {
        public String Name;
        public String Text;
        public String Effect;
        public int Price;
        public int AchievementsRequired;
    }

    public enum Difficulties
    {
        Normal,
        Hard,
        Impossible
    }

    /// <summary>
    /// The ordinal indexes both the enemy table and Wave.EnemyCount, so reordering changes every
    /// wave.
    /// </summary>
    public enum Enemies
    {
        Ghost,
        Nightmare,
        Handsy,
        Spite,
        StiggyEgg,
        Shady,
        Faddy,
        Telephony,
        Turtlo,
        Biffy,
        Phasey,
        Diepede,
        Hangten,
        Soucanze,
        Enorm,     // Boss
        TheMuun,   // Boss
        /// <summary>
        /// Must stay last: its ordinal (16) is the number of real enemy kinds, used as the loop
        /// bound in GetStartMoney and as the length of each Wave.EnemyCount.
        /// </summary>
        NoDrops
    }

    public enum AchievementList
    {
        StartGame,
        FinishTrialMode,
        KillTenButterflies,
        KillWithoutTakingDamageOnce,
        TankAThousandDamage,
        UseThreeAndAHalfThousandManaPoints,
        StrikeTheMoon,
        Parry50Projectiles,
        Kill1000Enemies,
        WinNormal,
        WinHard,
        WinImpossible
    }

    public struct EnemyData
    {
        public Type Type;
        public float SpawnChance;
        public int GoldDrop;
        public bool AlwaysDropMoney;
    }

    public struct Wave
    {
        public int[] EnemyCount;
    }
}
