/*
 * Implements the shared behaviour of every enemy. Each enemy steers toward the nearest player,
 * deals contact damage on a cooldown, takes hits with a short invulnerable window and drops
 * particles, money and kill statistics on death. Four timers drive it through OnTimerSignal: a
 * looping retarget every updateGotoDelay frames, an animation resume after an attack, a movement
 * resume after a weapon stun and the end of invulnerability. Initialize must run after the
 * subclass has set Life and Damage, because it scales both by player count, boss status and
 * difficulty.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheDefender2.GameData;
using TheDefender2.Scenes;
using TheDefender2.Tiles.EnemyObjects;

namespace TheDefender2.Tiles
{
	public abstract class Enemy : BrightnessObject
	{
		public const float GOLD_DROP_CHANCE = 1f / 3f;

		private float life = 1337f;
		private float lifeMax = 1f;
		private bool invulnerable = true;
		private int cooldownTime = 30;
		protected float lastHitDamage;
		private Bullet lastHitBullet;
		private float damage = 1f;
		private bool variableSize = true;
		private bool pushbackPossible = true;
		private bool stopMoveWhenAttacked = true;
		/// <summary>
		/// Set in Initialize to LifeMax / 5 and used by Kill as extra particle speed.
		/// </summary>
		protected float deathExplosionSpeed;
		/// <summary>
		/// Frames until the next contact attack; while above zero the animation also stays frozen
		/// on the attack frame.
		/// </summary>
		protected int cooldown;
		protected bool moveTowardTarget = true; //can currently only move towards the player
		private int worth = 10;
		private float unitDamageFactor = 1f;
		private bool countsAsKill = true;
		private bool attackPossible = true;
		private float weight;
		private bool alwaysDropMoney;
		protected bool dropConstantMoney;
		protected string hurtSound = "GhostHurt";
		protected string deathSound = "GhostDie";
		protected string attackSound = "GhostAttack";

		private float moveSpeed = 1f;
		/// <summary>
		/// -1 marks "not yet recorded", so only the first randomized MoveSpeed is kept.
		/// </summary>
		protected float moveSpeedStart = -1f;
		private bool move = true;
		protected Vector2 gotoPosition = Vector2.Zero;
		private bool bossPart;
		private float gotoAngle;
		private bool lockedAngle;
		protected bool moveTowardsImageAngle = true;
		private bool goTowardsGotoAngle = true;
		/// <summary>
		/// Maximum turn per frame in radians, about 5 degrees.
		/// </summary>
		protected float gotoAngleSpeed = 0.087f;
		private bool snapImageAngle = true;
		/// <summary>
		/// Random per enemy within plus or minus 25 on each axis, so a group spreads around the
		/// player instead of stacking.
		/// </summary>
		protected Vector2 targetOffset = Vector2.Zero;
		protected bool updateGotoPoint = true;
		protected int updateGotoDelay = 10;
		/// <summary>
		/// Frames 0 to MovementImages - 1 form the walk cycle; frame MovementImages is shown during
		/// an attack.
		/// </summary>
		private int movementImages = 2;
		protected bool stopMovementImagesWhenNotMoving = true;
		protected bool goThroughMovementImages = true;
		private float frameSpeedStart;
		protected int afterAttackImage;
		protected bool changeScaleY = true;
		protected bool cannotCrossGround = true;
		protected float gotoDirectionRad;

		protected Timer updateGotoTimer;
		protected Timer startAnimationTimer;
		private Timer startMovingTimer;
		protected Timer turnVulnerableTimer;

		public float Life
		{
			get
			{
				return life;
			}
			set
			{
				life = value;

				// Raising Life above the maximum lifts LifeMax with it, so the Life
				// multiplications in Initialize also raise the maximum; for example Life 150 with
				// LifeMax 100 makes LifeMax 150.
				if (Life > lifeMax)
				{
					LifeMax = Life;
				}
			}
		}
		public float LifeMax
		{
			get
			{
				return lifeMax;
			}
			set
			{
				lifeMax = value;

				// Lowering the maximum clamps Life down; the recursion stops because the values
				// are then equal.
				if (Life > LifeMax)
				{
					Life = LifeMax;
				}
			}
		}
		public Bullet LastHitBullet
		{
			get
			{
				return lastHitBullet;
			}
			set
			{
				lastHitBullet = value;
			}
		}
		public bool Invulnerable
		{
			get
			{
				return invulnerable;
			}
			set
			{
				invulnerable = value;
			}
		}
		public int CooldownTime
		{
			get
			{
				return cooldownTime;
			}
			protected set
			{
				cooldownTime = value;
			}
		}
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
        public float Weight
        {
            get
            {
                return weight;
            }
            protected set
            {
                weight = value;
                // Heavier enemies get more friction; for example Weight 50 gives Friction 0.5.
                Friction = Weight / 100f;
            }
        }
        public bool VariableSize
        {
            get
            {
                return variableSize;
            }
            set
            {
                variableSize = value;
            }
        }
        public bool PushbackPossible
        {
            get
            {
                return pushbackPossible;
            }
            set
            {
                pushbackPossible = value;
            }
        }
        public bool StopMoveWhenAttacked
        {
            get
            {
                return stopMoveWhenAttacked;
            }
            set
            {
                stopMoveWhenAttacked = value;
            }
        }
		public int Worth
		{
			get
			{
				return worth;
			}
			set
			{
				worth = value;
			}
		}
		public float UnitDamageFactor
		{
			get
			{
				return unitDamageFactor;
			}
			set
			{
				unitDamageFactor = value;
			}
		}
		public bool CountsAsKill
		{
			get
			{
				return countsAsKill;
			}
			set
			{
				countsAsKill = value;
			}
		}
		public bool AttackPossible
		{
			get
			{
				return attackPossible;
			}
			set
			{
				attackPossible = value;
			}
		}
		public bool BossPart
		{
			get
			{
				return bossPart;
			}
			set
			{
				bossPart = value;
			}
		}
		public float MoveSpeed
		{
			get
			{
				return moveSpeed;
			}
			set
			{
				moveSpeed = value;

				//bosses are controlled precisely
				if (!(this is Boss))
				{
					// Non-bosses get a random factor between 0.75 and 1.25, so MoveSpeed 2 becomes
					// a value from 1.5 to 2.5.
					moveSpeed *= .75f + ((float)GameEngine.Random.NextDouble() * .5f);
				}
				
                if (moveSpeedStart == -1f)
                {
                    moveSpeedStart = moveSpeed;
                }
			}
		}
        public bool Move
        {
            get
            {
                return move;
            }
            set
            {
                move = value;
            }
        }
        public float GotoAngle
        {
            get
            {
                return gotoAngle;
            }
            set
            {
                gotoAngle = value;
            }
        }
        public bool LockedAngle
        {
            get
            {
                return lockedAngle;
            }
            set
            {
                lockedAngle = value;
            }
        }
        public bool GoTowardsGotoAngle
        {
            get
            {
                return goTowardsGotoAngle;
            }
            set
            {
                goTowardsGotoAngle = value;
            }
        }
		public bool SnapImageAngle
		{
			get
			{
				return snapImageAngle;
			}
			set
			{
				snapImageAngle = value;
			}
		}
        protected int MovementImages
        {
            get
            {
                return movementImages;
            }
            set
            {
                movementImages = value;
            }
        }
        private float FrameSpeedStart
        {
            get
            {
                return frameSpeedStart;
            }
            set
            {
                frameSpeedStart = value;
            }
        }
        public Timer StartMovingTimer
        {
            get
            {
                return startMovingTimer;
            }
            private set
            {
                startMovingTimer = value;
            }
        }

		public Enemy(BattleScene scene, Vector2 position, Enemies type)
			: base(scene, position)
		{
			FrameSpeed = .05f;
			FrameSpeedStart = FrameSpeed;
			// Shifts the draw depth by -1, 0 or +1 so overlapping enemies don't all share one
			// layer.
			DepthValue += -1 + GameEngine.Random.Next(3);

			this.updateGotoTimer = new Timer(this, this);
			this.updateGotoTimer.Loop = true;
			// Starts with the default delay of 10; a delay changed later by a subclass takes
			// effect when OnTimerSignal rewrites AlarmTime.
			this.updateGotoTimer.Start(this.updateGotoDelay);

			this.worth = GameEngine.GetEnemy(type).GoldDrop;
			this.alwaysDropMoney = GameEngine.GetEnemy(type).AlwaysDropMoney;

			this.targetOffset = new Vector2(25 - GameEngine.Random.Next(50), 25 - GameEngine.Random.Next(50));

			Invulnerable = false;

			this.startAnimationTimer = new Timer(this, this);
			this.startMovingTimer = new Timer(this, this);
			this.turnVulnerableTimer = new Timer(this, this);
		}
		protected void UpdateGoto()
		{
			// Aims 50 units above the nearest player, shifted by targetOffset.
			Player target = ((Player)Scene.Nearest(Position, typeof(Player)));

			if (target != null)
			{
				gotoPosition = new Vector2(target.Position.X + targetOffset.X, target.Position.Y - 50 + targetOffset.Y);
				gotoAngle = HelpFunctions.Angle(Position, gotoPosition);

                // When the target is more than 2.62 radians (about 150 degrees) from the facing,
                // the image flips by pi at once instead of turning slowly. gotoAngle is a quarter
                // turn ahead of the image Angle.
                if (HelpFunctions.DistanceBetweenAngles(gotoAngle, Angle + MathHelper.PiOver2) > 2.62f && SnapImageAngle && GoTowardsGotoAngle)
				{
					Angle = HelpFunctions.ToZeroToTwoPiFormat(Angle - MathHelper.Pi);
				}
			}
			else
			{
                // With no player left, the enemy heads for the right edge if unflipped and the
                // left edge if flipped.
                if (SpriteEffect == SpriteEffects.None)
				{
					gotoPosition = new Vector2(Scene.Width, Position.Y);
					gotoAngle = MathHelper.PiOver2;
				}
				else
				{
					gotoPosition = new Vector2(0, Position.Y);
					gotoAngle = 3 * MathHelper.PiOver2;
				}
			}
		}
		public override void Update(GameTime gameTime)
		{
			if (cooldown > 0)
			{
				cooldown--;
			}

			// Turns the image at most gotoAngleSpeed per frame toward gotoAngle - pi/2; within one
			// step it snaps and reports LockedAngle.
			if (Math.Abs(Angle - HelpFunctions.ToZeroToTwoPiFormat(gotoAngle - MathHelper.PiOver2)) > gotoAngleSpeed && GoTowardsGotoAngle)
			{
				Angle = HelpFunctions.PointAngleTowardsAngle(Angle, gotoAngle - MathHelper.PiOver2, gotoAngleSpeed);

				LockedAngle = false;
			}
			else
			{
				if(GoTowardsGotoAngle)
				{
					Angle = HelpFunctions.ToZeroToTwoPiFormat(gotoAngle - MathHelper.PiOver2);
				}

				LockedAngle = true;
			}
			if (Move && moveTowardTarget)
			{
				if (moveTowardsImageAngle)
				{
					gotoDirectionRad = Angle + MathHelper.PiOver2;
				}
				else
				{
					gotoDirectionRad = gotoAngle;
				}

				// This equals (sin d, -cos d) times moveSpeed, so d = 0 moves up and d = pi/2
				// moves right; for example speed 1 at pi/2 gives (1, 0).
				Position += new Vector2((float)Math.Cos(MathHelper.PiOver2 - gotoDirectionRad) * moveSpeed
					, -(float)Math.Sin(MathHelper.PiOver2 - gotoDirectionRad) * moveSpeed);
			}

			if (cannotCrossGround)
			{
				// Keeps the enemy at least 40 units above ground level.
				Position = new Vector2(Position.X, Math.Min(BattleScene.GROUND_LEVEL - 40, Position.Y));
			}

			base.Update(gameTime);

			if (goThroughMovementImages)
			{
				if(!stopMovementImagesWhenNotMoving || Move)
				{
					// The walk frame wraps to 0 only outside cooldown, so the attack frame set by
					// Collide(Player) stays visible.
					if (FrameIndex >= MovementImages && cooldown == 0)
					{
						FrameIndex = 0;
					}
					
					if (cooldown == 0)
					{
						FrameSpeed = FrameSpeedStart;
					}
					else
					{
						FrameSpeed = 0f;
					}

					return;
				}
			}
			// Not animating, or not moving while stopMovementImagesWhenNotMoving is set, freezes
			// the frame.
			FrameSpeed = 0f;
		}
		protected override void OnAngleChange()
		{
            if (changeScaleY)
			{
				// Flips vertically while the image angle points into the left half, between pi/2
				// and 3pi/2.
				if (Angle > MathHelper.PiOver2 && Angle < (3 * MathHelper.PiOver2))
				{
                    SpriteEffect = SpriteEffects.FlipVertically;
				}
				else
				{
                    SpriteEffect = SpriteEffects.None;
				}
			}

			base.OnAngleChange();
		}
		public override void Initialize()
		{
			FrameSpeedStart = FrameSpeed;

            // Adjust enemy health and attack values based on player count
            Damage *= Balance.ENEMY_DAMAGE_PERCENT[GameEngine.Players - 1];

            // Do not adjust butterfly lord's health
			if (!(this is ButterflyLord))
			{
				Life *= Balance.ENEMY_LIFE_PERCENT[GameEngine.Players - 1];
			}

            // Bosses receive an additional increase on top of the regular player count adjustment
			if (this is Boss || BossPart)
			{
				Damage *= 1f + ((GameEngine.Players - 1) * Balance.BOSS_EXTRA_PERCENT_DAMAGE_PER_PLAYER);
				Life *= 1f + ((GameEngine.Players - 1) * Balance.BOSS_EXTRA_PERCENT_LIFE_PER_PLAYER);
			}
			else
			{
                // Non-bosses also receive an adjustment based on game difficulty.
                Damage *= GameEngine.GetDifficultyFactor(GameEngine.Difficulty);
                Life *= GameEngine.GetDifficultyFactor(GameEngine.Difficulty);
            }

            // All enemies can randomly vary in size, creating visual life variety
			if(VariableSize)
			{
				Scale *= .9f + ((float)GameEngine.Random.NextDouble() * .2f);
			}

			// Read after the Life scaling, which may have raised LifeMax through the Life setter.
			deathExplosionSpeed = LifeMax / 5f;

			base.Initialize();
		}
		public override void OnTimerSignal(Timer timer)
		{
			if (timer == updateGotoTimer)
			{
				//stop moving towards target if we are not functioning (stunned or died from effect)
				if (updateGotoPoint && !Invulnerable)
				{
					UpdateGoto();
				}

				// Re-armed every cycle, so changes to updateGotoDelay apply from the next
				// retarget.
				timer.AlarmTime = updateGotoDelay;
			}
			else if (timer == startAnimationTimer)
			{
				// Ends the 15-frame attack pose and resumes the animation from afterAttackImage.
				FrameIndex = afterAttackImage;
				FrameSpeed = FrameSpeedStart;
			}
			else if (timer == startMovingTimer)
			{
				Move = true;
			}
			else if (timer == turnVulnerableTimer)
			{
				Invulnerable = false;
				Blending = blendingLast;
				// Retargeting is skipped while invulnerable, so a refresh is forced one frame
				// after the window ends.
				updateGotoTimer.Start(1);
			}

			base.OnTimerSignal(timer);
		}
		public void Collide(Player player)
		{
			// With cooldown running or the player invulnerable, contact does nothing.
			if (cooldown == 0)
			{
				if(!player.Invulnerable && AttackPossible)
				{
					TouchingPlayer(player);

					player.TakeDamage(Damage);

					cooldown = CooldownTime;
					// Shows the attack frame and freezes it until startAnimationTimer fires.
					FrameIndex = MovementImages;
					FrameSpeed = 0f;
					
					startAnimationTimer.Start(15);
					
					AudioPlayer.PlaySound(attackSound, this);

					if (Move && moveTowardTarget && updateGotoPoint)
					{
						float moveDirection = HelpFunctions.ToZeroToTwoPiFormat(gotoDirectionRad);
						// The magnitude lies between pi/4 and pi/2 and is negated when the heading
						// exceeds pi. GetPosition then places gotoPosition 1000 units away at that
						// angle, so the enemy veers off until the next retarget overwrites it.
						float randomAngleOffset = (float)(1d - (GameEngine.Random.NextDouble() * .5d)) * MathHelper.PiOver2 * (moveDirection > MathHelper.Pi ? -1 : 1);

						gotoPosition = HelpFunctions.GetPosition(Position, randomAngleOffset, 1000);
						gotoAngle = HelpFunctions.Angle(Position, gotoPosition);
					}
				}
			}
		}
		protected virtual void TouchingPlayer(Player player)
		{
		}
		public void Collide(Moon other)
		{
			// A moon with positive gravity kills any vulnerable enemy outright.
			if (!Invulnerable && other.Gravity > 0)
			{
				Kill();
			}
		}
		public virtual void TakeDamage(float damage)
		{
			if (lifeMax != 1338f)
			{
				life -= damage;
                lastHitDamage = damage;
                
                #region damage numbers
                // The number shown is truncated, so 6.67 damage shows 6; hits below 1 show
                // nothing.
                if (damage >= 1f)
                {
                    Floating floating = BattleScene.CreateFloating(Position);
                    floating.SetNumber((int)damage);
                    floating.Blending = Color.OrangeRed;
                }
                #endregion

				// Saves the tint only when it isn't already gray, so the color restored later is
				// the one from before the first hit.
				if (RealBlending != Color.Gray)
				{
					blendingLast = RealBlending;
					Blending = Color.Gray;
				}

				// Bullet.Collide skips invulnerable enemies, so further hits within these 15
				// frames are ignored.
				Invulnerable = true;
				turnVulnerableTimer.Start(15);

				if (life <= 0f)
				{
					Kill();
				}
				else
				{
					AudioPlayer.PlaySound(hurtSound, this);
				}
			}
		}
		public void RandomSelfdestruct(int randomTime)
		{
			if (!IsDestroyed && Life > 0)
			{
				// The enemy stops attacking immediately but dies only when the scene timer fires,
				// 1 to 100 frames later.
				AttackPossible = false;

				Timer timer = new Timer(Scene);

				timer.Alarm += (sender) =>
				{
					// Re-checked because the enemy may have been destroyed in the meantime.
					if (!IsDestroyed)
						Kill();
				};

				timer.Start(1 + GameEngine.Random.Next(100));
			}
		}
		private Color blendingLast = Color.White;

		public void Kill()
		{
			AudioPlayer.PlaySound(deathSound, this);

			#region ghost parts
			// Each loop spawns ceil(sqrt(LifeMax)) parts: LifeMax 100 gives 10 slow and 10 fast
			// parts, and LifeMax 50 gives 8 of each.
			for (int i = 0; i < Math.Sqrt(LifeMax); i++)
			{
				Particle part = BattleScene.CreateParticle(BoundingBox.Center.ToVector2(), ParticleTypes.GhostPart);
				part.Speed = 5f + (deathExplosionSpeed / 2);
			}
			for (int i = 0; i < Math.Sqrt(LifeMax); i++)
			{
				Particle part = BattleScene.CreateParticle(BoundingBox.Center.ToVector2(), ParticleTypes.GhostPart);
				part.Speed = 5f + deathExplosionSpeed;
			}
			#endregion

			#region money

			// NextDouble() * 3 <= 1 gives about a one-in-three drop unless alwaysDropMoney is set.
			if (alwaysDropMoney || (GameEngine.Random.NextDouble() * 3) <= 1)
			{
				if (worth > 0)
				{
					if (dropConstantMoney)
					{
						new Money(BattleScene, BoundingBox.Center.ToVector2(), worth);
					}
					else
					{
						// The random amount lies between half and all of worth; worth 10 yields 5
						// to 10.
						new Money(BattleScene, BoundingBox.Center.ToVector2(), (worth / 2f) + ((float)GameEngine.Random.NextDouble() * (worth / 2f)));
					}
				}
			}
			#endregion

			#region update statistics
			if (lastHitBullet != null)
			{
				if (CountsAsKill)
				{
					GameEngine.GetPlayerInfo(lastHitBullet.Player.Index).EnemiesSlain++;
					lastHitBullet.Player.KillingStreak++;
				}

				// A Spiteling killed by a melee Weapon also counts as a parried projectile for
				// that player.
				if (this is Spiteling && lastHitBullet is Weapon)
				{
					GameEngine.GetPlayerInfo(lastHitBullet.Player.Index).ProjectilesParried++;
				}
			}
			#endregion

			Destroy();
		}
	}
}
