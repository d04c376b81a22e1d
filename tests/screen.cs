using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// the engine stand-in and StaticClass keep their state in statics: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// the flight screen as the example builds it, with its files in a folder of the test's own
static class screen
{
	[DllImport("libc")]
	static extern int setenv(string name, string value, int overwrite);

	public static string dir;

	public static void load(bool keepdir = false)
	{
		if (!keepdir)
		{
			dir = Directory.CreateTempSubdirectory().FullName;
			Application.persistentDataPath = dir;
			Directory.SetCurrentDirectory(dir);
			setenv("TMPDIR", dir, 1);
		}
		StaticClass.mblock = 0;
		scene.register();
		SceneManager.load(scene.flight);
		frames(1);
	}

	public static void frames(int n)
	{
		for (int i = 0; i < n; i++)
			Engine.frame();
	}

	public static T get<T>() where T : class => Resources.FindObjectsOfTypeAll<T>().First();
	public static GameObject find(string name) => GameObject.live.First(g => g.name == name);
	public static main controller => get<main>();
	public static dronemanage dm => get<dronemanage>();
}
