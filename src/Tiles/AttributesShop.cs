/*
 * Draws the owner's attributes and derived stats on a shop panel and colours each value against a
 * baseline snapshot. A value is green when it has risen, red when it has fallen, and black when it
 * is unchanged. ResetStats makes the baseline and the current snapshot equal. UpdateStats moves
 * the current snapshot into the baseline and then reads a fresh one. IsZeroSet reports whether the
 * two snapshots are equal. Draw writes every value at fixed panel offsets that are scaled with the
 * tile, so the text follows the panel's position, scale and alpha.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TheDefender2.Tiles
{
    public class AttributesShop : ShopPart
    {
        private SpriteFont attributeFont;
        private SpriteFont statsFont;
        /// <summary>
        /// lastStats is the baseline that Draw compares against; currentStats is the newest reading
        /// of the owner.
        /// </summary>
        private Stats lastStats;
        private Stats currentStats;

        public Stats LastStats
        {
            get { return lastStats; }
        }

        public Stats CurrentStats
        {
            get { return currentStats; }
        }

        /// <summary>
        /// The baseline becomes the previous reading, not the one taken at the last ResetStats. The
        /// colours therefore show only the change between the last two calls.
        /// </summary>
        public void UpdateStats()
        {
            this.lastStats = this.currentStats;
            this.currentStats = GetStats();
        }

        /// <summary>
        /// Takes two separate readings so both fields hold equal values and every number draws
        /// black until the next UpdateStats. The constructor calls this, so neither field is unset
        /// when Draw first runs.
        /// </summary>
        public void ResetStats()
        {
            this.lastStats = GetStats();
            this.currentStats = GetStats();
        }

        /// <summary>
        /// True when the two snapshots compare equal through Stats.Equals, meaning the last
        /// UpdateStats or ResetStats found no difference.
        /// </summary>
        public bool IsZeroSet
        {
            get { return this.lastStats.Equals(this.currentStats); }
        }

        /// <summary>
        /// Converts the owner's values to whole numbers for display. Regeneration is multiplied by
        /// 1800 (30 × 60) and shown per minute, so 0.01 becomes 18. Melee speed is a percentage of
        /// the starting speed, so 3 against 2.5 gives 120. Move speed is the weighted speed,
        /// floored at 1, times the factor times 2, so 4 × 0.8 × 1 × 2 = 6.4 rounds to 6. Melee
        /// damage is truncated rather than rounded.
        /// </summary>
        private Stats GetStats()
        {
            return new Stats()
            {
                strength = Owner.Strength,
                agility = Owner.Agility,
                intelligence = Owner.Intelligence,

                life = (int)Owner.Life,
                maxLife = (int)Owner.LifeMax,

                lifeRegeneration = (int)Math.Round(Owner.LifeRegeneration * 30 * 60),

                weight = (int)Owner.Weight,

                meleeDamage = (int)(Owner.MeleeDamage * Owner.Weapon.DamageMultiplier),
                meleeSpeed = (int)Math.Round(Owner.MeleeSpeed / Owner.MeleeSpeedStart * 100f),

                spellCastSpeed = (int)Math.Round(Owner.SpellCastSpeedFactor * 100f),
                moveSpeed = (int)Math.Round(Math.Max(1f, Owner.MovingSpeed * Owner.WeightSpeedDecrease()) * Owner.MoveSpeedFactor * 2f),
                damageReduction = (int)Math.Round(Owner.DamageReduction * 100),

                mana = (int)Owner.Mana,
                maxMana = (int)Owner.ManaMax,

                manaRegeneration = (int)Math.Round(Owner.ManaRegeneration * 30 * 60),

                spellDamageFactor = (int)Math.Round(Owner.SpellDamageFactor * 100),
                perception = (int)Math.Round(Owner.Perception)
            };
        }

        public AttributesShop(Scene scene, Vector2 position, Player owner)
            :base(scene, position, owner)
        {
            // At a scale of 0.5, DrawText halves every layout offset, so x = 78 lands 39 pixels
            // right of Position. The offsets in Draw are therefore in unscaled panel units.
            this.Sprite = SpriteLibrary.Get("Shop/AttributeBackground");
            this.Scale = new Vector2(0.5f);
            this.attributeFont = GameEngine.Content.Load<SpriteFont>("Fonts/Attribute");
            this.statsFont = GameEngine.Content.Load<SpriteFont>("Fonts/Stats");
            this.ResetStats();
        }

        public override void Draw(GameTime gameTime)
        {
            if (Visible)
            {
                // Every value uses the same rule: black if it equals the baseline, green if it is
                // higher, red if it is lower.
                this.DrawText(attributeFont, 78f, 120, currentStats.strength.ToString(), currentStats.strength == lastStats.strength ? Color.Black : (currentStats.strength > lastStats.strength ? Color.Green : Color.Red));
                this.DrawText(attributeFont, 378f, 120, currentStats.agility.ToString(), currentStats.agility == lastStats.agility ? Color.Black : (currentStats.agility > lastStats.agility ? Color.Green : Color.Red));
                this.DrawText(attributeFont, 678f, 120, currentStats.intelligence.ToString(), currentStats.intelligence == lastStats.intelligence ? Color.Black : (currentStats.intelligence > lastStats.intelligence ? Color.Green : Color.Red));

                // Life and max life are coloured as a pair. The pair is black only when both are
                // unchanged and green if either rose, so one rising while the other falls still
                // shows green.
                this.DrawText(statsFont, 180, 235, currentStats.life + "/" + currentStats.maxLife, currentStats.life == lastStats.life && currentStats.maxLife == lastStats.maxLife ? Color.Black : (currentStats.life > lastStats.life || currentStats.maxLife > lastStats.maxLife ? Color.Green : Color.Red));
                this.DrawText(statsFont, 180, 345, currentStats.lifeRegeneration + "/min", currentStats.lifeRegeneration == lastStats.lifeRegeneration ? Color.Black : (currentStats.lifeRegeneration > lastStats.lifeRegeneration ? Color.Green : Color.Red));
                this.DrawText(statsFont, 180, 455, currentStats.weight + " kg", currentStats.weight == lastStats.weight ? Color.Black : (currentStats.weight > lastStats.weight ? Color.Green : Color.Red));
                this.DrawText(statsFont, 180, 565, currentStats.meleeDamage.ToString(), currentStats.meleeDamage == lastStats.meleeDamage ? Color.Black : (currentStats.meleeDamage > lastStats.meleeDamage ? Color.Green : Color.Red));

                this.DrawText(statsFont, 480, 235, currentStats.meleeSpeed + " %", currentStats.meleeSpeed == lastStats.meleeSpeed ? Color.Black : (currentStats.meleeSpeed > lastStats.meleeSpeed ? Color.Green : Color.Red));
                this.DrawText(statsFont, 480, 345, currentStats.spellCastSpeed + " %", currentStats.spellCastSpeed == lastStats.spellCastSpeed ? Color.Black : (currentStats.spellCastSpeed > lastStats.spellCastSpeed ? Color.Green : Color.Red));
                this.DrawText(statsFont, 480, 455, currentStats.moveSpeed + " km/h", currentStats.moveSpeed == lastStats.moveSpeed ? Color.Black : (currentStats.moveSpeed > lastStats.moveSpeed ? Color.Green : Color.Red));
                this.DrawText(statsFont, 480, 565, currentStats.damageReduction + " %", currentStats.damageReduction == lastStats.damageReduction ? Color.Black : (currentStats.damageReduction > lastStats.damageReduction ? Color.Green : Color.Red));

                // Mana and max mana follow the same pair rule as life.
                this.DrawText(statsFont, 780, 235, currentStats.mana + "/" + currentStats.maxMana, currentStats.mana == lastStats.mana && currentStats.maxMana == lastStats.maxMana ? Color.Black : (currentStats.mana > lastStats.mana || currentStats.maxMana > lastStats.maxMana ? Color.Green : Color.Red));
                this.DrawText(statsFont, 780, 345, currentStats.manaRegeneration + "/min", currentStats.manaRegeneration == lastStats.manaRegeneration ? Color.Black : (currentStats.manaRegeneration > lastStats.manaRegeneration ? Color.Green : Color.Red));
                this.DrawText(statsFont, 780, 455, currentStats.spellDamageFactor + " %", currentStats.spellDamageFactor == lastStats.spellDamageFactor ? Color.Black : (currentStats.spellDamageFactor > lastStats.spellDamageFactor ? Color.Green : Color.Red));
                this.DrawText(statsFont, 780, 565, currentStats.perception + " %", currentStats.perception == lastStats.perception ? Color.Black : (currentStats.perception > lastStats.perception ? Color.Green : Color.Red));
            }

            base.Draw(gameTime);
        }

        /// <summary>
        /// Centres the text on its point by using half the measured string size as the origin. It
        /// applies the tile's Alpha to the colour and sets the layer depth 1e-5 away from the
        /// panel's own Depth.
        /// </summary>
        private void DrawText(SpriteFont font, float x, float y, string text, Color color)
        {
            SpriteBatch.DrawString(
                font,
                text,
                this.Position + new Vector2(x, y) * this.Scale,
                HelpFunctions.ChangeAlpha(color, Alpha),
                0,
                font.MeasureString(text) / 2,
                this.Scale,
                SpriteEffects.None,
                this.Depth - (float)1e-5
            );
        }
    }
}
