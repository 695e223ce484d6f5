/*
 * Ensures the save folder exists, then saves a PNG of the screen there, named by local time down
 * to milliseconds.
 */
using UnityEngine;

public class ScreenShotUtil
{
	public static void TakeScreenshot()
	{
		SerialisazionUtil.CheckSaveFolder();
		string file = SerialisazionUtil.GetSaveFolder() + "/screenshot_" + System.DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".png";
		ScreenCapture.CaptureScreenshot(file);
		Debug.Log("Screenshot saved: " + file);
	}
}
