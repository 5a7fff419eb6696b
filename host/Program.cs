// The start: a console program that does the host's part, as Unity's player would.
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public static int Main(string[] args)
	{
		Scenes.Register();
		SceneManager.LoadScene(0);
		Engine.RunFor(args.Length > 0 ? float.Parse(args[0]) : 30f);
		Engine.Quit();
		return 0;
	}
}
