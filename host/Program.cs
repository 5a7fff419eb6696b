// The start: a console program that does the host's part, as Unity's player would. It runs the
// frames given on its command line (default 1800, 30 simulated seconds), until the game quits, or
// until Ctrl-C.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public static int Main(string[] args)
	{
		bool stop = false;
		Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop = true; };
		Scenes.Register();
		SceneManager.LoadScene(0);
		int frames = args.Length > 0 ? int.Parse(args[0]) : 1800;
		for (int frame = 1; frame <= frames && !stop && !Engine.hasQuit; frame++) {
			Engine.Step();
			// A user taps through the opening comic, once a second while it is up.
			GameObject comicBg = GameObject.Find("Button Bg");
			if (frame % 60 == 0 && comicBg != null)
				comicBg.GetComponent<Button>().Press();
		}
		Engine.Quit();
		return 0;
	}
}
