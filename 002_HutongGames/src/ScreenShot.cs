/*
 * Saves a screenshot to the user's Pictures folder when S is pressed, unless filename is empty.
 */
using System;
using UnityEngine;

public class ScreenShot : MonoBehaviour
{
	public void Update()
	{
		if (Input.GetKeyDown(KeyCode.S))
		{
			if (string.IsNullOrEmpty(this.filename))
			{
				return;
			}
			string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
			string path = folderPath + "/" + this.filename + ".png";
			if (this.autoNumber)
			{
				// Appends a rising number until the path is free: with ScreenShot.png present it
				// tries ScreenShot1.png, then ScreenShot2.png, and the counter carries over
				// between presses.
				while (System.IO.File.Exists(path))
				{
					this.screenshotCount++;
					path = string.Concat(new object[] { folderPath, "/", this.filename, this.screenshotCount, ".png" });
				}
			}
			// superSize multiplies the resolution: 4 gives four times the width and height.
			ScreenCapture.CaptureScreenshot(path, this.superSize);
		}
	}

	public string filename = "ScreenShot";

	public bool autoNumber = true;

	public int superSize = 4;

	private int screenshotCount;
}
