// The start: a console program that does the host's part, as Unity's player would.
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public static int Main(string[] args)
	{
		Scenes.Register();
		SceneManager.LoadScene(0);
		float seconds = args.Length > 0 ? float.Parse(args[0]) : 30f;
		for (float t = 0f; t < seconds && !Engine.hasQuit; t += 1f) {
			Engine.RunFor(Mathf.Min(1f, seconds - t));
			// A user taps through the opening comic, once a second while it is up.
			GameObject comicBg = GameObject.Find("Button Bg");
			if (comicBg != null)
				comicBg.GetComponent<Button>().Press();
		}
		Engine.Quit();
		return 0;
	}
}
