/*
 * Defines the kinds of notification and the notes posted through NotificationCenter: the base
 * class carries only its type, and each subclass adds one payload, which is a bool, a float, a
 * Vector3 or the data for a pair of bullets. Listeners receive the base class and cast to the
 * subclass they expect.
 */
using UnityEngine;

public enum NotificationType
{
	OnSpawnEnemy,
	OnSpawnMultipleEnemies,
	OnSpeedUp,
	OnTouchedScreenAccel,
	OnPressedPlayAgain,
	OnPressedReturnToMenu,
	OnVideoShown,
	OnSpawnBullets,
	OnEnemyDestroyed,
	OnPlayerDestroyed,
	OnPlayerHitFromBack
}

public class Notification
{
	public NotificationType type;
	
	public Notification(NotificationType type)
	{
		this.type = type;
	}
}

public class BoolNotification : Notification
{
	public bool varBool;
	
	public BoolNotification(NotificationType type, bool varBool) : base(type)
	{
		this.varBool = varBool;
	}
}

public class FloatNotification : Notification
{
	public float varFloat;
	
	public FloatNotification(NotificationType type, float varFloat) : base(type)
	{
		this.varFloat = varFloat;
	}
}

public class Vector3Notification : Notification
{
	public Vector3 varVector3;
	
	public Vector3Notification(NotificationType type, Vector3 varVector3) : base(type)
	{
		this.varVector3 = varVector3;
	}
}

public class BulletNotification : Notification
{
	public string tag;
	public float speed;
	public float damage;
	/// <summary>
	/// In the shooter test, the two points are the left and right gun positions.
	/// </summary>
	public Vector3 firstPoint;
	public Vector3 secondPoint;
	
	public BulletNotification(NotificationType type, string tag, float speed, float damage, Vector3 firstPoint, Vector3 secondPoint) : base(type)
	{
		this.tag = tag;
		this.speed = speed;
		this.damage = damage;
		this.firstPoint = firstPoint;
		this.secondPoint = secondPoint;
	}
}
