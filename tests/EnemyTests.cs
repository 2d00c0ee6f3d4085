/*
 * Drives the GamePlay scene through the SceneTest helpers, where each step stands for 0.02
 * seconds: notifications are posted, steps run, and the pooled enemies' activity, positions,
 * speeds, animations and posted notes are checked. Spawned puts one chosen pooled enemy in play
 * and returns the rest spawned meanwhile to the pool, so each test follows one shooter (even
 * index) or runner (odd index).
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests : SceneTest
{
	/// <summary>
	/// These are the lane x values that Scenes builds: -4 + 2i for i from 0 to 4.
	/// </summary>
	static readonly float[] laneX = { -4f, -2f, 0f, 2f, 4f };

	[Fact]
	public void SpawnOneTurnsOnePooledEnemyActiveAtALaneUntilAllAreActive()
	{
		for(int i = 0; i < 5; i++)
		{
			Assert.False(Pooled(i).activeSelf);
			Assert.Equal(i % 2 == 0 ? "Shooter" : "Runner", Pooled(i).name);
		}
		Post(new Notification(NotificationType.OnSpawnEnemy));
		GameObject enemy = Assert.Single(Active());
		Assert.Contains(enemy.transform.position.x, laneX);
		Assert.Equal(100f, enemy.transform.position.z);
		Assert.Equal(10f, enemy.GetComponent<EnemyBehaviour>().Speed);

		for(int i = 0; i < 4; i++)
			Post(new Notification(NotificationType.OnSpawnEnemy));
		// Ten steps move the five enemies off z 100; the sixth spawn, with none left in the pool,
		// must leave every one where it is.
		Step(10);
		Post(new Notification(NotificationType.OnSpawnEnemy));
		Assert.Equal(5, Active().Length);
		Assert.All(Active(), active => Assert.True(active.transform.position.z < 99f));
	}

	[Fact]
	public void SpawnTwoPlacesTwoEnemiesInDifferentLanes()
	{
		Post(new Notification(NotificationType.OnSpawnMultipleEnemies));
		GameObject[] active = Active();
		Assert.Equal(2, active.Length);
		Assert.NotEqual(active[0].transform.position.x, active[1].transform.position.x);
	}

	[Fact]
	public void AnEnemyRunsTowardThePlayerAndGoesBackToThePoolPastZMinus20()
	{
		EnemyBehaviour enemy = Spawned(1);
		Step(50);
		float z = enemy.transform.position.z;
		Step(50);
		// 50 steps are one second; once the speed has levelled off at 10, an enemy covers 10 units
		// in that time.
		Assert.InRange(z - enemy.transform.position.z, 9.9f, 10.1f);
		float x = enemy.transform.position.x;
		enemy.ForceSide();
		Step(1);
		Assert.True(enemy.transform.position.x > x);

		while(enemy.gameObject.activeSelf)
			Step(1);
		// One step at speed 10 moves about 0.2, so the first position past -20 lies near -20.2,
		// inside the -20.3 bound.
		Assert.InRange(enemy.transform.position.z, -20.3f, -20f);
	}

	[Fact]
	public void ASpeedUpIsBlendedInOver50StepsAndRaisesTheSpawnSpeed()
	{
		EnemyBehaviour enemy = Spawned(1);
		Step(10);
		Post(new FloatNotification(NotificationType.OnSpeedUp, 5f));
		Step(25);
		// 25 of the 50 blending steps take the speed about halfway from 10 to 15, near 12.5.
		Assert.InRange(enemy.FinalSpeed, 12f, 13f);
		Step(26);
		Assert.InRange(enemy.FinalSpeed, 14.8f, 15f);
		Assert.Equal(15f, enemy.Speed);
		Assert.Equal(15f, Spawned(3).Speed);

		Post(new BoolNotification(NotificationType.OnTouchedScreenAccel, true));
		Post(new FloatNotification(NotificationType.OnSpeedUp, 5f));
		Step(1);
		// With the screen touched, a speed-up still raises Speed, from 15 to 20.
		Assert.Equal(20f, enemy.Speed);
	}

	[Fact]
	public void TouchRampsTowardTheCeilingAndReleaseReturnsToTheEnemysSpeed()
	{
		EnemyBehaviour enemy = Spawned(1);
		Step(10);
		Post(new BoolNotification(NotificationType.OnTouchedScreenAccel, true));
		Step(5);
		Assert.InRange(enemy.FinalSpeed, 10.5f, 20f);
		Step(50);
		Assert.InRange(enemy.FinalSpeed, 24.5f, 25f);
		Post(new BoolNotification(NotificationType.OnTouchedScreenAccel, false));
		Step(1);
		// Releasing returns to the enemy's own speed within a single step, with no ramp.
		Assert.Equal(10f, enemy.FinalSpeed);
	}

	[Fact]
	public void AShooterInThePlayersLaneFiresThreeVolleysFromItsOwnGuns()
	{
		EnemyBehaviour shooter = Spawned(0);
		GameObject.FindGameObjectWithTag("Player").transform.position = new Vector3(shooter.transform.position.x, 0f, 0f);
		int step = 0;
		List<int> volleys = new List<int>();
		Listen(NotificationType.OnSpawnBullets, note =>
		{
			BulletNotification bullets = (BulletNotification)note;
			// Only notes whose points match this shooter's gun offsets count, so bullets from
			// other enemies are ignored.
			if(bullets.firstPoint.Equals(shooter.transform.position + new Vector3(-0.5f, 1f, 0f)) && bullets.secondPoint.Equals(shooter.transform.position + new Vector3(0.5f, 1f, 0f)))
			{
				Assert.InRange(shooter.transform.position.z, 10f, 80f);
				Assert.InRange(bullets.speed, 14.9f, 15.1f);
				volleys.Add(step);
			}
		});
		for(step = 0; step < 500; step++)
		{
			Step(1);
			if(volleys.Count == 1 && volleys[0] == step)
				Assert.True(shooter.LeftFire.enableEmission && shooter.RightFire.enableEmission);
		}
		Assert.Equal(3, volleys.Count);
		// At least 40 steps, 0.8 seconds, separate consecutive volleys.
		Assert.True(volleys[1] - volleys[0] >= 40 && volleys[2] - volleys[1] >= 40);
		Assert.False(shooter.LeftFire.enableEmission || shooter.RightFire.enableEmission);
	}

	[Fact]
	public void DamageKillsOnceAtZeroHpAndTheWreckIsResetOnReuse()
	{
		Listen(NotificationType.OnEnemyDestroyed);
		EnemyBehaviour shooter = Spawned(0);
		Step(20);
		Vector3 at = shooter.transform.position;
		shooter.ReceiveDamage(3f);
		Assert.Empty(posted);
		shooter.ReceiveDamage(3f);
		shooter.ReceiveDamage(3f);
		// Three hits of 3 post exactly one note, so a hit on a dead enemy posts nothing more; the
		// note carries the position where the enemy died.
		Assert.Equal(new[] { "OnEnemyDestroyed " + at }, posted);
		Assert.NotNull(GameObject.Find("Explosion"));
		Step(60);
		float y = shooter.transform.position.y;
		Step(60);
		// The wreck sinks between the two samples; the checks after the respawn show that the
		// template's body settings come back.
		Assert.True(shooter.transform.position.y < y);
		Step(200);
		Assert.False(shooter.gameObject.activeSelf);
		Spawned(0);
		Assert.Equal(RigidbodyConstraints.FreezeRotation, shooter.rigidbody.constraints);
		Assert.False(shooter.rigidbody.useGravity);

		EnemyBehaviour runner = Spawned(1);
		runner.ReceiveDamage(5f);
		Assert.True(runner.EnemyAnimationComponent.IsPlaying("Dead"));
	}

	[Fact]
	public void AReusedRunnerStaysDeadForFiveSecondsEachTime()
	{
		for(int life = 0; life < 2; life++)
		{
			EnemyBehaviour runner = Spawned(1);
			Step(10);
			runner.ReceiveDamage(5f);
			// 240 steps are 4.8 seconds, and the runner is still dead and in play; 20 more steps
			// pass 5 seconds, and the runner is back in the pool, on both lives.
			Step(240);
			Assert.True(runner.gameObject.activeSelf && runner.Dead);
			Step(20);
			Assert.False(runner.gameObject.activeSelf);
		}
	}

	[Fact]
	public void AHitSlowsTowardTheBackHitSpeedThenEasesBack()
	{
		EnemyBehaviour shooter = Spawned(0);
		Step(20);
		shooter.HitPlayer();
		Step(49);
		// After 49 steps the shooter is down to about 5, the back-hit speed.
		Assert.InRange(shooter.FinalSpeed, 5f, 5.1f);
		Step(20);
		float easing = shooter.FinalSpeed;
		shooter.HitPlayer();
		Step(1);
		// A second hit while easing back does not restart the slowdown: the speed keeps rising.
		Assert.True(shooter.FinalSpeed > easing);
		Step(40);
		Assert.Equal(shooter.EditableSpeed, shooter.FinalSpeed);

		EnemyBehaviour runner = Spawned(1);
		runner.HitPlayer();
		// Scenes sets the runner to die when it hits the player, so it dies at once.
		Assert.True(runner.Dead && runner.EnemyAnimationComponent.IsPlaying("Dead"));
		Step(260);
		runner = Spawned(1);
		Step(10);
		Assert.Equal(10f, runner.FinalSpeed);

		// A shooter does not stop when the player dies during the slowdown.
		shooter.HitPlayer();
		Step(10);
		Post(new Notification(NotificationType.OnPlayerDestroyed));
		float speed = shooter.FinalSpeed;
		Step(50);
		Assert.Equal(speed, shooter.FinalSpeed);
	}

	[Fact]
	public void AHitFromBackSlowsEveryRunningEnemy()
	{
		EnemyBehaviour enemy = Spawned(1);
		Step(20);
		Post(new Notification(NotificationType.OnPlayerHitFromBack));
		Step(25);
		Assert.InRange(enemy.FinalSpeed, 5f, 9f);
	}

	[Fact]
	public void WhenThePlayerIsDestroyedNoBulletsAreFiredAndTheRunnerStops()
	{
		Listen(NotificationType.OnSpawnBullets);
		EnemyBehaviour shooter = Spawned(0);
		EnemyBehaviour runner = Spawned(1);
		GameObject.FindGameObjectWithTag("Player").transform.position = new Vector3(shooter.transform.position.x, 0f, 0f);
		Step(20);
		Post(new Notification(NotificationType.OnPlayerDestroyed));
		Step(50);
		float speed = runner.FinalSpeed;
		Step(400);
		Assert.Empty(posted);
		// The runner, set in Scenes to stop when the player dies, idles and slows, while the
		// shooter keeps 10.
		Assert.True(runner.EnemyAnimationComponent.IsPlaying("Idle"));
		Assert.True(runner.FinalSpeed < speed);
		Assert.Equal(10f, shooter.FinalSpeed);
	}

	[Fact]
	public void PlayAgainReplacesEveryPooledEnemyWithAFreshInactiveOne()
	{
		Post(new Notification(NotificationType.OnSpawnMultipleEnemies));
		GameObject[] before = Enumerable.Range(0, 5).Select(Pooled).ToArray();
		Post(new Notification(NotificationType.OnPressedPlayAgain));
		for(int i = 0; i < 5; i++)
		{
			Assert.NotSame(before[i], Pooled(i));
			Assert.False(Pooled(i).activeSelf);
		}
	}
}
