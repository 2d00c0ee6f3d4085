/*
 * Drives one pooled enemy that runs toward negative z by adding enemyDir to its rigidbody velocity
 * every physics step, with enemyDir.z set to minus FinalSpeed. NotificationCenter listeners, added
 * in OnEnable and removed in OnDisable, set the touch, speed-up, player-destroyed and
 * hit-from-back flags that FixedUpdate reads to choose how FinalSpeed moves. When the player is
 * lined up in x, the enemy fires volleys from both guns by posting a reused bullet notification,
 * then waits out a cooldown. ReceiveDamage and HitPlayer lead to Destroyed, which either launches
 * the body as an explosion or plays a death clip. The object deactivates itself once it falls,
 * passes behind the player or has been dead too long, and the pool resets its state through the
 * public members before reuse.
 */
using UnityEngine;

public class EnemyBehaviour : MonoBehaviour {
	/// <summary>
	/// Clip names are crossfaded on EnemyAnimationComponent, and the same name then indexes that
	/// clip to set its playback speed.
	/// </summary>
	public string DeathAnimationName = "Dead";
	public string RunAnimationName   = "Gallop";
	public string IdleAnimationName = "Idle";
	
	public float DeathAnimSpeed = 1.0f;
	public float RunAnimationSpeed =  1.0f;
	public float IdleAnimationSpeed = 1.0f;
	
	public bool EnemyCanShootBulletsToPlayer;
	public bool EnemyDieWhenHitPlayer;
	public bool EnemyExplodeWhenDead;
	public bool EnemyStopWhenPlayerDead;
	public Animation EnemyAnimationComponent;
	
	public GameObject ExplosionPrefab;
	public GameObject WaterSplashPrefab;
	
	/// <summary>
	/// EditableTouchSpeed is the eased speed while the screen is touched. FinalSpeed is the speed
	/// actually applied, as minus enemyDir.z.
	/// </summary>
	public float EditableTouchSpeed;
	public float MaxSpeed;
	public float FinalSpeed;
	
	/// <summary>
	/// EditableSpeed is used when not touching. Speed is the committed base that speed-ups raise,
	/// and MaxSpeedLimiter is the touch target.
	/// </summary>
	public float EditableSpeed = 10.0f;
	public float Speed			= 10.0f;
	public float SpeedIncrement =  5.0f;
	public float MaxSpeedLimiter   = 25.0f;
	/// <summary>
	/// SMOOTH_STOP is added per physics step to the hit-recovery timers, so each phase lasts 50
	/// steps before reaching TIME_THRESHOLD of 1.
	/// </summary>
	public const float SMOOTH_STOP = 0.02f;
	public const float TIME_THRESHOLD = 1.0f;
	public const float TIME_TO_STOP = 0.5f;
	RaycastHit hit;
	Vector3 enemyDir;
	float timeForStop = 0.0f;
	float timeForNormalize = 0.0f;
	float timeForSpeed = 0.0f;
	float timeForMaxSpeed = 0.0f;
	bool touchedScreen = false;
	bool CanIncrementSpeed = false;
	bool playerDestroyed = false;
	/// <summary>
	/// playerHitBack and then returnToNormal mark two recovery phases. The regular speed logic runs
	/// only while both are false.
	/// </summary>
	bool playerHitBack = false;
	bool returnToNormal = false;
	float backHitSpeed = 5.0f;
	float sideHitSpeed = 10.0f;
	
	public GameObject ShadowTexture;
	
	public ParticleEmitter Fire;
	float hitPoints;
	bool dead = false;
	GameObject player = null;
	
	float fireCooldownTime = 0.0f;
	/// <summary>
	/// Each volley subtracts 2, one per gun. With the pool's 6 that allows three volleys.
	/// </summary>
	int bullets = 0;
	bool CanShoot = true;
	float rateOfFire = 0.8f;
	public float BulletDamage = 1.5f;
	BulletNotification bulletMessageBullets;
	
	public Transform RightGun;
	public Transform LeftGun;
	
	public ParticleSystem LeftFire;
	public ParticleSystem RightFire;
	
	Vector3Notification destroyMessage;
	
	float deadTimeCounter = 0.0f;
	
	public bool WaterSplash = false;
	
	/// <summary>
	/// Start runs once per instance, so the notification objects built here are reused across every
	/// pooled activation.
	/// </summary>
	void Start()
	{
		player     = GameObject.FindGameObjectWithTag("Player");
		dead       = false;
		MaxSpeed   = MaxSpeedLimiter;
		timeForSpeed      = 0.0f;
		timeForMaxSpeed   = 0.0f;
		enemyDir   = new Vector3(0,0,-FinalSpeed);
		CanIncrementSpeed = false;
		
		bulletMessageBullets = new BulletNotification(NotificationType.OnSpawnBullets,
													  "Enemy",
													  FinalSpeed,
													  BulletDamage,
													  LeftGun.position,
													  RightGun.position);
		destroyMessage = new Vector3Notification(NotificationType.OnEnemyDestroyed,
												 transform.position);
	}
	
	/// <summary>
	/// OnEnable runs on each pool activation, so a shadow hidden by Destroyed comes back.
	/// </summary>
	void OnEnable()
	{
		if(ShadowTexture)
    		ShadowTexture.SetActive(true);
    	
		NotificationCenter.defaultCenter.addListener(new OnNotificationDelegate(OnTouchedScreenAccel),
											   		 NotificationType.OnTouchedScreenAccel);
		NotificationCenter.defaultCenter.addListener(new OnNotificationDelegate(OnSpeedUp),
													 NotificationType.OnSpeedUp);
		NotificationCenter.defaultCenter.addListener(new OnNotificationDelegate(OnPlayerDestroyed),
													 NotificationType.OnPlayerDestroyed);
		NotificationCenter.defaultCenter.addListener(new OnNotificationDelegate(OnPlayerHitFromBack),
													 NotificationType.OnPlayerHitFromBack);
	}
	
	void OnDisable()
	{
		NotificationCenter.defaultCenter.removeListener(new OnNotificationDelegate(OnTouchedScreenAccel),
											   		 NotificationType.OnTouchedScreenAccel);
		NotificationCenter.defaultCenter.removeListener(new OnNotificationDelegate(OnSpeedUp),
													 NotificationType.OnSpeedUp);
		NotificationCenter.defaultCenter.removeListener(new OnNotificationDelegate(OnPlayerDestroyed),
													 NotificationType.OnPlayerDestroyed);
		NotificationCenter.defaultCenter.removeListener(new OnNotificationDelegate(OnPlayerHitFromBack),
													 NotificationType.OnPlayerHitFromBack);
	}
	
	void LateUpdate()
	{
	}
	
	void FixedUpdate()
	{
		if(!dead)
		{
			if(!playerDestroyed)
			{
				// VelocityChange ignores mass and adds the whole vector each step.
				rigidbody.AddForce(enemyDir, ForceMode.VelocityChange);
				if(!playerHitBack && !returnToNormal)
				{
					if(touchedScreen)
					{
						// This keeps the touch target ahead of the base speed. For example, Speed
						// 25 with increment 5 raises the limiter to 30.
						if(Speed >= MaxSpeedLimiter)
							MaxSpeedLimiter = Speed + SpeedIncrement;
						
						// A higher limiter restarts the one-second ramp.
						if(MaxSpeedLimiter>MaxSpeed)
						{
							MaxSpeed = MaxSpeedLimiter;
							timeForMaxSpeed = 0.0f;
						}
						timeForMaxSpeed += Time.deltaTime;
						if(timeForMaxSpeed < TIME_THRESHOLD)
						{
							// FinalSpeed is itself overwritten from this value each step, so the
							// ease compounds. From FinalSpeed 10 toward 25 at t 0.5, the result is
							// 17.5.
							EditableTouchSpeed = Mathf.Lerp(FinalSpeed, MaxSpeedLimiter, timeForMaxSpeed);
						}
						else
						{
							MaxSpeed = EditableTouchSpeed;
						}
					
					}
					else
					{
						timeForMaxSpeed = 0.0f;
						EditableTouchSpeed = 0.0f;
					}
				
					// This is a pending speed-up from OnSpeedUp. Untouched, EditableSpeed eases
					// over one second and then Speed is committed; while touching, both jump at
					// once.
					if(CanIncrementSpeed)
					{
						if(!touchedScreen)
						{
							timeForSpeed += Time.deltaTime;
							if(timeForSpeed < TIME_THRESHOLD)
							{
								// For example, Speed 10, increment 5 and t 0.4 give 12.
								EditableSpeed = Mathf.Lerp(Speed, (Speed + SpeedIncrement), timeForSpeed);
							}
							else
							{
								Speed += SpeedIncrement;
								timeForSpeed = 0.0f;
								CanIncrementSpeed = false;
							}
						}
						else
						{
							EditableSpeed += SpeedIncrement;
							Speed +=SpeedIncrement;
							CanIncrementSpeed = false;
						}
					}
					if(touchedScreen)
						FinalSpeed = EditableTouchSpeed;
					else
						FinalSpeed = EditableSpeed;
				}
				else if(!returnToNormal)
				{
					timeForStop += SMOOTH_STOP;
					if(timeForStop < TIME_THRESHOLD)
					{
						FinalSpeed = Mathf.Lerp(FinalSpeed, backHitSpeed, timeForStop);
						// Setting the velocity directly replaces whatever the force has
						// accumulated during the hit phase.
						rigidbody.velocity = enemyDir;
					}
					else if(timeForStop >= TIME_THRESHOLD)
					{
						playerHitBack = false;
						returnToNormal = true;
						timeForStop = 0.0f;
					}
				}
				else if(!playerHitBack)
				{
					timeForNormalize += SMOOTH_STOP;
					if(timeForNormalize < TIME_THRESHOLD)
					{																
						// After 50 steps the timer resets and the regular logic takes over again.
						FinalSpeed = Mathf.Lerp(FinalSpeed, sideHitSpeed, timeForNormalize);																														
					}
					else
					{
						timeForNormalize = 0.0f;
						returnToNormal = false;
					}
				}
			}
			else
			{
				
				if(!dead && playerDestroyed)
				{
					if(EnemyAnimationComponent != null)
					{
						EnemyAnimationComponent.CrossFade(IdleAnimationName, 0.2f,PlayMode.StopAll);
						EnemyAnimationComponent[IdleAnimationName].speed = IdleAnimationSpeed;
					}
				}
				
				rigidbody.velocity = enemyDir;
				// Without this flag, timeForStop stays at the 0 that OnPlayerDestroyed set. Lerp
				// with t 0 then leaves FinalSpeed unchanged, so the enemy keeps running.
				if(EnemyStopWhenPlayerDead)
					timeForStop += Time.deltaTime * SMOOTH_STOP;
				if(timeForStop < TIME_TO_STOP)
				{
					FinalSpeed = Mathf.Lerp(FinalSpeed, 0.0f, timeForStop);
				}
				
			}
			
			// enemyDir is rebuilt here for the next step. It is not rebuilt while dead, so the
			// dying push keeps the last speed.
			enemyDir.x = 0.0f;
			enemyDir.z = -FinalSpeed;
			
			if(EnemyCanShootBulletsToPlayer)
			{
				if(!PlayerIsDead && player != null && !dead && !playerHitBack && !returnToNormal)
				{
					if(CanShoot && bullets > 0)
					{
						// The volley window is z between 10 and 80, with the player within 1.5
						// units in x.
						if(transform.position.z < 80f)
						{
							if(transform.position.z > 10.0f)
							{
								if(Mathf.Abs(transform.position.x - player.transform.position.x) < 1.5f)
								{
									CanShoot = false;
									bulletMessageBullets.firstPoint = LeftGun.position;
									bulletMessageBullets.secondPoint = RightGun.position;
									// Velocity z is negative while advancing, so a velocity of -20
									// gives bullets a speed of 30.
									bulletMessageBullets.speed = -rigidbody.velocity.z * 1.5f;
									NotificationCenter.defaultCenter.postNotification(bulletMessageBullets);
									bullets-=2;
									SetFireParticles(true);
								}
							}
						}
					}
				}
			
				// Gun particles stay on until rateOfFire seconds have passed.
				if(!CanShoot)
				{
					fireCooldownTime += Time.deltaTime;
					if(fireCooldownTime > rateOfFire)
					{
						SetFireParticles(false);
						CanShoot = true;
						fireCooldownTime = 0;
					}
				}
			}
		}
		else
		{
			// Half the last direction keeps the falling body drifting.
			rigidbody.AddForce(enemyDir / 2.0f, ForceMode.VelocityChange);
			// The flag limits the splash to one spawn per death.
			if((transform.position.y <= (-50f)) && !WaterSplash)
			{
				Instantiate(WaterSplashPrefab, new Vector3(transform.position.x, -50f, transform.position.z), Quaternion.identity);
				WaterSplash = true;
			}
			
			deadTimeCounter += Time.deltaTime;
			
			if(deadTimeCounter > 5f)
			{
				OnMyBecameInvisible();
			}
		}
		// This check runs whether the enemy is alive or dead.
		if(transform.position.y < (-50f) || transform.position.z < -20f)
		{
			OnMyBecameInvisible();
		}
	}
	
	public bool PlayerIsDead
	{
		get
		{
			return playerDestroyed;
		}
		set
		{
			playerDestroyed = value;
		}
	}
	
	public bool Dead
	{
		get
		{
			return dead;
		}
		set
		{
			dead = value;
		}
	}
	
	public bool TouchedScreen
	{
		get
		{
			return touchedScreen;
		}
		set
		{
			touchedScreen = value;
		}
	}
	
	/// <summary>
	/// HP and Bullets are write-only and are set by the pool at spawn.
	/// </summary>
	public float HP
	{
		set
		{
			hitPoints = value;
		}
	}
	
	public int Bullets
	{
		set
		{
			bullets = value;
		}
	}
	
	/// <summary>
	/// Returns the enemy to the pool; velocities and any hit recovery are cleared so a reused enemy starts still, at its own speed.
	/// </summary>
	void OnMyBecameInvisible()
	{
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		playerHitBack = false;
		returnToNormal = false;
		timeForStop = 0.0f;
		timeForNormalize = 0.0f;
		gameObject.SetActive(false);
	}
	
	public void Destroyed()
    {
        // dead makes FixedUpdate switch to the falling branch and stops shooting.
        dead = true;
		deadTimeCounter = 0.0f;
		if(EnemyExplodeWhenDead)
		{
			Fire.emit = true;
			Instantiate(ExplosionPrefab, transform.position, transform.rotation);
			if(ShadowTexture)
    			ShadowTexture.SetActive(false);
			SetFireParticles(false);
			transform.Rotate(Vector3.up,0f,Space.World);
			rigidbody.constraints = RigidbodyConstraints.None;
			rigidbody.isKinematic = false;
			rigidbody.useGravity = true;
			rigidbody.velocity = Vector3.zero;
			// -enemyDir.z equals FinalSpeed, so at speed 20 the z impulse falls between 6 and 20.
			// The integer x offset runs from -20 to 19 and adds spin.
			rigidbody.AddForceAtPosition(new Vector3(Random.Range(-10.0f, 10.0f), Random.Range(10.0f, 17.0f), Random.Range(-enemyDir.z * 0.3f, -enemyDir.z)),new Vector3(Random.Range(-20,20),0,0),ForceMode.Impulse);
		}
		else
		{
			if(ShadowTexture)
    			ShadowTexture.SetActive(false);
			if(EnemyAnimationComponent)
			{
				EnemyAnimationComponent.CrossFade(DeathAnimationName, 0.2f, PlayMode.StopAll);
				EnemyAnimationComponent[DeathAnimationName].speed = DeathAnimSpeed;
			}
		}
    }
    
    public void ReceiveDamage(float damage)
    {
		// Hit points keep dropping after death, but only the first fall to 0 or below while alive
		// posts OnEnemyDestroyed and calls Destroyed. With 5 HP and 1.5 damage, that happens on
		// the fourth hit, at -1.
		hitPoints -= damage;
		if(!dead)
		{
			if(hitPoints <= 0)
			{
				dead = true;
				destroyMessage.varVector3 = transform.position;
				NotificationCenter.defaultCenter.postNotification(destroyMessage);
				Destroyed();
			}  
			
		}
    }
    
    public void ForceSide()
    {
    	rigidbody.AddForce(new Vector3(0.8f,0.0f,0.0f), ForceMode.Impulse);
    }
    
    #region Notifications
	private void OnTouchedScreenAccel(Notification note)
	{
		BoolNotification realNote = note as BoolNotification;
		touchedScreen = realNote.varBool;
	}
	
	/// <summary>
	/// The received increment replaces SpeedIncrement, and the flag is consumed by FixedUpdate.
	/// </summary>
	private void OnSpeedUp(Notification note)
	{
		FloatNotification realNote = note as FloatNotification;
		SpeedIncrement = realNote.varFloat;
		backHitSpeed += SpeedIncrement;
		sideHitSpeed += SpeedIncrement;
		CanIncrementSpeed = true;
	}
	#endregion
	
	private void SetFireParticles(bool bEnable)
	{
		
		
			LeftFire.enableEmission = bEnable;
			// GetComponentsInChildren also returns the root system itself.
			foreach(var item in LeftFire.gameObject.GetComponentsInChildren<ParticleSystem>())
			{
				item.enableEmission = bEnable;
			}
			
			
			RightFire.enableEmission = bEnable;
			foreach(var item in RightFire.gameObject.GetComponentsInChildren<ParticleSystem>())
			{
				item.enableEmission = bEnable;
			}
	}
	
	void OnPlayerDestroyed(Notification note)
	{
		playerDestroyed = true;
		// This restarts the post-death slowdown from zero.
		timeForStop = 0.0f;
	}
	
	void OnPlayerHitFromBack(Notification note)
	{
		if(!playerDestroyed && !returnToNormal)
		{
			playerHitBack = true;
		}
	}
	
	public void HitPlayer()
	{
		if(!playerDestroyed && !returnToNormal)
		{
			playerHitBack = true;
			// Dying here calls Destroyed directly, without posting OnEnemyDestroyed.
			if(EnemyDieWhenHitPlayer && !dead)
			{
				Destroyed();
			}
		}
	}
}
