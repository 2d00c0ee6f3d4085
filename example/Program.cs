/*
 * Runs the game's scripts from the console: each input line is one command that steps the engine,
 * posts a notification to the shared NotificationCenter, calls an EnemyBehaviour method on a
 * pooled enemy, or sets engine or ad-bridge state such as the platform or a ready ad. A listener
 * on every notification type prints each post through Describe, so a command's effects show as
 * "posted" lines. After every line, Report prints what was recorded and, when a script has asked
 * for another level, builds that scene, keeping level equal to the scene now built.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

// The start: loads a scene (GamePlay, or the one named in the first argument) and runs the typed
// commands on it, printing what each caused.
public class Program
{
	const string Usage = "usage: step N | spawn | spawn2 | speedup AMOUNT | touch on|off | damage I AMOUNT | hit I | side I | hitback | playerdead | click NAME | platform NAME | ad TAG | show";
	static string level;

	static void Main(string[] args)
	{
		// float.Parse and the F2 formats follow the current culture, so the invariant culture
		// makes "2.5" parse and print with a dot on any machine.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		// These listeners are added once, and Scenes.Load does not touch the NotificationCenter,
		// so they keep printing after each reload.
		foreach(NotificationType type in Enum.GetValues(typeof(NotificationType)))
			NotificationCenter.defaultCenter.addListener(note => Console.WriteLine("posted " + Describe(note)), type);
		level = args.Length > 0 ? args[0] : "GamePlay";
		Scenes.Load(level);
		string line;
		while((line = Console.ReadLine()) != null)
		{
			if(!Run(line))
				Console.WriteLine(Usage);
			Report();
		}
	}

	public static string Describe(Notification note)
	{
		if(note is BoolNotification boolNote)
			return note.type + " " + boolNote.varBool;
		if(note is FloatNotification floatNote)
			return note.type + " " + floatNote.varFloat;
		if(note is Vector3Notification vectorNote)
			return note.type + " " + vectorNote.varVector3;
		if(note is BulletNotification bullet)
			return note.type + " " + bullet.tag + " speed " + bullet.speed.ToString("F2") + " damage " + bullet.damage + " from " + bullet.firstPoint + " and " + bullet.secondPoint;
		return note.type.ToString();
	}

	// Runs one command; false for an unknown command or a bad argument.
	public static bool Run(string line)
	{
		// An empty or blank line gives no words, so the switch gets "" and falls through to false.
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		try
		{
			switch(words.Length == 0 ? "" : words[0])
			{
			case "step":
				// A count of zero or less steps nothing and still succeeds.
				for(int i = int.Parse(words[1]); i > 0; i--)
					Engine.Step();
				return true;
			case "spawn":
				return Post(new Notification(NotificationType.OnSpawnEnemy));
			case "spawn2":
				return Post(new Notification(NotificationType.OnSpawnMultipleEnemies));
			case "speedup":
				return Post(new FloatNotification(NotificationType.OnSpeedUp, float.Parse(words[1])));
			case "touch":
				return (words[1] == "on" || words[1] == "off") && Post(new BoolNotification(NotificationType.OnTouchedScreenAccel, words[1] == "on"));
			case "hitback":
				return Post(new Notification(NotificationType.OnPlayerHitFromBack));
			case "playerdead":
				return Post(new Notification(NotificationType.OnPlayerDestroyed));
			case "damage":
				// A missing argument throws IndexOutOfRangeException, and an index past the pool
				// throws ArgumentOutOfRangeException, which is an ArgumentException; both end in
				// the catch below and print the usage.
				Enemy(words[1]).ReceiveDamage(float.Parse(words[2]));
				return true;
			case "hit":
				Enemy(words[1]).HitPlayer();
				return true;
			case "side":
				Enemy(words[1]).ForceSide();
				return true;
			case "click":
				GameObject target = GameObject.Find(words[1]);
				if(target != null)
					UICamera.Click(target);
				return target != null;
			case "platform":
				// Enum.Parse takes a member name such as Android; an unknown name throws
				// ArgumentException.
				Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), words[1]);
				return true;
			case "ad":
				LabCave.Bridge.ready.Add(words[1]);
				return true;
			case "show":
				Transform pool = Pool();
				for(int i = 0; i < pool.childCount; i++)
					Console.WriteLine(Show(i, pool.GetChild(i).GetComponent<EnemyBehaviour>()));
				return true;
			}
		}
		catch(Exception e) when(e is FormatException || e is OverflowException || e is ArgumentException || e is IndexOutOfRangeException)
		{
		}
		// Reached by a command that no case matches and by the four caught exception kinds; any
		// other exception ends the program.
		return false;
	}

	static bool Post(Notification note)
	{
		NotificationCenter.defaultCenter.postNotification(note);
		return true;
	}

	static Transform Pool()
	{
		GameObject gameLogic = GameObject.Find("GameLogic");
		if(gameLogic == null)
			throw new ArgumentException("no enemies in this scene");
		return gameLogic.transform;
	}

	// Only an enemy in play can be hit.
	static EnemyBehaviour Enemy(string index)
	{
		GameObject enemy = Pool().GetChild(int.Parse(index)).gameObject;
		if(!enemy.activeSelf)
			throw new ArgumentException("enemy " + index + " is not in play");
		return enemy.GetComponent<EnemyBehaviour>();
	}

	static string Show(int index, EnemyBehaviour enemy)
	{
		Animation animation = enemy.EnemyAnimationComponent;
		// The first of the run, idle and death clip names that the Animation reports playing; an
		// enemy without an Animation, such as the shooter, shows none.
		string clip = animation == null ? null : new string[] { enemy.RunAnimationName, enemy.IdleAnimationName, enemy.DeathAnimationName }.FirstOrDefault(animation.IsPlaying);
		return index + " " + enemy.gameObject.name + (enemy.gameObject.activeSelf ? " active" : " inactive") + " at " + enemy.transform.position
			+ " velocity " + enemy.rigidbody.velocity + " FinalSpeed " + enemy.FinalSpeed.ToString("F2") + (enemy.Dead ? " dead" : " alive") + " clip " + (clip ?? "none");
	}

	// Prints the ads shown and the sounds played, and loads the level asked for.
	static void Report()
	{
		foreach(string tag in LabCave.Bridge.shown)
			Console.WriteLine("ad shown " + tag);
		LabCave.Bridge.shown.Clear();
		GameObject screen = GameObject.Find("HowToPlay");
		if(screen != null && screen.GetComponent<AudioSource>().isPlaying)
			Console.WriteLine("sound played");
		// A script's Application.LoadLevel only records the name, so this comparison is what
		// builds the new scene.
		if(Application.loadedLevelName != level)
		{
			level = Application.loadedLevelName;
			Console.WriteLine("level loaded " + level);
			Scenes.Load(level);
		}
	}
}
