/*
 * Gives every projectile and weapon hit its lifetime and its collision rules against enemies.
 * Update fades the object out once it has existed ExistTime frames and counts its hit cooldown
 * down to zero. Collide(Enemy) handles hits in this order: the hitList filter, the Turtlo shield,
 * the Attack and Cooldown gates, then damage, pushback, sound and whether the bullet survives.
 * Subclasses set the protected flags in their constructors and override TouchingEnemy and
 * OnCooldownReset. hitList exists only once MultipleTargets and HitTargetOnce are both true.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using TheDefender2.GameData;
using TheDefender2.Scenes;
using TheDefender2.Tiles.Bullets;
using TheDefender2.Tiles.EnemyObjects;

namespace TheDefender2.Tiles
{
	public abstract class Bullet : BrightnessObject
	{
		private Player player;
		public Player Player
		{
			get
			{
				return player;
			}
			private set
			{
				player = value;
			}
		}
		private float damage;
		public float Damage
		{
			get
			{
				return damage;
			}
			set
			{
				damage = value;
			}
		}
		private float pushback;
		public float Pushback
		{
			get
			{
				return pushback;
			}
			set
			{
				pushback = value;
			}
		}
		private string hitSound = "ArrowHit";
		protected string HitSound
		{
			get
			{
				return hitSound;
			}
			set
			{
				hitSound = value;
			}
		}
		private bool attack = true;
		public bool Attack
		{
			get
			{
				return attack;
			}
			protected set
			{
				attack = value;
			}
		}
		private bool stopAttackOnHit;
		protected bool StopAttackOnHit
		{
			get
			{
				return stopAttackOnHit;
			}
			set
			{
				stopAttackOnHit = value;
			}
		}
		private float damageMultiplier = 1;
		public float DamageMultiplier
		{
			get
			{
				return damageMultiplier;
			}
			set
			{
				damageMultiplier = value;
			}
		}
		private bool multipleTargets;
		protected bool MultipleTargets
		{
			get
			{
				return multipleTargets;
			}
			set
			{
				multipleTargets = value;

				// Either setter can complete the pair, so constructors may set the two flags in
				// any order; once created, the set is not removed if a flag later turns false.
				if(MultipleTargets && HitTargetOnce)
				{
					hitList = new HashSet<Tile>();
				}
			}
		}

		public void ClearHitList()
		{
			hitList.Clear();
		}

		/// <summary>
		/// Enemies already hit by a multi-target bullet; stays null unless both MultipleTargets and
		/// HitTargetOnce have been set true.
		/// </summary>
		protected HashSet<Tile> hitList;
		/// <summary>
		/// Hits left before a multi-target bullet destroys itself; Collide decrements it per hit
		/// and destroys at exactly zero, so a Brightling set to 6 dies on its sixth hit.
		/// </summary>
		protected int targets;
		private int cooldown;
		public int Cooldown
		{
			get
			{
				return cooldown;
			}
			set
			{
				cooldown = value;
			}
		}
		private int cooldownTime;
		public int CooldownTime
		{
			get
			{
				return cooldownTime;
			}
			set
			{
				cooldownTime = value;
			}
		}
		private bool hitTargetOnce = true;
		protected bool HitTargetOnce
		{
			get
			{
				return hitTargetOnce;
			}
			set
			{
				hitTargetOnce = value;

				if(MultipleTargets && HitTargetOnce)
				{
					hitList = new HashSet<Tile>();
				}
			}
		}
		/// <summary>
		/// With the default true, the first damaging hit destroys the bullet.
		/// </summary>
		protected bool destroyOnHit = true;
		/// <summary>
		/// Frames before fading starts; a negative value disables fading entirely.
		/// </summary>
		private int existTime = 100;
		public int ExistTime
		{
			get
			{
				return existTime;
			}
			set
			{
				existTime = value;
				// Restarts the count, so assigning ExistTime = 0 makes fading begin on the next
				// Update.
				fadeTimer = 0f;
			}
		}
		private float fadeTimer;
		private bool unitBullet;
		public bool UnitBullet
		{
			get
			{
				return unitBullet;
			}
			set
			{
				unitBullet = value;
			}
		}

		private bool badVersusBoss;
		public bool BadVersusBoss
		{
			get
			{
				return badVersusBoss;
			}
			set
			{
				badVersusBoss = value;
			}
		}

		public Bullet(BattleScene scene, Vector2 position, Player player)
			: base(scene, position)
		{
			this.Player = player;
		}
		public override void Update(GameTime gameTime)
		{
			// Counted per Update call; once past ExistTime, Alpha drops 0.1 a frame, so an Alpha
			// of 1 reaches 0 ten frames later.
			fadeTimer++;

			if (fadeTimer >= ExistTime && ExistTime >= 0)
			{
				Alpha -= 0.1f;

				if (Alpha <= 0 || this is ChainLighting)
				{
					Destroy();
				}
			}

			// OnCooldownReset fires once, on the frame the countdown reaches zero.
			if (Cooldown > 0)
			{
				Cooldown -= 1;

				if (Cooldown <= 0)
				{
					OnCooldownReset();
				}
			}

			base.Update(gameTime);
		}
		protected virtual void OnCooldownReset()
		{
		}
		public virtual void Collide(Enemy other)
		{
			// An enemy already in hitList is skipped before any shield or damage handling.
			if (hitList != null && hitList.Contains(other))
			{
				return;
			}

			#region Turtlo shield
			bool turtloShielded = other is Turtlo && ((Turtlo)other).Shielded;

			if (turtloShielded)
			{
				if(this is Weapon)
				{
					Weapon w = (Weapon)this;

					if (Attack)
					{
						// A weapon cracks the shield only with WeaponGlow of at least 0.25 or
						// while its ClearHitListTimer loops; the cracking hit itself deals no
						// damage.
						if (w.Player.WeaponGlow >= .25f || w.ClearHitListTimer.Loop)
						{
							((Turtlo)other).Crack();

							//when a turtlo is cracked, all lighting attacks can again hit it
							foreach (Bullet bullet in Scene.GetEntities(typeof(Bullet)).Where(x => x is Lighting || x is ChainLighting || x is LightingShield))
							{
								bullet.hitList.Remove(other);
							}

							return;
						}
						else
						{
							// A weak weapon strike on a shield cancels the player's attack and
							// resets the glow.
							w.Player.Attacking = false;
							w.Player.WeaponGlow = 0f;
							Immune(other);
							return;
						}
					}
				}
				else if(this is Lighting || this is ChainLighting || this is LightingShield)
				{
					// Lightning bullets are blocked by the shield; any other bullet type falls
					// through and damages normally.
					Immune(other);
					return;
				}
			}
			#endregion

			// After a hit the cooldown is set to CooldownTime, so with 15 a bullet damages at most
			// once every 15 frames.
			if (Attack && Cooldown == 0)
			{
				if (!other.Invulnerable)
				{
					TouchingEnemy(other);

					if (this is Weapon)
					{
						// StartMovingTimer's signal sets Move back to true in Enemy.OnTimerSignal,
						// so the stun lasts 15 frames.
						if (other.Move && other.StopMoveWhenAttacked)
						{
							other.Move = false;
							other.StartMovingTimer.Start(15);
						}
					}

					cooldown = cooldownTime;
					targets -= 1;
					// Enemy.Kill reads this to credit the kill to the bullet's Player.
					other.LastHitBullet = this;

					float damageDealt = Damage * DamageMultiplier;
					if (UnitBullet)
					{
						// Players must be at least 1 because of the index; with 2 players the
						// damage is multiplied by ENEMY_LIFE_PERCENT[1] / 2 and then by the
						// enemy's UnitDamageFactor.
						damageDealt *= (Balance.ENEMY_LIFE_PERCENT[GameEngine.Players - 1] / (float)GameEngine.Players) * other.UnitDamageFactor;
					}
					if (BadVersusBoss && other is Boss)
					{
						// Applied after unit scaling; for example 20 damage becomes about 6.67
						// against a Boss.
						damageDealt /= 3;
					}

					other.TakeDamage(damageDealt);

					if (other.PushbackPossible)
					{
						// Weapons knock the enemy directly away from the hit point; other bullets
						// push it along their own travel direction.
						if (this is Weapon)
						{
							other.Direction = HelpFunctions.Angle(Position, other.Position);
						}
						else
						{
							other.Direction = Direction;
						}
						other.Speed = Pushback;
					}

					AudioPlayer.PlaySound(HitSound, this);

					// Only a multi-target bullet without StopAttackOnHit keeps attacking after a
					// hit.
					Attack = (MultipleTargets && !StopAttackOnHit);

					if (destroyOnHit || (MultipleTargets && targets == 0))
					{
						Destroy();
					}

					// Runs even after Destroy, so the enemy is recorded in the same frame.
					if(MultipleTargets && HitTargetOnce)
					{
						hitList.Add(other);
					}
				}
			}
		}
		/// <summary>
		/// Plays the block sound and shows a yellow "Immune" marker. Adding the enemy to hitList
		/// makes later contacts with this bullet return early.
		/// </summary>
		private void Immune(Enemy other)
		{
			AudioPlayer.PlaySound("Block", other);

			Floating floating = BattleScene.CreateFloating(other.Position);
			floating.Sprite = SpriteLibrary.Get("Immune");
			floating.Blending = Color.Yellow;
			floating.GotoScale = .25f;
			
			hitList.Add(other);
		}
		protected virtual void TouchingEnemy(Enemy other)
		{
		}
	}
}
