/*
 * Main returns 0 on every path that finishes. It steps frames until the preloader shows "100%",
 * sends one input, runs half a second more, then prints the level reached. Child gives each
 * serialized reference its own named child object under the canvas.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// Does what the Unity player does for the first scene: builds the Preloader scene's objects,
// sets their serialized fields, runs frames, and delivers the player's tap once loading is done.
// `--escape` presses Escape on the preloader instead of tapping.
public static class Program
{
	public static int Main(string[] args)
	{
		bool escape = Array.IndexOf(args, "--escape") >= 0;
		// Subscribed first, so any scene load that follows is printed.
		EngineLoop.SceneLoaded += name => Console.WriteLine("scene: " + name);
		Application.LoadLevel("Preloader");

		new GameObject("Game").AddComponent<Game>();

		GameObject canvas = new GameObject("Preloader");
		// Kept inactive while the view's fields are set, so its Unity start-up calls do not run
		// with empty fields; activating it later starts the view.
		canvas.SetActive(false);
		PreloaderModelView view = canvas.AddComponent<PreloaderModelView>();
		Image bar = Child<Image>(canvas, "PreloaderBar");
		Text percent = Child<Text>(canvas, "PreloaderText");
		Button leave = Child<Button>(canvas, "ButtonLeaveScene");
		EngineLoop.SetField(view, "_preloaderBar", bar);
		EngineLoop.SetField(view, "_preloaderText", percent);
		EngineLoop.SetField(view, "_timeToLoad", 2f);
		EngineLoop.SetField(view, "_delayAfterFullLoad", 3f);
		EngineLoop.SetField(view, "_buttonLeaveScene", leave);
		EngineLoop.SetField(view, "_buttonBox", Child<Button>(canvas, "ButtonBox"));
		EngineLoop.SetField(view, "_aliensBlock", new GameObject("AliensBlock"));
		EngineLoop.SetField(view, "_buttonFacebookConnect", Child<Button>(canvas, "ButtonFacebookConnect"));
		EngineLoop.SetField(view, "_boxAnimation", Child<Animation>(canvas, "Box"));
		EngineLoop.SetField(view, "_boxMovementAnimation", Child<Animation>(canvas, "BoxMovement"));
		canvas.SetActive(true);

		// Frames are stepped until the text is exactly "100%"; any other text keeps the loop
		// going.
		while (percent.text != "100%")
		{
			EngineLoop.Step();
		}
		Console.WriteLine("loaded: " + percent.text);
		if (escape)
		{
			EngineLoop.PressKey(KeyCode.Escape);
		}
		else
		{
			leave.onClick.Invoke();
		}
		// Half a second of frames lets the input take effect before the level name is read.
		EngineLoop.Run(0.5f);
		Console.WriteLine("now in: " + Application.loadedLevelName);
		return 0;
	}

	private static T Child<T>(GameObject parent, string name) where T : Component
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child.AddComponent<T>();
	}
}
