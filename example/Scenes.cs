/*
 * Load empties the scene, records the level name, builds the HowToPlay screen for that name or the
 * gameplay scene for any other, then steps once. The gameplay scene holds a tagged Player, five
 * lane markers and two inactive enemy templates, a shooter and a runner, which it hands to an
 * EnemyPool together with the lanes.
 */
using UnityEngine;

// Builds the game's scenes in code, as their scene files would, and sets the scripts' fields.
public static class Scenes
{
	public static void Load(string level)
	{
		Engine.Clear();
		// Set before building, so Program.Report sees the name unchanged and does not load the
		// scene again.
		Application.LoadLevel(level);
		if(level == "HowToPlay")
			HowToPlay();
		else
			GamePlay();
		// The first step runs every Start, before any command.
		Engine.Step();
	}

	static void GamePlay()
	{
		// Program and the tests read the pooled enemies as the children of this object.
		new GameObject("GameLogic");
		new GameObject("Player").tag = "Player";
		Transform[] lanes = new Transform[5];
		for(int i = 0; i < lanes.Length; i++)
		{
			lanes[i] = new GameObject("Lane" + i).transform;
			// x = -4 + 2i puts the lanes at -4, -2, 0, 2 and 4, all at z 100.
			lanes[i].position = new Vector3(-4f + 2f * i, 0f, 100f);
		}

		EnemyBehaviour shooter = Enemy("Shooter");
		shooter.EnemyCanShootBulletsToPlayer = true;
		shooter.EnemyExplodeWhenDead = true;
		shooter.LeftFire = shooter.LeftGun.gameObject.AddComponent<ParticleSystem>();
		shooter.RightFire = shooter.RightGun.gameObject.AddComponent<ParticleSystem>();
		shooter.Fire = shooter.gameObject.AddComponent<ParticleEmitter>();
		shooter.ShadowTexture = Child(shooter.gameObject, "Shadow", Vector3.zero).gameObject;
		shooter.ExplosionPrefab = Prefab("Explosion");
		shooter.WaterSplashPrefab = Prefab("WaterSplash");

		EnemyBehaviour runner = Enemy("Runner");
		runner.EnemyDieWhenHitPlayer = true;
		runner.EnemyStopWhenPlayerDead = true;
		runner.EnemyAnimationComponent = runner.gameObject.AddComponent<Animation>();

		EnemyPool pool = new GameObject("EnemyPool").AddComponent<EnemyPool>();
		pool.EnemiesPrefab = new GameObject[] { shooter.gameObject, runner.gameObject };
		pool.PositionForEnemy = lanes;

		new GameObject("PlayAgain").AddComponent<GameOver>();
		new GameObject("ReturnToMenu").AddComponent<GameOver>();
	}

	static void HowToPlay()
	{
		GameObject screen = new GameObject("HowToPlay");
		screen.AddComponent<HowToPlayEventHandler>().ClickAudio = screen.AddComponent<AudioSource>();
	}

	static EnemyBehaviour Enemy(string name)
	{
		GameObject enemy = Prefab(name);
		Rigidbody body = enemy.AddComponent<Rigidbody>();
		body.useGravity = false;
		body.constraints = RigidbodyConstraints.FreezeRotation;
		// With the forward push added every step, this drag levels the speed off at FinalSpeed.
		body.drag = 25f;
		enemy.AddComponent<Collider>();
		EnemyBehaviour behaviour = enemy.AddComponent<EnemyBehaviour>();
		// The shooter test expects bullets to start at these offsets from the enemy.
		behaviour.LeftGun = Child(enemy, "LeftGun", new Vector3(-0.5f, 1f, 0f));
		behaviour.RightGun = Child(enemy, "RightGun", new Vector3(0.5f, 1f, 0f));
		return behaviour;
	}

	// An inactive object stands for a prefab asset.
	static GameObject Prefab(string name)
	{
		GameObject prefab = new GameObject(name);
		prefab.SetActive(false);
		return prefab;
	}

	static Transform Child(GameObject parent, string name, Vector3 offset)
	{
		Transform child = new GameObject(name).transform;
		child.parent = parent.transform;
		// Set after the parent, so the offset is taken from the parent's position.
		child.localPosition = offset;
		return child;
	}
}
