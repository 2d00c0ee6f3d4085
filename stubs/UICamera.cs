// Stand-in for NGUI's UICamera: the touch that the scripts read, the click delegate, and Click,
// which does what NGUI does when an object is clicked.
using UnityEngine;

public class UICamera
{
	public class MouseOrTouch
	{
		public GameObject current;
	}

	public delegate void VoidDelegate(GameObject go);

	public static MouseOrTouch currentTouch;
	public static VoidDelegate onClick;

	public static void Click(GameObject go)
	{
		currentTouch = new MouseOrTouch();
		currentTouch.current = go;
		if (onClick != null)
			onClick(go);
		go.SendMessage("OnClick");
	}
}
