/*
 * Keeps PoolSize enemy instances under the GameLogic object and activates inactive ones when spawn
 * notifications arrive. Each spawn scans circularly from a random index for inactive instances.
 * ConfigureEnemy then clears physics, undoes an explosion's constraint and gravity changes, places
 * the enemy at a spawn point and copies the pool's running speed, touch state, hit points and
 * bullets into its EnemyBehaviour. Speed-up and touch listeners keep those shared values current,
 * so new enemies match running ones. Play-again destroys and rebuilds every instance.
 */
using UnityEngine;

public class EnemyPool : MonoBehaviour {
	public GameObject[] EnemiesPrefab;
	public int	     PoolSize			= 5;
	GameObject[]  Enemies;
	
	public Transform[] PositionForEnemy = new Transform[5];
	
	public float EnemiesActualSpeed  = 10.0f;
	
	bool ActualTouchScreen;
	
	public Texture2D[] EnemiesTextures = new Texture2D[4];
	
	public float HitPoints = 5.0f;
	
	/// <summary>
	/// This is read from the first instance only and compared against every enemy.
	/// </summary>
	RigidbodyConstraints originalConstraints;
	
	int lastUsedEnemy;
	
	public int FireBullets = 6;
	
	void Start ()
	{
		Enemies = new GameObject[PoolSize];
		
		lastUsedEnemy = Random.Range(0, Enemies.Length);

		Transform gameLogicParent = GameObject.Find("GameLogic").transform;
		for(int i=0; i< PoolSize; i++)
		{			
			// Prefabs are assigned round robin. For example, 7 instances from 3 prefabs use 0, 1,
			// 2, 0, 1, 2, 0.
			Enemies[i] = Instantiate(EnemiesPrefab[i%EnemiesPrefab.Length], Vector3.zero, Quaternion.identity) as GameObject;
			Enemies[i].transform.parent = gameLogicParent;
			Enemies[i].SetActive(false);
		}
		
		Rigidbody body = Enemies[0].GetComponent<Rigidbody>();
		originalConstraints = body.constraints;
		
		NotificationCenter.defaultCenter.addListener(new OnNotificationDelegate(OnPlaceEnemy), 
													 NotificationType.OnSpawnEnemy);
		NotificationCenter.defaultCenter.addListener(new OnNotificationDelegate(OnSpeedUp), 
													 NotificationType.OnSpeedUp);
		NotificationCenter.defaultCenter.addListener(new OnNotificationDelegate(OnTouchedScreenAccel), 
													 NotificationType.OnTouchedScreenAccel);
		NotificationCenter.defaultCenter.addListener(new OnNotificationDelegate(OnPlaceMultipleEnemies), 
													 NotificationType.OnSpawnMultipleEnemies);
		
		NotificationCenter.defaultCenter.addListener(new OnNotificationDelegate(OnPressedPlayAgain), 
													 NotificationType.OnPressedPlayAgain);
	}
	
	void OnDestroy()
	{
		NotificationCenter.defaultCenter.removeListener(new OnNotificationDelegate(OnPlaceEnemy), 
													 NotificationType.OnSpawnEnemy);
		NotificationCenter.defaultCenter.removeListener(new OnNotificationDelegate(OnSpeedUp), 
													 NotificationType.OnSpeedUp);
		NotificationCenter.defaultCenter.removeListener(new OnNotificationDelegate(OnTouchedScreenAccel), 
													 NotificationType.OnTouchedScreenAccel);
		NotificationCenter.defaultCenter.removeListener(new OnNotificationDelegate(OnPlaceMultipleEnemies), 
													 NotificationType.OnSpawnMultipleEnemies);
		
		NotificationCenter.defaultCenter.removeListener(new OnNotificationDelegate(OnPressedPlayAgain), 
													 NotificationType.OnPressedPlayAgain);
	}
	
	private void OnPlaceEnemy(Notification note)
	{
		lastUsedEnemy = Random.Range(0,Enemies.Length);
		int enemyIndex = -1;
		// Each slot is visited at most once. If all are active, no enemy spawns.
		for(int i=0; i<Enemies.Length; ++i)
		{		
			if(!Enemies[lastUsedEnemy].activeInHierarchy)
			{
				enemyIndex = lastUsedEnemy;
				break;
			}
			
			lastUsedEnemy = (lastUsedEnemy + 1)%Enemies.Length;
		}
		
		if(enemyIndex >= 0)
        {
        	// The texture argument is 0, 1 or 2, since the integer Range excludes its maximum.
        	ConfigureEnemy(enemyIndex, Random.Range(0, 3), Random.Range(0, PositionForEnemy.Length));
        }
	}
	
	private void OnPlaceMultipleEnemies(Notification note)
	{
		lastUsedEnemy = Random.Range(0,Enemies.Length);
		int firstEnemyIndex = -1;
		int secondEnemyIndex = -1;
		// The scan stops at the second inactive slot. If only one is found, only one enemy is
		// placed.
		for(int i=0; i<Enemies.Length; ++i)
		{		
			if(!Enemies[lastUsedEnemy].activeInHierarchy)
			{
				if(firstEnemyIndex < 0)
					firstEnemyIndex = lastUsedEnemy;
				else
				{
					secondEnemyIndex = lastUsedEnemy;
					break;
				}
			}
			
			lastUsedEnemy = (lastUsedEnemy + 1)%Enemies.Length;
		}
		
		int firstPosition = Random.Range(0, PositionForEnemy.Length);
		if(firstEnemyIndex >= 0)
        {			
        	ConfigureEnemy(firstEnemyIndex, Random.Range(0, 3),firstPosition);
        }     
        
        if(secondEnemyIndex >= 0)
        {
        	// The offset of 1 to length minus 1 keeps the second point different from the first.
        	// With 5 points, first 3 and offset 4, the second is 2.
        	int secondPosition = (firstPosition + Random.Range(1, PositionForEnemy.Length))%PositionForEnemy.Length;
        	ConfigureEnemy(secondEnemyIndex, Random.Range(0, 3), secondPosition);
        }
	}
	
	private void OnSpeedUp(Notification note)
	{
		FloatNotification realNote = note as FloatNotification;
		EnemiesActualSpeed += realNote.varFloat;
	}
	
	private void OnTouchedScreenAccel(Notification note)
	{
		BoolNotification realNote = note as BoolNotification;
		ActualTouchScreen = realNote.varBool;
	}
	
	void ConfigureEnemy(int enemyIndex, int enemyTexture, int enemyPosition)
	{
		Rigidbody body = Enemies[enemyIndex].GetComponent<Rigidbody>();
		body.velocity = Vector3.zero;
		body.angularVelocity = Vector3.zero;
		// Only an exploded enemy has both changed constraints and gravity on, so only then is this
		// undone.
		if(originalConstraints != body.constraints)
		{
			if(body.useGravity == true)
			{
				body.constraints = originalConstraints;
				body.useGravity = false;
			}
		}
		// Activation runs OnEnable, which re-adds the listeners before the values below are set.
		Enemies[enemyIndex].SetActive(true);
		Enemies[enemyIndex].transform.position = PositionForEnemy[enemyPosition].position;
		Enemies[enemyIndex].transform.rotation = Quaternion.identity;
		EnemyBehaviour enemy = Enemies[enemyIndex].GetComponent<EnemyBehaviour>();
		enemy.Speed = EnemiesActualSpeed;
		enemy.EditableSpeed = EnemiesActualSpeed;
		enemy.TouchedScreen = ActualTouchScreen;
		if(enemy.PlayerIsDead)
			enemy.PlayerIsDead = false;
		enemy.HP = HitPoints;
		enemy.Dead = false;
		if(enemy.Fire != null)
		enemy.Fire.emit = false;
		enemy.WaterSplash = false;
		enemy.Bullets = FireBullets;
		enemy.collider.enabled = true;
		if(enemy.EnemyAnimationComponent != null)
		{
			enemy.EnemyAnimationComponent.gameObject.GetComponent<Animation>().CrossFade(enemy.RunAnimationName, 0.1f);
			enemy.EnemyAnimationComponent[enemy.RunAnimationName].speed = enemy.RunAnimationSpeed;
		}
	}
	
	void OnPressedPlayAgain(Notification note)
	{
		Transform gameLogicParent = GameObject.Find("GameLogic").transform;
		
		for(int i=0; i< Enemies.Length; i++)
		{
			// Unity destroys at frame end. The new instances start inactive, and
			// originalConstraints is kept.
			Destroy(Enemies[i]);
			Enemies[i] = Instantiate(EnemiesPrefab[i%EnemiesPrefab.Length], Vector3.zero, Quaternion.identity) as GameObject;
			Enemies[i].transform.parent = gameLogicParent;
			Enemies[i].SetActive(false);
		}
	}
}
