/*
 * Drives one locally controlled fighter in a BattleScene. Each Update reads that PlayerIndex's
 * input to walk, jump, use stairs, aim with the right stick, charge and swing the weapon, and pick
 * or cast abilities. Draw then builds the body from separate layered sprites. Attribute setters
 * and the four equipment image slots apply changes as deltas to shared derived stats such as
 * weight, meleeSpeed, SpellCastSpeedFactor and DamageReduction, so each setter must undo exactly
 * what it added before. The Weapon is created in the constructor before any attribute setter runs,
 * because melee and casting speed are derived from its weight. Timers owned by the player end
 * attacks, fade the HUD and adjust draw depth through OnTimerSignal, while TakeDamage handles
 * death, game over and the per-player records.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Linq;
using TheDefender2.Scenes;
using TheDefender2.Tiles.Bullets;
using TheDefender2.Tiles.EnemyObjects;
using TheDefender2.Tiles.PlaceableObjects;

namespace TheDefender2.Tiles
{
    public class Player : BrightnessObject
    {
        /// <summary>
        /// Cap on downward SpeedVector.Y, applied on each airborne update. It is also the reference
        /// speed for the landing sound's volume.
        /// </summary>
        public const float MAX_FALL_SPEED = 50;
        public static readonly Color MANA_COLOR = new Color(45, 150, 205);
        /// <summary>
        /// Limit in radians for the aim once it is mirrored into the sprite's facing frame. Aim is
        /// clamped to [-1.4, 1.4] whichever way the sprite faces.
        /// </summary>
        public const float AIMING_RANGE = 1.4f;

        PlayerIndex index;

        /// <summary>
        /// The attribute fields start at 10, but the constructor sets them to zero and assigns them
        /// again through the setters. This way the derived stats receive the full change from 0 to
        /// 10.
        /// </summary>
        private int strength = 10;
        public int Strength
        {
            get { return strength; }
            set 
            {
                // Adds back the weapon casting penalty that was computed with the old strength.
                // The matching subtraction at the end of the setter applies it again with the new
                // strength. Example: a weapon of weight 25 and strength going from 10 to 15 give a
                // penalty of 0.25 and then 0.15, so SpellCastSpeedFactor rises by 0.10.
                SpellCastSpeedFactor += WeaponSpellCastingSpeedChange();

                // Every derived stat moves by this delta and is not recomputed, so lowering
                // strength takes back exactly what raising it added.
                float difference = value - strength;

                lifeMax += difference * 3f;

                // Only a living player gains life when LifeMax grows. Without this guard, adding
                // to a life of zero would bring a dead player back above zero through the clamping
                // setter.
                if (Life > 0)
                {
                    Life += difference * 3f;
                }

                // Each point of strength adds one unit of weight. Weight slows walking through
                // WeightSpeedDecrease and raises Gravity and Friction in Update.
                weight += difference * 1;

                meleeDamage += difference * 0.5f;

                lifeRegeneration += difference / 1000;

                // meleeSpeed has the last weapon/strength factor multiplied in. Dividing by
                // meleeSpeedFactorLast removes it. The new strength is then stored, and the
                // recomputed factor is multiplied back in. MeleeSpeedChange reads Strength, so the
                // order of these four lines matters.
                meleeSpeed /= meleeSpeedFactorLast;
                strength = value;
                meleeSpeedFactorLast = 1 - MeleeSpeedChange();
                meleeSpeed *= meleeSpeedFactorLast;

                // If no ability is selected, or the current one's requirements are no longer met,
                // this steps to the next eligible ability. The neighbours shown in the ability
                // menu are refreshed afterwards.
                if (ability == Abilities.None || !MeetRequirements(ability))
                {
                    NextAbility();
                }

                UpdateAbilityList();

                SpellCastSpeedFactor -= WeaponSpellCastingSpeedChange();
            }
        }
        protected override void OnBlendingChange()
        {
            base.OnBlendingChange();
        }

        /// <summary>
        /// Fraction of melee speed lost to a heavy weapon, never below 0. Example: weight 25 at
        /// strength 10 gives (12.5 - 15 + 15) / 50 = 0.25, so swings run at 75% speed. Weight 0 at
        /// strength 10 gives 0.
        /// </summary>
        private float MeleeSpeedChange()
        {
            return Math.Max(0, weapon.Weight * 0.5f - Strength * 1.5f + 15) / 50;
        }

        /// <summary>
        /// Walking multiplier for carried weight, capped at 1. Example: strength 10 gives 70, so a
        /// weight of 60 gives 1.17, capped to 1, and a weight of 100 gives 0.7. The 0.2 floor
        /// applies to the numerator, not to the result.
        /// </summary>
        public float WeightSpeedDecrease()
        {
            return (float)Math.Min(1, Math.Max(0.2, Strength * 5 + 20) / Weight);
        }

        int agility = 10;
        public int Agility
        {
            get { return agility; }
            set
            {
                // Each point of agility changes cast speed, melee speed, walking speed and damage
                // reduction by a fixed amount.
                float difference = value - agility;

                spellCastSpeedFactor += difference * 0.03f;

                // Same remove, adjust, reapply sequence as in Strength. The flat 0.01 per point is
                // added to the unscaled melee speed before the weapon factor is multiplied back
                // in.
                meleeSpeed /= meleeSpeedFactorLast;
                meleeSpeed += difference * 0.01f;
                meleeSpeedFactorLast = 1 - MeleeSpeedChange();
                meleeSpeed *= meleeSpeedFactorLast;

                // Example: in the constructor agility goes from 0 to 10, which adds 10/6 and lifts
                // movingSpeed from 2.5 to about 4.17.
                movingSpeed += difference / 6f;

                damageReduction += difference * 0.01f;

                agility = value;

                if (ability == Abilities.None || !MeetRequirements(ability))
                {
                    NextAbility();
                }

                UpdateAbilityList();
            }
        }

        int intelligence = 10;
        public int Intelligence
        {
            get { return intelligence; }
            set
            {
                // Intelligence scales the mana pool, mana regeneration, perception and spell
                // damage. Mana grows together with manaMax and is not clamped here.
                float difference = value - intelligence;

                manaMax += difference * 7f;
                mana += difference * 7f;

                manaRegeneration += difference / 150f;

                perception += difference * 3f;

                // difference is a float, so this is real division: 10 points add about 0.67. The
                // constructor afterwards resets SpellDamageFactor and Perception to their base
                // values.
                spellDamageFactor += difference / 15;

                intelligence = value;

                if (ability == Abilities.None || !MeetRequirements(ability))
                {
                    NextAbility();
                }

                UpdateAbilityList();
            }
        }

        float weight = 60;
        public float Weight
        {
            get { return weight; }
            set
            {
                weight = value;
            }
        }

        public PlayerIndex Index
        {
            get { return index; }
            private set { index = value; }
        }

        Weapon weapon;
        public Weapon Weapon
        {
            get { return weapon; }
            private set { weapon = value; }
        }

        /// <summary>
        /// Changing the weapon by image index first removes the old weapon's weight and melee
        /// factor and adds back its casting penalty. It then writes the new stats and applies all
        /// three again with the new weight. Values outside 0 to 5 leave the weapon stats as they
        /// were but still set the frame.
        /// </summary>
        int weaponImage;
        public int WeaponImage
        {
            get { return weaponImage; }
            set
            {
                weight -= weapon.Weight;

                meleeSpeed /= meleeSpeedFactorLast;
                SpellCastSpeedFactor += WeaponSpellCastingSpeedChange();

                switch (value)
                {
                    case 0:
                        weapon.DamageMultiplier = 1;
                        weapon.Length = 70;
                        weapon.Weight = 0;
                        break;
                    case 1:
                        weapon.DamageMultiplier = 1.25f;
                        weapon.Length = 95;
                        weapon.Weight = 10;
                        break;
                    case 2:
                        weapon.DamageMultiplier = 1.5f;
                        weapon.Length = 110;
                        weapon.Weight = 25;
                        break;
                    case 3:
                        weapon.DamageMultiplier = 1.75f;
                        weapon.Length = 135;
                        weapon.Weight = 15;
                        break;
                    case 4:
                        weapon.DamageMultiplier = 2.25f;
                        weapon.Length = 130;
                        weapon.Weight = 20;
                        break;
                    case 5:
                        weapon.DamageMultiplier = 3;
                        weapon.Length = 150;
                        weapon.Weight = 35;
                        break;
                }

                weaponImage = value;
                weapon.FrameIndex = value;

                weight += weapon.Weight;

                meleeSpeedFactorLast = 1 - MeleeSpeedChange();
                meleeSpeed *= meleeSpeedFactorLast;
                SpellCastSpeedFactor -= WeaponSpellCastingSpeedChange();
            }
        }

        /// <summary>
        /// Casting-speed penalty for weapon weight. Each point of strength above 10 reduces it by
        /// 2, and it never goes below 0. Example: weight 35 at strength 15 gives (35 - 10) / 100 =
        /// 0.25.
        /// </summary>
        private float WeaponSpellCastingSpeedChange()
        {
            return Math.Max(0, weapon.Weight - (Strength - 10) * 2) / 100;
        }

        /// <summary>
        /// Charge grows by 2 per update while Attack is held, up to 100. It returns to 0 when
        /// Attack is released or when an attack or ability ends.
        /// </summary>
        float weaponCharge;
        public float WeaponCharge
        {
            get { return weaponCharge; }
            private set { weaponCharge = value; }
        }

        float weaponGlow;
        public float WeaponGlow
        {
            get { return weaponGlow; }
            set { weaponGlow = value; }
        }

        float weaponSpeed;
        public float WeaponSpeed
        {
            get { return weaponSpeed; }
            private set { weaponSpeed = value; }
        }

        /// <summary>
        /// Copied from armAngleAttackExtra &gt; 0 on each update, so it stays true during the
        /// return stroke of a swing too.
        /// </summary>
        bool weaponSwinging = false;
        public bool WeaponSwinging
        {
            get { return weaponSwinging; }
            private set { weaponSwinging = value; }
        }

        bool attacking;
        public bool Attacking
        {
            get { return attacking; }
            set { attacking = value; }
        }

        float meleeDamage = 5;
        public float MeleeDamage
        {
            get { return meleeDamage; }
            set { meleeDamage = value; }
        }

        /// <summary>
        /// The factor (1 - MeleeSpeedChange) currently multiplied into meleeSpeed. Setters divide
        /// by it before recomputing, so the factors never stack on top of each other.
        /// </summary>
        float meleeSpeedFactorLast = 1;
        float meleeSpeed;
        public float MeleeSpeed
        {
            get { return meleeSpeed; }
            private set { meleeSpeed = value; }
        }

        /// <summary>
        /// Snapshot of MeleeSpeed taken right after construction.
        /// </summary>
        float meleeSpeedStart;
        public float MeleeSpeedStart
        {
            get { return meleeSpeedStart; }
            private set { meleeSpeedStart = value; }
        }

        bool abilityInUse = false;
        public bool AbilityInUse
        {
            get { return abilityInUse; }
            set { abilityInUse = value; }
        }

        bool grabbed = false;
        public bool Grabbed
        {
            get { return grabbed; }
            set { grabbed = value; }
        }

        float aim;
        public float Aim
        {
            get { return aim; }
            // The raw angle decides the facing. Above π/2 the sprite is unflipped and the angle is
            // mirrored to π minus itself; otherwise the sprite is flipped and the angle is kept.
            // The result is then clamped to ±AIMING_RANGE. Examples: 2.0 gives facing None and an
            // aim of 1.14; 0.5 stays 0.5 with the sprite flipped; -1.8 flips and is clamped to
            // -1.4.
            private set
            {
                aim = value;

                if (aim + MathHelper.PiOver2 > MathHelper.Pi)
                {
                    SpriteEffect = SpriteEffects.None;
                }
                else
                {
                    SpriteEffect = SpriteEffects.FlipHorizontally;
                }

                if (SpriteEffect == SpriteEffects.None)
                {
                    aim = MathHelper.Pi - aim;
                }

                if (aim > 3.5f)
                {
                    aim -= MathHelper.Pi * 2;
                }

                aim = Math.Max(-AIMING_RANGE, Math.Min(Player.AIMING_RANGE, aim));
            }
        }

        float aimAngle;
        public float AimAngle
        {
            get { return aimAngle; }
            set { aimAngle = value; }
        }

        /// <summary>
        /// Updates left before a normal attack may start again. Attacks set it to 10, and Update
        /// lowers it by one per update.
        /// </summary>
        float cooldown;

        bool onGround;
        public bool OnGround
        {
            get { return onGround; }
            set { onGround = value; }
        }

        float moveSpeedX;
        public float MoveSpeedX
        {
            get { return moveSpeedX; }
            private set { moveSpeedX = value; }
        }

        float moveSpeedFactor = 1;
        public float MoveSpeedFactor
        {
            get { return moveSpeedFactor; }
            set { moveSpeedFactor = value; }
        }

        float movingSpeed = 2.5f;
        public float MovingSpeed
        {
            get { return movingSpeed; }
            set { movingSpeed = value; }
        }

        /// <summary>
        /// Extra walking speed built up while a direction is held. It is reset when the player
        /// turns or stops.
        /// </summary>
        float acceleration = 0;

        bool moving;

        bool goingInStair = false;
        public bool GoingInStair
        {
            get { return goingInStair; }
            private set { goingInStair = value; }
        }

        /// <summary>
        /// Each head image adds its bonus when assigned. The branch below only runs when the new
        /// index is lower than the current one, and it subtracts the tier bonuses keyed on the new
        /// index.
        /// </summary>
        int headImage;
        public int HeadImage
        {
            get { return headImage; }
            set
            {
                switch (value)
                {
                    case 1:
                        Perception += 20;
                        break;
                    case 2:
                        DamageReduction += 0.02f;
                        Weight += 2f;
                        break;
                    case 3:
                        MoneyFindFactor += 0.15f;
                        break;
                    case 4:
                        SpellDamageFactor += 0.5f;
                        break;
                    case 5:
                        LifeRegeneration += 1f / 3;
                        ManaRegeneration += 1f / 3;
                        break;
                    case 0:
                        break;
                    default:
                        break;
                }

                if (value < HeadImage)
                {
                    if (value == 0 || value == 1) { Perception -= 20f; }
                    if (value == 1 || value == 2) { DamageReduction -= 0.02f; Weight -= 2f; }
                    if (value == 2 || value == 3) { MoneyFindFactor -= 0.15f; }
                    if (value == 3 || value == 4) { SpellDamageFactor -= 0.5f; }
                    if (value == 4 || value == 5) { LifeRegeneration -= 1f / 3; ManaRegeneration -= 1f / 3; }
                }

                headImage = value;
            }
        }

        /// <summary>
        /// Body images trade DamageReduction against weight. Image 5 subtracts 30 weight instead of
        /// adding it.
        /// </summary>
        int bodyImage;
        public int BodyImage
        {
            get { return bodyImage; }
            set
            {
                switch (value)
                {
                    case 1:
                        DamageReduction += 0.03f;
                        Weight += 10f;
                        break;
                    case 2:
                        DamageReduction += 0.05f;
                        Weight += 10f;
                        break;
                    case 3:
                        DamageReduction += 0.1f;
                        Weight += 20f;
                        break;
                    case 4:
                        DamageReduction += 0.15f;
                        Weight += 30f;
                        break;
                    case 5:
                        DamageReduction += 0.1f;
                        Weight -= 30f;
                        break;
                    case 0:
                        break;
                    default:
                        break;
                }

                if (value < BodyImage)
                {
                    if (value == 0 || value == 1) { DamageReduction -= 0.03f; Weight -= 10f; }
                    if (value == 1 || value == 2) { DamageReduction -= 0.05f; Weight -= 10f; }
                    if (value == 2 || value == 3) { DamageReduction -= 0.1f; Weight -= 20f; }
                    if (value == 3 || value == 4) { DamageReduction -= 0.15f; Weight -= 30f; }
                    if (value == 4 || value == 5) { DamageReduction -= 0.1f; Weight += 30f; }
                }

                bodyImage = value;
            }
        }

        float bodyAngle;
        public float BodyAngle
        {
            get { return bodyAngle; }
            set { bodyAngle = value; }
        }

        /// <summary>
        /// Arm images give damage reduction with added weight, spell cast speed, or life
        /// regeneration. The lowering branch follows the same pattern as the head.
        /// </summary>
        int armImage;
        public int ArmImage
        {
            get { return armImage; }
            set
            {
                switch (value)
                {
                    case 1:
                        DamageReduction += 0.02f;
                        Weight += 5f;
                        break;
                    case 2:
                        SpellCastSpeedFactor += 0.5f;
                        break;
                    case 3:
                        DamageReduction += 0.03f;
                        Weight += 5f;
                        break;
                    case 4:
                        SpellCastSpeedFactor += 1f;
                        break;
                    case 5:
                        LifeRegeneration += 1f / 60;
                        break;
                    case 0:
                        break;
                    default:
                        break;
                }

                if (value < ArmImage)
                {
                    if (value == 0 || value == 1) { DamageReduction -= 0.02f; Weight -= 5f; }
                    if (value == 1 || value == 2) { SpellCastSpeedFactor -= 0.5f; }
                    if (value == 2 || value == 3) { DamageReduction -= 0.03f; Weight -= 5f; }
                    if (value == 3 || value == 4) { SpellCastSpeedFactor -= 1f; }
                    if (value == 4 || value == 5) { LifeRegeneration -= 1f / 60; }
                }

                armImage = value;
            }
        }

        float armAngle;
        public float ArmAngle
        {
            get { return armAngle; }
            set { armAngle = value; }
        }

        /// <summary>
        /// Direction of a swing's return stroke, +1 or -1. Update picks it by whether the swing has
        /// passed π.
        /// </summary>
        int armAngleAttackChange = 1;
        /// <summary>
        /// Radians the current swing adds to the arm angle, 0 when no swing is in progress.
        /// </summary>
        float armAngleAttackExtra = 0;

        /// <summary>
        /// Feet images give armour or MoveSpeedFactor bonuses. MoveSpeedFactor multiplies walking
        /// speed in Update.
        /// </summary>
        int feetImage;
        public int FeetImage
        {
            get { return feetImage; }
            set
            {
                switch (value)
                {
                    case 1:
                        DamageReduction += 0.02f;
                        Weight += 5f;
                        break;
                    case 2:
                        MoveSpeedFactor += 0.2f;
                        break;
                    case 3:
                        DamageReduction += 0.03f;
                        Weight += 5f;
                        break;
                    case 4:
                        MoveSpeedFactor += 0.3f;
                        break;
                    case 5:
                        MoveSpeedFactor += 0.5f;
                        break;
                    case 0:
                        break;
                    default:
                        break;
                }

                if (value < FeetImage)
                {
                    if (value == 0 || value == 1) { DamageReduction -= 0.02f; Weight -= 5f; }
                    if (value == 1 || value == 2) { MoveSpeedFactor -= 0.2f; }
                    if (value == 2 || value == 3) { DamageReduction -= 0.03f; Weight -= 5f; }
                    if (value == 3 || value == 4) { MoveSpeedFactor -= 0.3f; }
                    if (value == 4 || value == 5) { MoveSpeedFactor -= 0.5f; }
                }

                feetImage = value;
            }
        }

        /// <summary>
        /// The four neighbours of Ability in cycling order. UpdateAbilityList recomputes them for
        /// the ability menu.
        /// </summary>
        Abilities abilitySecondLast;
        public Abilities AbilitySecondLast
        {
            get { return abilitySecondLast; }
            private set { abilitySecondLast = value; }
        }

        Abilities abilityLast;
        public Abilities AbilityLast
        {
            get { return abilityLast; }
            private set { abilityLast = value; }
        }

        Abilities ability;
        public Abilities Ability
        {
            get { return ability; }
            // Only accepts an ability whose stat requirements are met. Otherwise the old value is
            // kept and a fail sound plays.
            private set
            {
                if (MeetRequirements(value))
                {
                    ability = value; UpdateAbilityList();
                }
                else
                {
                    AudioPlayer.PlaySound("Fail");
                }
            }
        }

        Abilities abilityNext;
        public Abilities AbilityNext
        {
            get { return abilityNext; }
            private set { abilityNext = value; }
        }

        Abilities abilitySecondNext;
        public Abilities AbilitySecondNext
        {
            get { return abilitySecondNext; }
            private set { abilitySecondNext = value; }
        }

        /// <summary>
        /// Set to +1 or -1 when the player cycles abilities, then moved toward 0 by 0.1 per update.
        /// New cycling input is ignored until it reaches 0.
        /// </summary>
        float abilityChange;
        public float AbilityChange
        {
            get { return abilityChange; }
            private set { abilityChange = value; }
        }

        /// <summary>
        /// Indexed by the QuickButtons value cast to int. The constructor fills all four slots.
        /// </summary>
        Abilities[] quickButtons = new Abilities[4];

        /// <summary>
        /// Alpha the ability menu is currently drawn with. The setter only sets the target
        /// abilityMenuAlphaGoto, and Update eases the drawn value toward it by 0.15 per update.
        /// </summary>
        float abilityMenuAlpha = 0;
        public float AbilityMenuAlpha
        {
            get { return abilityMenuAlpha; }
            set
            {
                abilityMenuAlphaGoto = value;

                // Showing the menu fully starts a 50-tick timer. Its alarm sets the target back to
                // 0, so the menu fades out again.
                if (value >= 1)
                {
                    this.fadeAbilitiesTimer.Start(50);
                }
            }
        }

        public Abilities GetQuickButton(QuickButtons quickButton)
        {
            return quickButtons[(int)quickButton];
        }

        public void SetQuickButton(QuickButtons quickButton, Abilities ability)
        {
            // QuickButtons.None is ignored, so it never indexes the array.
            if (quickButton != QuickButtons.None)
            {
                quickButtons[(int)quickButton] = ability;
            }
        }

        float life;
        public float Life
        {
            get { return life; }
            // Life is clamped to [0, LifeMax], and the health colour shifts from green to red as
            // the lost fraction grows. Example: at 80% life red is 0.5 and green 1; at 50% red is
            // 1 and green 0.75; at 0 red is 1 and green 0.
            private set { 
                life = MathHelper.Clamp(value, 0, LifeMax);

                healthColor = new Color(MathHelper.Clamp((1 - Life / LifeMax) * 2.5f, 0, 1), MathHelper.Clamp(2 - (1 - Life / LifeMax) * 2.5f, 0, 1), 0);
            }
        }

        Color healthColor;
        public Color HealthColor
        {
            get { return healthColor; }
            private set { healthColor = value; }
        }

        float lifeMax;
        public float LifeMax
        {
            get { return lifeMax; }
            private set { lifeMax = value; }
        }

        float lifeRegeneration = 0.005f;
        public float LifeRegeneration
        {
            get { return lifeRegeneration; }
            private set { lifeRegeneration = value; }
        }

        /// <summary>
        /// Adds life through the clamping Life setter. A green floating number appears only for
        /// heals of at least 1 on a damaged player, so the small regeneration applied each update
        /// shows nothing.
        /// </summary>
        public void Heal(float amount)
        {
            if (amount >= 1 && Life != LifeMax)
            {
                Floating floating = BattleScene.CreateFloating(Position - new Vector2(0, 120));
                floating.SetNumber((int)amount);
                floating.Blending = Color.Green;
                floating.GotoScale *= 3;
            }

            Life += amount;
        }

        bool invulnerable = false;
        public bool Invulnerable
        {
            get { return invulnerable; }
            set { invulnerable = value; }
        }

        /// <summary>
        /// Strength of the right rumble motor, kept in [0, 1]. Damage raises it and Update lowers
        /// it by 0.05 per update.
        /// </summary>
        float shakeValue;
        public float ShakeValue
        {
            get { return shakeValue; }
            set
            {
                shakeValue = value;
            }
        }

        /// <summary>
        /// The left motor follows the scene shake divided by 15, capped at 1, and the right motor
        /// follows ShakeValue. With rumble off, or a disabled or destroyed player, both motors go
        /// to zero.
        /// </summary>
        public void UpdateRumble()
        {
            if (GameEngine.RumbleOn && Enabled && !IsDestroyed)
            {
                GamePad.SetVibration(Index, Math.Min(1, BattleScene.Shake / 15f), shakeValue);
            }
            else
            {
                ResetRumble();
            }
        }

        public void ResetRumble()
        {
            GamePad.SetVibration(Index, 0, 0);
        }

        /// <summary>
        /// Stops vibration whenever the player is enabled or disabled, so the pad of a dead player
        /// stops shaking.
        /// </summary>
        protected override void OnEnabledChanged(object sender, EventArgs args)
        {
            ResetRumble();
            base.OnEnabledChanged(sender, args);
        }

        /// <summary>
        /// Raw damage taken since the last death, before damage reduction. The best value is
        /// written to the player info.
        /// </summary>
        float tanked;
        public float Tanked
        {
            get { return tanked; }
            private set
            {
                tanked = value;
            }
        }

        /// <summary>
        /// Damage only applies while the player is enabled and visible. Example: 20 damage at 0.15
        /// reduction removes 17 life, raises ShakeValue by 3.4 (clamped to 1) and shows a red 17.
        /// </summary>
        public void TakeDamage(float damage)
        {
            if (Enabled && Visible)
            {
                float reducedDamage = damage * (1 - DamageReduction);

                Life -= reducedDamage;

                ShakeValue = Math.Min(1, Math.Max(0, ShakeValue + reducedDamage / 5));
                if ((int)reducedDamage > 0) { Floating floating = BattleScene.CreateFloating(Position - new Vector2(0, 120)); floating.SetNumber((int)reducedDamage); floating.Blending = Color.Red; }

                // The records use unreduced damage. The killing streak is saved as the per-player
                // best and reset on every hit.
                Tanked += damage;

                if (Tanked > GameEngine.GetPlayerInfo(Index).DamageTanked)
                {
                    GameEngine.GetPlayerInfo(Index).DamageTanked = Tanked;
                }

                if (KillingStreak > GameEngine.GetPlayerInfo(Index).MaxKillingStreak)
                {
                    GameEngine.GetPlayerInfo(Index).MaxKillingStreak = KillingStreak;
                }

                KillingStreak = 0;

                AudioPlayer.PlaySound("Hurt", this);

                // The loop runs while t < damage, so 2.5 damage spawns 3 blood particles, each as
                // fast as the damage value.
                for (int t = 0; t < damage; t++)
                {
                    Particle particle = BattleScene.CreateParticle(new Vector2(Position.X, Position.Y - 50), ParticleTypes.Blood);
                    particle.Speed = damage;
                }

                LifeBarAlpha = 1;

                // On death the weapon is replaced by a falling WeaponDead copy. It keeps the
                // weapon's frame, angle, depth and tint and the player's momentum, and heavier
                // weapons fall faster: weight 25 gives gravity 0.5.
                if (life <= 0)
                {
                    Tanked = 0;

                    new PlayerDead(BattleScene, this);

                    WeaponDead weaponDead = new WeaponDead(BattleScene, weapon.Position);
                    weaponDead.FrameIndex = Weapon.FrameIndex;
                    weaponDead.Angle = Weapon.Angle;
                    weaponDead.Blending = RealBlending;
                    weaponDead.SpeedVector = SpeedVector + new Vector2(MoveSpeedX, 0);
                    weaponDead.Gravity = 0.25f + Weapon.Weight / 100;
                    weaponDead.SpriteEffect = Weapon.SpriteEffect;
                    weaponDead.DepthValue = Weapon.DepthValue;

                    for (int t = 0; t < 25; t++)
                    {
                        Particle particle = BattleScene.CreateParticle(new Vector2(Position.X, Position.Y - 50), ParticleTypes.Blood);
                        particle.Speed = 10;
                    }

                    // With several players the body stays in the scene, disabled and hidden, next
                    // to a Tombstone. A single player is destroyed together with the weapon.
                    if (GameEngine.Players > 1)
                    {
                        Life = 0;

                        new Tombstone(BattleScene, Position, this);

                        Enabled = false;
                        Visible = false;
                        weapon.Enabled = false;
                        Weapon.Visible = false;
                    }
                    else
                    {
                        Weapon.Destroy();
                        Destroy();
                    }

                    // This player is already disabled at this point, so the check only counts the
                    // others. Game over follows when no player is enabled, or at once in
                    // single-player.
                    if (!Scene.GetEntities<Player>().Any(x => x.Enabled) || GameEngine.Players == 1)
                    {
                        new GameOverController(Scene);
                    }
                }
            }
        }

        protected override void OnDestroyed()
        {
            ResetRumble();
            base.OnDestroyed();
        }

        float damageReduction = 0;
        public float DamageReduction
        {
            get { return damageReduction; }
            set { damageReduction = value; }
        }

        float mana;
        public float Mana
        {
            get { return mana; }
            set { mana = value; }
        }

        float manaMax;
        public float ManaMax
        {
            get { return manaMax; }
            set { manaMax = value; }
        }

        float manaRegeneration = 0.02f;
        public float ManaRegeneration
        {
            get { return manaRegeneration; }
            set { manaRegeneration = value; }
        }

        float perception;
        public float Perception
        {
            get { return perception; }
            set { perception = value; }
        }

        float spellCastSpeedFactor;
        public float SpellCastSpeedFactor
        {
            get { return spellCastSpeedFactor; }
            set { spellCastSpeedFactor = value; }
        }

        float spellDamageFactor = 1;
        public float SpellDamageFactor
        {
            get { return spellDamageFactor; }
            set { spellDamageFactor = value; }
        }

        int money;
        public int Money
        {
            get { return money; }
            set { money = value; }
        }

        float moneyFindFactor = 1;
        public float MoneyFindFactor
        {
            get { return moneyFindFactor; }
            set { moneyFindFactor = value; }
        }

        /// <summary>
        /// Stair being entered. It is set when UseStair is pressed and cleared after the teleport.
        /// </summary>
        Stair stair = null;
        /// <summary>
        /// Castle top touched most recently. The depth timer reads it after the player has left
        /// that castle top.
        /// </summary>
        CastleTop lastCastleTop = null;

        /// <summary>
        /// Once the life bar reaches alpha 1 it stays fully shown for 50 ticks. After that Update
        /// fades it by 0.025 per update.
        /// </summary>
        float lifeBarAlpha = 0;
        public float LifeBarAlpha
        {
            get { return lifeBarAlpha; }
            set {
                lifeBarAlpha = value;

                if (value >= 1)
                {
                    this.fadeLifeBarTimer.Start(50);
                }
            }
        }

        Color blendedColourStart = Color.White;

        float manaBarAlpha = 0;
        public float ManaBarAlpha
        {
            get { return manaBarAlpha; }
            set
            {
                manaBarAlpha = value;

                if (value >= 1)
                {
                    this.fadeManaBarTimer.Start(50);
                }
            }
        }

        bool hideBars;
        public bool HideBars
        {
            get { return hideBars; }
            set { hideBars = value; }
        }

        /// <summary>
        /// While life is below 25, lifeBlinkingTimer toggles this every 5 ticks.
        /// </summary>
        bool lifeBlink = false;
        public bool LifeBlink
        {
            get { return lifeBlink; }
            set { lifeBlink = value; }
        }

        int killingStreak = 0;
        public int KillingStreak
        {
            get { return killingStreak; }
            set { killingStreak = value; }
        }

        /// <summary>
        /// Grows by 0.025 per update from 0.25 to 1 and then jumps back to 0.25. Draw uses it for
        /// the mana glow's pulsing scale and fade.
        /// </summary>
        float manaGlowChange = 0;
        /// <summary>
        /// A cast request that is held until the weapon swing has fully returned.
        /// </summary>
        bool wannaCastAbility = false;

        /// <summary>
        /// Depth recorded at construction. It is restored when resetDepthTimer fires.
        /// </summary>
        int startDepthValue;

        Timer stopAttackingTimer;
        Timer resetDepthTimer;
        Timer castleDepthAdaptTimer;
        Timer demonBloodTimer;
        Timer lifeBlinkingTimer;
        Timer stopShakingTimer;

        Sprite manaGlowSprite;
        Sprite armSprite;
        Sprite legSprite;
        Sprite bodySprite;
        Sprite capeSprite;
        Sprite capeBackgroundSprite;
        Sprite shoulderSprite;
        Sprite bar;
        Sprite abilityImages;
        Sprite abilityTextBackground;

        SpriteFont abilityTextFont;

        float abilityMenuAlphaGoto;

        Timer fadeAbilitiesTimer;
        Timer fadeLifeBarTimer;
        Timer fadeManaBarTimer;

        int legAngleChange = 1;
        float legAngle = 0;
        public float LegAngle
        {
            get { return legAngle; }
            set { legAngle = value; }
        }

        int legAngleSecondMultiplier = -1;
        public int LegAngleSecondMultiplier
        {
            get { return legAngleSecondMultiplier; }
            set { legAngleSecondMultiplier = value; }
        }

        Color blendingStart;
        public Color BlendingStart
        {
            get { return blendingStart; }
            private set { blendingStart = value; }
        }

        /// <summary>
        /// The order below matters. Stats are set to zero and raised through the setters only after
        /// the weapon exists. Then the pools and several factors are overwritten with fixed
        /// starting values.
        /// </summary>
        public Player(BattleScene scene, Vector2 position, PlayerIndex index) : base(scene, position)
        {
            DepthValue = 0;
            startDepthValue = DepthValue;
            Index = index;

            Sprite = SpriteLibrary.Get("Player/Mask");
            bodySprite = SpriteLibrary.Get("Player/Body");
            armSprite = SpriteLibrary.Get("Player/Arm");
            legSprite = SpriteLibrary.Get("Player/Leg");
            capeSprite = SpriteLibrary.Get("Player/Cape");
            capeBackgroundSprite = SpriteLibrary.Get("Player/CapeBackground");
            shoulderSprite = SpriteLibrary.Get("Player/Shoulder");
            manaGlowSprite = SpriteLibrary.Get("Player/ManaGlow");
            bar = SpriteLibrary.Get("Bar");
            abilityImages = SpriteLibrary.Get("AbilityImage");
            abilityTextBackground = SpriteLibrary.Get("AbilityTextBackground");

            abilityTextFont = Game.Content.Load<SpriteFont>("Fonts/AbilityName");

            stopAttackingTimer = new Timer(this, this);
            resetDepthTimer = new Timer(this, this);
            castleDepthAdaptTimer = new Timer(this, this);
            demonBloodTimer = new Timer(this, this);
            lifeBlinkingTimer = new Timer(this, this);
            fadeLifeBarTimer = new Timer(this, this);
            fadeManaBarTimer = new Timer(this, this);
            stopShakingTimer = new Timer(this, this);
            fadeAbilitiesTimer = new Timer(this, this);
            fadeAbilitiesTimer.Alarm += delegate(Timer sender) { abilityMenuAlphaGoto = 0; };

            // Picks the first eligible ability while each attribute still holds its field default
            // of 10.
            NextAbility();

            // The weapon has to exist before the attribute setters run, because they read
            // weapon.Weight.
            weapon = new Weapon(BattleScene, Position - new Vector2(30, 65), this);

            // Setting the fields to zero makes the setters below apply a full 0-to-10 change. For
            // example meleeDamage becomes 5 + 10 × 0.5 = 10, and weight gains 10.
            strength = 0;
            agility = 0;
            intelligence = 0;
            Life = 0;
            mana = 0;

            Strength = 10;
            Agility = 10;
            Intelligence = 10;

            // The pools are then fixed at 100 life and 50 mana, replacing the amounts the setters
            // added.
            lifeMax = 100;
            manaMax = 50;

            Life = lifeMax;
            mana = manaMax;

            // Perception, the spell factors and damage reduction return to base values.
            // Regeneration and walking speed keep the bonuses the setters gave them.
            Perception = 0;
            SpellDamageFactor = 1;
            SpellCastSpeedFactor = 1;

            SpellDamageFactor = 1;
            DamageReduction = 0;

            // Equips weapon image 0, which has weight 0. At strength 10 this leaves the melee
            // factor at 1.
            SetWeapon(0);

            lifeBlinkingTimer.Loop = true;
            lifeBlinkingTimer.Start(5);

            // The base melee speed is written directly. Because the factor recorded in
            // meleeSpeedFactorLast is 1 at this point, no correction is needed.
            MeleeSpeed = 0.175f;
            MeleeSpeedStart = MeleeSpeed;

            // With several players the tint sits half-way between the player's colour and white.
            // BlendingStart records the result.
            if (GameEngine.Players > 1) { Blending = Color.Lerp(GameEngine.GetColor(Index), Color.White, 0.5f); }

            BlendingStart = Blending;

            // A heartbeat sound every 144 ticks while life is below 25, getting louder as life
            // drops. At 10 life the volume is 1 - 0.4 × 0.65 = 0.74.
            Timer timer = new Timer(this);
            timer.Loop = true;
            timer.Alarm += delegate(Timer sender) {
                if (life < 25)
                {
                    AudioPlayer.PlaySound("Heartbeating", this, 1 - (Life / 25) * 0.65f);
                }
            };

            timer.Start(144);

            SetQuickButton(QuickButtons.A, Abilities.SummonBrightlings);
            SetQuickButton(QuickButtons.B, Abilities.Slam);
            SetQuickButton(QuickButtons.X, Abilities.Heal);
            SetQuickButton(QuickButtons.Y, Abilities.LightingShield);

            Money = GameEngine.GetStartMoney(BattleScene.StartState);
        }

        public override void UpdateBegin(GameTime gameTime)
        {
            // Keeps the player from ending up below ground level before the base update runs.
            Position = new Vector2(Position.X, Math.Min(BattleScene.GROUND_LEVEL, Position.Y));
            base.UpdateBegin(gameTime);
        }

        public override void Update(GameTime gameTime)
        {
            if (shakeValue > 0)
            {
                shakeValue = Math.Max(0, shakeValue - 0.05f);

                UpdateRumble();
            }

            // Entering a stair: the probe is 10 pixels above the feet, and only a stair at the
            // same or greater depth can be entered.
            if (GameEngine.Input.Get(Input.UseStair, InputState.Pressed, Index) && stair == null && onGround)
            {
                stair = (Stair)Scene.CollisionPoint(Position - new Vector2(0, 10), typeof(Stair));

                if (stair != null && DepthValue <= stair.DepthValue)
                {
                    goingInStair = true;
                    DepthValue = stair.DepthValue;
                    AudioPlayer.PlaySound("GoingInStair", this);
                }
                else
                {
                    stair = null;
                }
            }

            // Fades out by 0.05 per update, which takes 20 updates, then moves the player to the
            // stair's passage at one depth below it. With the stair cleared, the next branch fades
            // the player back in and ends the stair state.
            if (goingInStair && stair != null)
            {
                Alpha -= 0.05f;

                if (Alpha <= 0)
                {
                    DepthValue = stair.Passage.DepthValue - 1;
                    Position = stair.Passage.Position;
                    stair = null;
                }
            }
            else if (goingInStair)
            {
                Alpha += 0.05f;

                if (Alpha >= 1)
                {
                    goingInStair = false;
                }
            }

            if (cooldown > 0)
            {
                cooldown = Math.Max(0, cooldown - 1);
            }

            // Depth is bounded by height above the ground. With b = GROUND_LEVEL + 60 - Y it stays
            // within [b, b + 100]. Example: when standing at ground level b is 60, so depth ends
            // up between 60 and 160.
            DepthValue = Math.Min(BattleScene.GROUND_LEVEL + 60 - (int)Position.Y + 100, Math.Max(DepthValue, BattleScene.GROUND_LEVEL + 60 - (int)Position.Y));
            // Heavier players get more friction: weight 70 gives 0.07.
            Friction = weight / 1000;

            // The life bar fades when bars are hidden, or when life is above 50 and the hold timer
            // has run out.
            if (HideBars || (LifeBarAlpha > 0 && Life > 50 && !fadeLifeBarTimer.IsRunning))
            {
                LifeBarAlpha -= 0.025f;
            }

            // The mana bar stays fully visible while the selected ability costs more than the
            // current mana.
            if (!HideBars && Mana < GameEngine.GetAbility(ability).ManaCost)
            {
                ManaBarAlpha = 1;
            }
            else if (HideBars || manaBarAlpha > 0 && !fadeManaBarTimer.IsRunning)
            {
                ManaBarAlpha -= 0.025f;
            }

            abilityMenuAlpha = HelpFunctions.PointVariableTowardsVariable(abilityMenuAlpha, abilityMenuAlphaGoto, 0.15f);

            // Regeneration only runs during the first 2000 of wave time, or while a Boss,
            // SoucanzeEye or TheMuunBody is in the scene.
            if (BattleScene.WaveTime < 2000 || BattleScene.GetEntities(typeof(Boss)).Count > 0 || BattleScene.GetEntities(typeof(SoucanzeEye)).Count > 0 ||
                BattleScene.GetEntities(typeof(TheMuunBody)).Count > 0)
            {
                Heal(lifeRegeneration);
                // Mana regeneration is clamped right here, while life regeneration goes through
                // Heal and the Life setter.
                mana = Math.Min(manaMax, mana + manaRegeneration);
            }

            manaGlowChange += 0.025f;

            if (manaGlowChange >= 1)
            {
                manaGlowChange = 0.25f;
            }

            if (!OnGround)
            {
                // Gravity grows with weight: 70 gives about 0.47 per update.
                Gravity = (Weight / 150);

                if (SpeedVector.Y > Player.MAX_FALL_SPEED) { SpeedVector = new Vector2(SpeedVector.X, Player.MAX_FALL_SPEED); }
            }
            else
            {
                Gravity = 0;
            }

            if (SpeedVector.X != 0)
            {
                // While moving sideways, the player is kept inside the scene's width.
                Position = new Vector2(Math.Min(Scene.Width, Math.Max(0, Position.X)), Position.Y);
            }

            OnGround = CheckOnGround();

            // Landing faster than 20 plays a louder sound, shakes the scene by the speed and costs
            // the speed minus 20 as damage. The damage is skipped while the player's own LeapFlame
            // exists. Example: landing at 30 plays at volume 0.9 and deals 10 damage before
            // reduction.
            if (OnGround && SpeedVector.Y > 0)
            {
                if (SpeedVector.Y > 20)
                {
                    AudioPlayer.PlaySound("Dong", this, 0.75f + (float)Math.Min(0.25, SpeedVector.Y / Player.MAX_FALL_SPEED * 0.25f));
                    BattleScene.Shake += SpeedVector.Y;

                    if (!BattleScene.GetEntities(typeof(LeapFlame)).Any(x => ((LeapFlame)x).Player == this))
                    {
                        TakeDamage(SpeedVector.Y - 20);
                    }
                }

                Speed = 0;
                // Landing on a castle keeps the feet no lower than its stand level.
                if (Castle != null)
                {
                    this.Position = new Vector2(Position.X, Math.Min(Castle.StandLevel, Position.Y));
                }
            }

            if (armAngleAttackExtra > 0)
            {
                weaponSwinging = true;
            }
            else
            {
                weaponSwinging = false;
            }

            moving = false;
            // Example: movingSpeed 4.17 with factor 1 and weight decrease 1 gives a base walking
            // speed of 4.17.
            float speed = movingSpeed * moveSpeedFactor * WeightSpeedDecrease();
            
            if ((GameEngine.Input.Get(Input.Left, InputState.Down, Index) || GameEngine.Input.Get(Input.Right, InputState.Down, Index)) && !goingInStair && !Grabbed)
            {
                // Pressing against the current SpriteEffect facing counts as turning. On the
                // ground it throws dirt particles in proportion to the built-up acceleration, and
                // acceleration starts again from 0.
                if ((GameEngine.Input.Get(Input.Left, InputState.Down, Index) && SpriteEffect != SpriteEffects.None)
                    || (GameEngine.Input.Get(Input.Right, InputState.Down, Index) && SpriteEffect != SpriteEffects.FlipHorizontally))
                {
                    for (int t = 0; t < acceleration - 1 && onGround; t++)
                    {
                        Particle particle = BattleScene.CreateParticle(Position, ParticleTypes.Dirt);
                        particle.Speed = acceleration * 2;
                        // (1 - 2 × SpriteEffect) is +1 unflipped and -1 flipped and mirrors the
                        // effect to the facing. 65 minus 0 to 24 gives a spread of 41 to 65
                        // degrees.
                        particle.Direction = -MathHelper.ToRadians((65 - GameEngine.Random.Next(25)) * (1 - (int)SpriteEffect * 2));
                        particle.DepthValue = DepthValue;
                    }

                    acceleration = 0;
                }

                if (onGround)
                {
                    // Legs swing between -0.5 and 0.5 radians at a rate that grows with speed,
                    // reversing at each end. In the air the second leg follows the same direction,
                    // and both tilt back toward -0.5.
                    legAngle += (speed + acceleration) * legAngleChange * 0.0175f;
                    legAngle = Math.Max(-0.5f, Math.Min(0.5f, legAngle));

                    if (legAngle >= 0.5f || legAngle <= -0.5f)
                    {
                        legAngleChange *= -1;
                    }

                    legAngleSecondMultiplier = -1;
                }
                else
                {
                    legAngleSecondMultiplier = 1;

                    if (legAngle > -0.5f)
                    {
                        legAngle -= (speed + acceleration) * 0.0175f;
                    }
                }

                // Acceleration grows by speed / 50 per update until it reaches 75% of speed.
                // Example: speed 4 gains 0.08 per update, stops after about 38 updates and then
                // moves about 7 per update.
                if (acceleration < speed * 0.75f) { acceleration += speed / 50; }

                // The body leans forward in proportion to the built-up acceleration.
                bodyAngle = -acceleration * 0.05f;
                moveSpeedX = speed + acceleration;

                if (GameEngine.Input.Get(Input.Left, InputState.Down, Index))
                {
                    moveSpeedX *= -1;
                }

                Position += new Vector2(moveSpeedX, 0);
                Position = new Vector2(Math.Min(Scene.Width, Math.Max(0, Position.X)), Position.Y);

                moving = true;
            }
            else
            {
                moveSpeedX = 0;
            }
            
            // When idle, acceleration drops to zero and the leg and body angles ease back by 0.1
            // and 0.075 per update. They snap to 0 once they are closer than one step.
            if (!moving)
            {
                acceleration = 0;

                if (Math.Abs(legAngle) != 0)
                {
                    legAngle -= Math.Sign(legAngle) * 0.1f;

                    if (Math.Abs(legAngle) < 0.1f) { legAngle = 0; }
                }

                if (Math.Abs(bodyAngle) != 0)
                {
                    bodyAngle -= Math.Sign(bodyAngle) * 0.075f;

                    if (Math.Abs(bodyAngle) < 0.075f) { bodyAngle = 0; }
                }
            }

            // Jumping needs ground contact, Y above 100 and no stair transition. Upward speed is
            // half of speed + acceleration + 5 + Strength/2, so speed 4 from a standstill at
            // strength 10 gives -7. The player is first raised one pixel off the ground.
            if (onGround && GameEngine.Input.Get(Input.Jump, InputState.Pressed, Index) && Position.Y > 100 && !goingInStair)
            {
                Position -= new Vector2(0, 1);
                SpeedVector = new Vector2(SpeedVector.X, -(speed + acceleration + 5 + Strength / 2f) / 2);
            }

            // The right stick aims only while the weapon runs no ability, and only beyond a 0.1
            // dead zone. Otherwise the last Aim is kept.
            if (!weapon.AbilityInUse)
            {
                GamePadState padState = GamePad.GetState(Index);

                if (padState.IsConnected)
                {
                    GamePadThumbSticks thumbStick = padState.ThumbSticks;

                    if (thumbStick.Right.Length() > 0.1f)
                    {
                        Aim = -MathHelper.PiOver2 + HelpFunctions.Angle(Vector2.Zero, new Vector2(padState.ThumbSticks.Right.X, -padState.ThumbSticks.Right.Y));
                    }
                }

                armAngle = Aim;
            }

            // Turns the facing-local ArmAngle back into a world angle, mirroring it for the
            // unflipped sprite.
            if (SpriteEffect == SpriteEffects.None)
            {
                AimAngle = MathHelper.Pi + ArmAngle;
            }
            else
            {
                AimAngle = -ArmAngle;
            }

            if (!AbilityInUse && !weapon.AbilityInUse)
            {
                // A swing can only start when none is in progress and the cooldown is 0. It starts
                // either on a fresh hold with no charge, or on releasing a charged button.
                if (!attacking && armAngleAttackExtra <= 0 && cooldown == 0)
                {
                    if (((GameEngine.Input.Get(Input.Attack, InputState.Down, Index) && weaponCharge == 0) || (GameEngine.Input.Get(Input.Attack, InputState.Released, Index))))
                    {
                        Weapon.ClearHitList();

                        attacking = true;

                        if (weaponCharge >= 50)
                        {
                            AudioPlayer.PlaySound("SwingLoaded", this);
                        }
                        else
                        {
                            AudioPlayer.PlaySound("Swing", this);
                        }

                        // Charge makes the swing faster and stronger. Example with melee speed
                        // 0.175 and melee damage 10: no charge gives speed 0.219, an 8-tick swing
                        // and 10 damage. Full charge gives speed 0.656, still 8 ticks, and 20 ×
                        // 1.5 = 30 damage.
                        weaponSpeed = (meleeSpeed + (weaponCharge * 0.0035f)) * 1.25f;
                        stopAttackingTimer.AlarmTime = ((int)Math.Max(2, (2 + weaponCharge * 0.043f) / weaponSpeed) - 1);
                        stopAttackingTimer.Start();
                        cooldown = 10;
                        weapon.Damage = meleeDamage * (1 + weaponCharge / 100);
                        WeaponGlow = weaponCharge / 100 * 0.5f;

                        if (weaponCharge == 100)
                        {
                            weapon.Damage *= 1.5f;
                        }
                    }
                }

                // Charge rises by 2 per update, so a full charge takes 50 updates and plays a
                // sound once it reaches 100.
                if (GameEngine.Input.Get(Input.Attack, InputState.Down, Index) && weaponCharge < 100)
                {
                    weaponCharge += 2;

                    if (weaponCharge >= 100)
                    {
                        AudioPlayer.PlaySound("WeaponCharged", this);
                    }
                }

                if (!GameEngine.Input.Get(Input.Attack, InputState.Down, Index))
                {
                    weaponCharge = 0;
                }
            }

            // During the attack the swing angle grows by weaponSpeed each update. After the timer
            // clears attacking, a swing past π carries on forward to 2π and resets, and one short
            // of π goes back down to 0.
            if (attacking)
            {
                armAngleAttackExtra += weaponSpeed;
            }
            else if (armAngleAttackExtra > 0)
            {
                if (armAngleAttackExtra > MathHelper.Pi)
                {
                    armAngleAttackChange = 1;
                }
                else
                {
                    armAngleAttackChange = -1;
                }

                armAngleAttackExtra = Math.Max(0, armAngleAttackExtra + armAngleAttackChange * weaponSpeed);

                if (armAngleAttackExtra >= MathHelper.TwoPi)
                {
                    armAngleAttackExtra = 0;
                }
            }

            armAngle += armAngleAttackExtra;

            // Cycling is only possible once the previous change has decayed and another eligible
            // ability exists.
            if (abilityChange == 0 && CheckNextAbility(Ability) != Ability)
            {
                if (GameEngine.Input.Get(Input.Next, InputState.Pressed, Index))
                {
                    ManaBarAlpha = 1;
                    AbilityMenuAlpha = 1;
                    abilityChange = 1;
                    NextAbility();
                }
                else if (GameEngine.Input.Get(Input.Previous, InputState.Pressed, Index))
                {
                    ManaBarAlpha = 1;
                    AbilityMenuAlpha = 1;
                    abilityChange = -1;
                    LastAbility();
                }
            }
            else
            {
                // Moves abilityChange toward 0 by 0.1 while keeping its sign: 1 becomes 0.9 and
                // -0.3 becomes -0.2.
                abilityChange = Math.Max(0, abilityChange * Math.Sign(abilityChange) - 0.1f) * Math.Sign(abilityChange);
            }

            // If several quick buttons are pressed in the same update, the last one checked, Y,
            // wins.
            Abilities quickButton = Abilities.None;

            if (GameEngine.Input.Get(Input.QuickButtonA, InputState.Pressed, index))
            {
                quickButton = GetQuickButton(QuickButtons.A);
            }

            if (GameEngine.Input.Get(Input.QuickButtonB, InputState.Pressed, index))
            {
                quickButton = GetQuickButton(QuickButtons.B);
            }

            if (GameEngine.Input.Get(Input.QuickButtonX, InputState.Pressed, index))
            {
                quickButton = GetQuickButton(QuickButtons.X);
            }

            if (GameEngine.Input.Get(Input.QuickButtonY, InputState.Pressed, index))
            {
                quickButton = GetQuickButton(QuickButtons.Y);
            }

            if (quickButton != Abilities.None)
            {
                if (MeetRequirements(quickButton))
                {
                    // The loop ends because the requirements were just checked and
                    // CheckNextAbility visits each eligible ability in turn.
                    while (Ability != quickButton)
                    {
                        NextAbility();
                    }

                    ManaBarAlpha = 1;
                    AbilityMenuAlpha = 1;
                }
                else
                {
                    AudioPlayer.PlaySound("Fail");
                }
            }

            if (GameEngine.Input.Get(Input.CastSpell, InputState.Pressed, index) && !AbilityInUse)
            {
                wannaCastAbility = true;
            }

            // The cast waits until no attack is running and both the player's swing and the
            // weapon's extra angle have returned to zero.
            if (wannaCastAbility && !Attacking && armAngleAttackExtra <= 0 && weapon.ExtraAngle <= 0)
            {
                wannaCastAbility = false;
                UseAbility(Ability);
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Casts only with enough mana and no ability already in use, and on failure plays a sound.
        /// The mana bar is shown either way.
        /// </summary>
        private void UseAbility(Abilities ability)
        {
            if (mana >= GameEngine.GetAbility(ability).ManaCost && !AbilityInUse)
            {
                switch (ability)
                {
                    case Abilities.ChargedStrike:
                        attacking = true;
                        AudioPlayer.PlaySound("SwingLoaded", this);

                        // Speed is melee speed plus 0.35, and the timer covers one full turn. At
                        // melee speed 0.175 this gives 2π / 0.525 = 11.97, so 10 ticks, and damage
                        // is triple melee damage.
                        weaponSpeed = meleeSpeed + 0.35f;
                        stopAttackingTimer.AlarmTime = ((int)Math.Max(2, MathHelper.TwoPi / weaponSpeed) - 1);
                        stopAttackingTimer.Start();
                        cooldown = 10;
                        weapon.Damage = meleeDamage * 3;
                        WeaponGlow = 0.5f;
                        Weapon.ClearHitList();

                        break;
                    case Abilities.Boomerang:
                        weapon.Attached = false;
                        weapon.Flying = true;
                        // Direction is mirrored to the facing. Speed is 5 plus the current
                        // horizontal speed, scaled by cast speed, and flight time is 150 / speed.
                        // Standing still with factor 1 gives speed 5 and 30 ticks.
                        weapon.Direction = (-Aim - MathHelper.PiOver2) * (1 - (int)SpriteEffect * 2);
                        weapon.FlyingSpeed = (5 + Math.Abs(moveSpeedX)) * SpellCastSpeedFactor;
                        weapon.SpinningMultiplier = -(1 - (int)SpriteEffect * 2);
                        weapon.Damage = meleeDamage;

                        weapon.StopFlyingTimer.Start((int)(150 / weapon.FlyingSpeed));

                        AudioPlayer.PlaySound("Boomerang", weapon);
                        Weapon.ClearHitList();

                        abilityInUse = true;

                        break;
                    case Abilities.Slam:
                        // Hands the slam over to the weapon through its flags. Both AbilityInUse
                        // flags block new casts and normal swings until they are cleared.
                        weapon.Slam = true;
                        weapon.SlamChange = 1;
                        weapon.AbilityInUse = true;
                        abilityInUse = true;

                        break;
                    case Abilities.Heal:
                        AudioPlayer.PlaySound("Heal", this);

                        HealingLight lifeUp = new HealingLight(BattleScene, Position - new Vector2(0, 50), this);

                        break;
                    case Abilities.Leap:
                        AudioPlayer.PlaySound("Leap", this);

                        LeapFlame leapFlame = new LeapFlame(BattleScene, Position, this);
                        // The flame's scale is (Strength + Agility) / 20, which is 1 at base
                        // stats, and its damage scales with it.
                        leapFlame.Scale = new Vector2((Strength + Agility) / 20f);
                        leapFlame.Damage *= leapFlame.Scale.X;

                        Position -= new Vector2(0, 1);

                        float direction = HelpFunctions.ToZeroToTwoPiFormat(weapon.AimDirection);

                        // On the ground, an aim inside (π/2 - 0.3, π) or [π, 1.5π + 0.3) is moved
                        // to the edge of that band away from π. A 25-unit impulse in that
                        // direction is then added.
                        if (OnGround)
                        {
                            if (direction > MathHelper.PiOver2 - 0.3f && direction < MathHelper.Pi)
                            {
                                direction = MathHelper.PiOver2 - 0.3f;
                            }
                            else if (direction < MathHelper.Pi * 1.5f + 0.3f && direction >= MathHelper.Pi)
                            {
                                direction = MathHelper.Pi * 1.5f + 0.3f;
                            }
                        }

                        SpeedVector += HelpFunctions.MoveTowards(Vector2.Zero, direction, 25);

                        // Invulnerable is only set here. This method does not clear it.
                        Invulnerable = true;

                        abilityInUse = true;

                        break;
                    case Abilities.Whirlwind:
                        attacking = true;
                        AudioPlayer.PlaySound("Whirlwind", this);

                        // Speed is 2.5 times melee speed, and the number of turns is 4 + Agility/4
                        // with integer division. At melee speed 0.175 and agility 10 that is 6
                        // turns of 14.4 ticks, so the hit list clears every 13 ticks and the
                        // attack stops after 85.
                        weaponSpeed = MeleeSpeed * 2.5f;

                        int times = 4 + Agility / 4;
                        
                        cooldown = 10;
                        weapon.Damage = meleeDamage * 2;
                        Weapon.ClearHitList();
                        weapon.ClearHitListTimer.Loop = true;
                        weapon.ClearHitListTimer.Start((int)Math.Max(2, MathHelper.TwoPi / weaponSpeed) - 1);
                        stopAttackingTimer.Start((int)Math.Max(2, MathHelper.TwoPi / weaponSpeed * times) - 1);

                        abilityInUse = true;

                        break;
                    case Abilities.Fireball:
                        // Raises the weapon toward π/2 and leaves the rest of the cast to the
                        // weapon's flag. ChainLighting, Lighting and LightFantastic follow the
                        // same pattern.
                        weapon.ExtraAngleGoto = MathHelper.PiOver2;

                        weapon.Fireball = true;
                        weapon.AbilityInUse = true;

                        abilityInUse = true;

                        break;
                    case Abilities.Lighting:
                        weapon.ExtraAngleGoto = MathHelper.PiOver2;

                        weapon.Lighting = true;
                        weapon.AbilityInUse = true;

                        abilityInUse = true;
                        break;
                    case Abilities.SummonBrightlings:
                        AudioPlayer.PlaySound("BrightlingSummon", this);
                        // The count is 5 scaled by spell damage and rounded. Perception gains 50,
                        // and each brightling carries an equal share of it. Random.Next(200)
                        // returns 0 to 199, so brightlings spawn between 200 and 1 pixels up and
                        // left of the player.
                        int amount = (int)Math.Round(5 * SpellDamageFactor);
                        perception += 50;

                        for (int t = 0; t < amount; t++)
                        {
                            Brightling brightling = new Brightling(BattleScene, Position + new Vector2(-200 + GameEngine.Random.Next(200), -200 + GameEngine.Random.Next(200)), this);
                            brightling.ExistTime = 700 + GameEngine.Random.Next(200);
                            brightling.PerceptionValue = (50f / amount);
                            brightling.LightStrength *= SpellDamageFactor;

                            if (GameEngine.Players > 1) { brightling.Blending = Color.Lerp(Color.White, GameEngine.GetColor(Index), 0.5f); }
                            else { brightling.Blending = Color.Yellow; }
                        }

                        break;
                    case Abilities.LightingShield:
                        AudioPlayer.PlaySound("LightingShield", this);

                        // Existing shields of this player are expired first. Then two rings of
                        // round(6 × SpellDamageFactor) shields are made: the inner ring at 100
                        // pixels turning +0.1, the outer at 125 turning -0.075. At factor 1 that
                        // is 6 shields per ring, 60 degrees apart.
                        foreach (LightingShield shield in BattleScene.GetEntities<LightingShield>())
                        {
                            if (shield.Player == this)
                            {
                                shield.ExistTime = 0;
                            }
                        }

                        int counter = (int)Math.Round(6 * SpellDamageFactor);

                        for (int t = 0; t < counter; t++)
                        {
                            LightingShield lightingShield = new LightingShield(BattleScene, Position, this);
                            lightingShield.RotationAngle = (MathHelper.TwoPi / counter) * t;
                            lightingShield.AngleChange = 0.1f;
                            lightingShield.Distance = 100;
                            lightingShield.ExistTime = 900;
                        }

                        for (int t = 0; t < counter; t++)
                        {
                            LightingShield lightingShield = new LightingShield(BattleScene, Position, this);
                            lightingShield.RotationAngle = (MathHelper.TwoPi / counter) * t;
                            lightingShield.AngleChange = -0.075f;
                            lightingShield.Distance = 125;
                            lightingShield.ExistTime = 850;
                        }

                        break;
                    case Abilities.ChainLighting:
                        weapon.ExtraAngleGoto = MathHelper.PiOver2;

                        weapon.ChainLighting = true;
                        weapon.AbilityInUse = true;

                        abilityInUse = true;

                        break;
                    case Abilities.LightFantastic:
                        weapon.ExtraAngleGoto = MathHelper.PiOver2;

                        weapon.LightFantastic = true;
                        weapon.AbilityInUse = true;

                        abilityInUse = true;
                        break;
                    default:
                        break;
                }

                // LightFantastic costs no mana here. Every other cast also adds its cost to the
                // player's ManaUsed record.
                if (ability != Abilities.LightFantastic)
                {
                    mana -= GameEngine.GetAbility(ability).ManaCost;
                    GameEngine.GetPlayerInfo(Index).ManaUsed += GameEngine.GetAbility(ability).ManaCost;
                }

                // Casting throws away any weapon charge built up so far.
                weaponCharge = 0;
            }
            else
            {
                AudioPlayer.PlaySound("AbilityFail");
            }

            ManaBarAlpha = 1;
        }

        private void NextAbility()
        {
            this.Ability = CheckNextAbility(this.Ability);
        }

        private void LastAbility()
        {
            this.Ability = CheckLastAbility(this.Ability);
        }

        /// <summary>
        /// Refreshes the two neighbours on each side of the current ability that the ability menu
        /// shows.
        /// </summary>
        private void UpdateAbilityList()
        {
            this.AbilityLast = CheckLastAbility(this.Ability);
            this.AbilitySecondLast = CheckLastAbility(abilityLast);
            this.AbilityNext = CheckNextAbility(this.Ability);
            this.AbilitySecondNext = CheckNextAbility(abilityNext);
        }

        /// <summary>
        /// Searches upward from the ability after at, then wraps around from 1, skipping None at 0,
        /// back to at itself. So at is returned when it is the only eligible ability, and None when
        /// no ability qualifies.
        /// </summary>
        public Abilities CheckNextAbility(Abilities at)
        {
            for (int t = (int)at + 1; t < GameEngine.ABILITIES_COUNT; t++)
            {
                if (MeetRequirements((Abilities)t))
                {
                    return (Abilities)t;
                }
            }

            for (int t = 1; t < (int)at + 1; t++)
            {
                if (MeetRequirements((Abilities)t))
                {
                    return (Abilities)t;
                }
            }

            return Abilities.None;
        }

        /// <summary>
        /// Mirror of CheckNextAbility: searches downward from at - 1 to 1, then from the top down
        /// to at itself.
        /// </summary>
        public Abilities CheckLastAbility(Abilities at)
        {
            for (int t = (int)at - 1; t > (int)Abilities.None; t--)
            {
                if (MeetRequirements((Abilities)t))
                {
                    return (Abilities)t;
                }
            }

            for (int t = GameEngine.ABILITIES_COUNT - 1; t > (int)at - 1; t--)
            {
                if (MeetRequirements((Abilities)t))
                {
                    return (Abilities)t;
                }
            }

            return Abilities.None;
        }

        /// <summary>
        /// True only when strength, agility and intelligence each reach the ability's requirement.
        /// </summary>
        public bool MeetRequirements(Abilities ability)
        {
            return !(strength < GameEngine.GetAbility(ability).StrengthRequirement ||
                agility < GameEngine.GetAbility(ability).AgilityRequirement ||
                intelligence < GameEngine.GetAbility(ability).IntelligenceRequirement);
        }

        /// <summary>
        /// Used by the constructor to equip a weapon. It uses its own stat table and, unlike the
        /// WeaponImage setter, does not touch SpellCastSpeedFactor. The weight and melee factor are
        /// removed before the stats change and applied again afterwards.
        /// </summary>
        private void SetWeapon(int index)
        {
            weight -= weapon.Weight;
            meleeSpeed /= meleeSpeedFactorLast;

            switch (index)
            {
                case 0:
                    weapon.DamageMultiplier = 1;
                    weapon.Length = 70;
                    weapon.Weight = 0;
                    break;
                case 1:
                    weapon.DamageMultiplier = 1.25f;
                    weapon.Length = 95;
                    weapon.Weight = 5;
                    break;
                case 2:
                    weapon.DamageMultiplier = 2f;
                    weapon.Length = 110;
                    weapon.Weight = 25;
                    break;
                case 3:
                    weapon.DamageMultiplier = 2.25f;
                    weapon.Length = 135;
                    weapon.Weight = 10;
                    break;
                case 4:
                    weapon.DamageMultiplier = 3f;
                    weapon.Length = 130;
                    weapon.Weight = 20;
                    break;
                case 5:
                    weapon.DamageMultiplier = 4.5f;
                    weapon.Length = 150;
                    weapon.Weight = 35;
                    break;
            }

            weaponImage = index;
            weapon.FrameIndex = index;

            weight += weapon.Weight;

            meleeSpeedFactorLast = 1 - MeleeSpeedChange();
            meleeSpeed *= meleeSpeedFactorLast;
        }

        public override void OnTimerSignal(Timer timer)
        {
            // Ends the swing or whirlwind: attacking, charge, glow and the looping hit-list clear
            // are all reset, and the player may use abilities again.
            if (timer == stopAttackingTimer)
            {
                attacking = false;
                weaponCharge = 0;
                WeaponGlow = 0;

                weapon.ClearHitListTimer.Stop();
                weapon.ClearHitListTimer.Loop = false;

                AbilityInUse = false;
            }
            else if (timer == resetDepthTimer)
            {
                DepthValue = startDepthValue;
            }
            else if (timer == castleDepthAdaptTimer)
            {
                // Fires two ticks after a castle top is touched, once the player no longer
                // overlaps one. If the player is more than 400 above it and between 25 and 475 to
                // the right of its X, depth is set one above the castle's depth; otherwise one
                // below.
                if (Scene.CollisionPoint(Position, typeof(CastleTop)) == null)
                {
                    if (Position.Y < lastCastleTop.Position.Y - 400 && Position.X > lastCastleTop.Position.X + 25 && Position.X < lastCastleTop.Position.X + 475)
                    {
                        DepthValue = lastCastleTop.DepthValue + 1;
                    }
                    else 
                    {
                        DepthValue = lastCastleTop.DepthValue - 1;
                    }
                }
            }
            else if (timer == lifeBlinkingTimer)
            {
                // Blinks only while life is below 25, and stops blinking as soon as life recovers.
                if (life < 25)
                {
                    lifeBlink = !lifeBlink;
                }
                else
                {
                    lifeBlink = false;
                }
            }

            base.OnTimerSignal(timer);
        }

        public void Collide(CastleTop other)
        {
            // Remembers the castle top and restarts the two-tick depth check, so touching it on
            // every update keeps putting the check off.
            lastCastleTop = other;

            castleDepthAdaptTimer.Start(2);
        }

        public void Collide(Stair other)
        {
            // Falling onto a stair from a greater depth drops the player to one below the stair's
            // depth.
            if (DepthValue > other.DepthValue && !onGround && SpeedVector.Y > 0)
            {
                DepthValue = other.DepthValue - 1;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if (GameEngine.Players != 1)
            {
                Color nameColor = Color.Lerp(Blending, Color.Black, 0.5f);
                // The name's alpha is 128 × (Alpha - abilityMenuAlpha), so the name fades out
                // while the ability menu is shown.
                nameColor.A = (byte)Math.Max(0f, 128f * (Alpha - abilityMenuAlpha));

                SpriteFont nameFont = Game.Content.Load<SpriteFont>("Fonts/Name");
                SpriteBatch.DrawString(nameFont, GameEngine.GetPlayerInfo(Index).Name, new Vector2(Position.X - nameFont.MeasureString(GameEngine.GetPlayerInfo(Index).Name).X / 2, Position.Y - 175), nameColor, 0, Vector2.Zero, 1, SpriteEffects.None, Depth);
            }

            // +1 for an unflipped sprite and -1 for a flipped one. It mirrors offsets and
            // rotations for each body part.
            int effect = 1 - (int)SpriteEffect * 2;

            float rotation = MathHelper.PiOver2 + bodyAngle * -effect;
            // The mana glow's opacity term (Intelligence/10 × 1.5 - 1.5) is 0 at 10 intelligence
            // and 1.5 at 20. It is multiplied by the fading pulse and the fraction of mana left,
            // and the scale follows manaGlowChange.
            SpriteBatch.Draw(manaGlowSprite.Texture, Position, null, new Color(1, 1, 1, (Intelligence / 10f * 1.5f - 1.5f) * (1 - manaGlowChange) * (mana / manaMax) * Alpha), 0, manaGlowSprite.GetOrigin(SpriteEffect), Alpha * manaGlowChange, SpriteEffect, Depth);
            // Body parts are layered by tiny decreasing depth offsets. Both cape layers use the
            // head image's frame.
            SpriteBatch.Draw(capeBackgroundSprite.Texture, new Vector2(Position.X, Position.Y - 45), capeBackgroundSprite.GetSourceRectangle(headImage), Blending, bodyAngle * effect, capeBackgroundSprite.GetOrigin(SpriteEffect), Vector2.One, SpriteEffect, Depth - 0.0000001f);

            // Arms hang on a 20-pixel circle around the shoulder that turns with the body lean.
            // The back arm is offset by 3 pixels and angled an extra 0.225.
            SpriteBatch.Draw(armSprite.Texture, new Vector2(Position.X - 3 * effect + (float)Math.Cos(rotation) * 20, Position.Y - 55 - (float)Math.Sin(rotation) * 20), armSprite.GetSourceRectangle(armImage), Blending, (-armAngle + 0.225f) * effect, armSprite.GetOrigin(SpriteEffect), Vector2.One, SpriteEffect, Depth - 0.0000002f);
            SpriteBatch.Draw(legSprite.Texture, new Vector2(Position.X - 5 * effect, Position.Y - 45), legSprite.GetSourceRectangle(feetImage), Blending, legAngle * effect, legSprite.GetOrigin(SpriteEffect), Vector2.One, SpriteEffect, Depth - 0.0000003f);
            SpriteBatch.Draw(legSprite.Texture, new Vector2(Position.X + 5 * effect, Position.Y - 40), legSprite.GetSourceRectangle(feetImage), Blending, legAngle * effect * legAngleSecondMultiplier, legSprite.GetOrigin(SpriteEffect), Vector2.One, SpriteEffect, Depth - 0.0000004f);
            SpriteBatch.Draw(bodySprite.Texture, new Vector2(Position.X, Position.Y - 45), bodySprite.GetSourceRectangle(bodyImage), Blending, bodyAngle * effect, bodySprite.GetOrigin(SpriteEffect), Vector2.One, SpriteEffect, Depth - 0.0000005f);
            SpriteBatch.Draw(capeSprite.Texture, new Vector2(Position.X, Position.Y - 45), capeSprite.GetSourceRectangle(headImage), Blending, bodyAngle * effect, capeSprite.GetOrigin(SpriteEffect), Vector2.One, SpriteEffect, Depth - 0.0000006f);
            SpriteBatch.Draw(armSprite.Texture, new Vector2(Position.X + (float)Math.Cos(rotation) * 20, Position.Y - 50 - (float)Math.Sin(rotation) * 20), armSprite.GetSourceRectangle(armImage), Blending, -armAngle * effect, armSprite.GetOrigin(SpriteEffect), Vector2.One, SpriteEffect, Depth - 0.0000009f);

            // The current ability's icon is drawn above the head at scale 1.25, with the menu
            // alpha.
            DrawAbility(Ability, new Vector2(Position.X, Position.Y - 190), 1.25f, abilityMenuAlpha * Alpha, Depth - 0.000001f);
        }

        private void DrawAbility(Abilities ability, Vector2 position, float scale, float alpha, float depth)
        {
            // Frame 0 is the icon backdrop and frame ability + 1 is the icon itself, so the
            // sprite's frames follow the Abilities order shifted by one.
            SpriteBatch.Draw(abilityImages.Texture, position, abilityImages.GetSourceRectangle(0), new Color(1, 1, 1, alpha), 0, abilityImages.GetOrigin(SpriteEffects.None), Vector2.One * scale, SpriteEffects.None, depth);
            SpriteBatch.Draw(abilityImages.Texture, position, abilityImages.GetSourceRectangle((int)ability + 1), new Color(1, 1, 1, alpha), 0, abilityImages.GetOrigin(SpriteEffects.None), Vector2.One * scale, SpriteEffects.None, depth - 0.0000001f);

            Vector2 nameSize = abilityTextFont.MeasureString(GameEngine.GetAbility(ability).Name);

            // The text background is stretched horizontally to (name width + 20) / 14 and
            // vertically to the text height over the frame height. It sits just below the icon's
            // centre.
            SpriteBatch.Draw(abilityTextBackground.Texture, position + new Vector2(0, 8), abilityTextBackground.GetSourceRectangle(0), new Color(1, 1, 1, alpha), 0, abilityTextBackground.GetOrigin(SpriteEffects.None), new Vector2((20 + nameSize.X) / 14, nameSize.Y / abilityTextBackground.FrameHeight), SpriteEffects.None, depth);
            SpriteBatch.DrawString(abilityTextFont, GameEngine.GetAbility(ability).Name, position + new Vector2(-nameSize.X / 2, 10), new Color(0, 0, 0, alpha), 0, Vector2.Zero, Vector2.One, SpriteEffects.None, depth - 0.0000001f);
        }
    }
}
