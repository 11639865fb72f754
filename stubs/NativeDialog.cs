// Stand-in for the phone's native two-button alert (a plug-in that can't be had here): it logs the
// alert, keeps it as the open one, and a host or a test presses a button.
using System;
using UnityEngine;

public enum MNDialogResult { PRESSED_POSITIVE, PRESSED_NEGATIVE }

public class MobileNativeDialog
{
	public static MobileNativeDialog open;
	public readonly string title, message, yes, no;
	public event Action<MNDialogResult> OnComplete;

	public MobileNativeDialog(string title, string message, string yes, string no)
	{
		this.title = title;
		this.message = message;
		this.yes = yes;
		this.no = no;
		open = this;
		Debug.Log("Alert: " + title + ": " + message + " [" + yes + "] [" + no + "]");
	}

	public void Press(MNDialogResult result)
	{
		open = null;
		OnComplete?.Invoke(result);
	}
}
