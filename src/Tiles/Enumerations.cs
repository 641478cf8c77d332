/*
 * Shared enums for particle kinds, placeable structures and quick-button slots, plus a plain
 * struct holding a character's numeric attributes.
 */
using Microsoft.Xna.Framework;
using TheDefender2.Scenes;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.Tiles.EnemyObjects;

namespace TheDefender2.Tiles
{
    public enum ParticleTypes
    {
        Blood,
        Dirt,
        GhostPart
    }

    public enum Placeables
    {
        Castle,
        WatchfulEye,
        Stair,
        Archer,
        Cannon,
        LightingWizard
    }

    public enum QuickButtons
    {
        /// <summary>
        /// None = -1 keeps the four real slots A to Y at the values 0 to 3.
        /// </summary>
        None = -1,
        A,
        B,
        X,
        Y
    }

    public struct Stats {
        public int strength, agility, intelligence, life, maxLife, lifeRegeneration; 
        public int weight, meleeDamage, meleeSpeed, spellCastSpeed, moveSpeed, damageReduction, mana, maxMana, manaRegeneration; 
        public int spellDamageFactor, perception;
    }
}
