/*
 * Handles clicks on the game-over screen by the name of the touched UI object. On Android or
 * iPhone, PlayAgain shows a rewarded video when one is available and otherwise posts OnVideoShown
 * with false. On other platforms it posts OnPressedPlayAgain, and ReturnToMenu posts
 * OnPressedReturnToMenu.
 */
using UnityEngine;

public class GameOver : MonoBehaviour {
	
	/// <summary>
	/// One message object is reused, with its type rewritten before each post, so Start must run
	/// before the first click.
	/// </summary>
	Notification message;
	BoolNotification videoMessage;
	
	void Start()
	{
		message = new Notification(NotificationType.OnPressedReturnToMenu);
		videoMessage = new BoolNotification(NotificationType.OnVideoShown, false);
	}

	void OnClick () {
		if(UICamera.currentTouch != null)
		{
			if(UICamera.currentTouch.current != null)
			{
				string collider_name = UICamera.currentTouch.current.name;
				if(collider_name == "PlayAgain")
				{
					if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			  		{
			  			if(LabCave.Bridge.isAvailableHZIncentivizedAd("continue-free"))
			  			{
			  				videoMessage.varBool = true;
			  				LabCave.Bridge.showHZIncentivizedAd("continue-free");
			  			}
			  			else
			  			{
			  				videoMessage.varBool = false;
			  				NotificationCenter.defaultCenter.postNotification(videoMessage);
			  			}
			  		}
			  		else
			  		{
			  			message.type = NotificationType.OnPressedPlayAgain;
			  			NotificationCenter.defaultCenter.postNotification(message);
			  		}
				}
				else if(collider_name == "ReturnToMenu")
				{
					message.type = NotificationType.OnPressedReturnToMenu;
					NotificationCenter.defaultCenter.postNotification(message);
				}
			}
		}
	}
}
