using System.Collections.Generic;

public delegate void OnNotificationDelegate(Notification note);

public class NotificationCenter
{
	public static readonly NotificationCenter defaultCenter = new NotificationCenter();
	
	Dictionary<NotificationType, List<OnNotificationDelegate>> listeners = new Dictionary<NotificationType, List<OnNotificationDelegate>>();
	
	public void addListener(OnNotificationDelegate newListener, NotificationType type)
	{
		if(!listeners.ContainsKey(type))
			listeners[type] = new List<OnNotificationDelegate>();
		listeners[type].Add(newListener);
	}
	
	// A new delegate for the same method of the same object equals the one added, so it removes it.
	public void removeListener(OnNotificationDelegate listener, NotificationType type)
	{
		if(listeners.ContainsKey(type))
			listeners[type].Remove(listener);
	}
	
	public void postNotification(Notification note)
	{
		if(!listeners.ContainsKey(note.type))
			return;
		// Listeners may add or remove others while the note is handed round.
		foreach(OnNotificationDelegate listener in listeners[note.type].ToArray())
			listener(note);
	}
}
