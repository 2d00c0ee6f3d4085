using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The tests share the static hub and scene, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Loads the GamePlay scene as the example does, and leaves nothing registered afterwards.
public abstract class SceneTest : IDisposable
{
	readonly List<KeyValuePair<NotificationType, OnNotificationDelegate>> listeners = new List<KeyValuePair<NotificationType, OnNotificationDelegate>>();
	protected readonly List<string> posted = new List<string>();

	protected SceneTest()
	{
		Scenes.Load("GamePlay");
	}

	public void Dispose()
	{
		foreach(KeyValuePair<NotificationType, OnNotificationDelegate> listener in listeners)
			NotificationCenter.defaultCenter.removeListener(listener.Value, listener.Key);
		Engine.Clear();
		Application.platform = RuntimePlatform.WindowsPlayer;
		LabCave.Bridge.ready.Clear();
		LabCave.Bridge.shown.Clear();
	}

	// Records each note of the type as the example prints it, or hands it to the listener given.
	protected void Listen(NotificationType type, OnNotificationDelegate listener = null)
	{
		listener = listener ?? (note => posted.Add(Program.Describe(note)));
		listeners.Add(new KeyValuePair<NotificationType, OnNotificationDelegate>(type, listener));
		NotificationCenter.defaultCenter.addListener(listener, type);
	}

	protected static void Post(Notification note)
	{
		NotificationCenter.defaultCenter.postNotification(note);
	}

	protected static void Step(int count)
	{
		for(int i = 0; i < count; i++)
			Engine.Step();
	}

	protected static GameObject Pooled(int index)
	{
		return GameObject.Find("GameLogic").transform.GetChild(index).gameObject;
	}

	protected static GameObject[] Active()
	{
		return Enumerable.Range(0, 5).Select(Pooled).Where(enemy => enemy.activeSelf).ToArray();
	}

	// Spawns until the pooled enemy at the index is in play; the others spawned meanwhile go back
	// to the pool.
	protected static EnemyBehaviour Spawned(int index)
	{
		GameObject[] wasActive = Active();
		while(!Pooled(index).activeSelf)
			Post(new Notification(NotificationType.OnSpawnEnemy));
		foreach(GameObject enemy in Active())
			if(enemy != Pooled(index) && !wasActive.Contains(enemy))
				enemy.SetActive(false);
		Step(1);
		return Pooled(index).GetComponent<EnemyBehaviour>();
	}
}
