using System;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh world with the host's scenes for each test, host commands, and what the screen holds.
/// </summary>
public abstract class Play : IDisposable
{
	protected Play() { Scenes.Register(null); }

	public void Dispose() { Assert.DoesNotContain(Player.log, line => line.StartsWith("Exception")); }

	protected static void Load(string scene, float seconds = 0.05f)
	{
		Application.LoadLevel(scene);
		Player.Wait(seconds);
	}

	protected static void Run(params string[] commands)
	{
		foreach (string command in commands) Program.Do(command);
	}

	/// <summary>Chapter select with the swipe tutorial done, after its opening.</summary>
	protected static void Chapters()
	{
		PlayerPrefs.SetInt("TUTORIAL_PHASE", 2);
		Load("StageSelectScene", 5.5f);
	}

	/// <summary>A level started as the stage select starts it.</summary>
	protected static void Level(int stage, int level)
	{
		StageManager.Instance.stageNum = stage;
		StageManager.Instance.levelNum = level;
		Load(string.Format("Stage{0:00}_Level{1:000}", stage, level));
	}

	/// <summary>The object whose path ends so, active or not; null where there is none.</summary>
	protected static GameObject Obj(string path)
	{
		return Player.All().FirstOrDefault(go => ("/" + Path(go)).EndsWith("/" + path));
	}

	protected static bool Active(string path) { return Obj(path) != null && Obj(path).activeInHierarchy; }
	protected static bool Clickable(string path) { return Active(path) && Obj(path).GetComponent<Collider>().enabled; }
	protected static string Sprite(string path) { return Obj(path).GetComponent<UISprite>().spriteName; }
	protected static int Pref(string key) { return PlayerPrefs.GetInt(key, -1); }
	protected static bool Logged(string text) { return Player.log.Any(line => line.Contains(text)); }
	protected static float CameraY(string name) { return GameObject.Find(name).GetComponent<CameraMove>().curPosY; }

	private static string Path(GameObject go)
	{
		return go.transform.parent == null ? go.name : Path(go.transform.parent.gameObject) + "/" + go.name;
	}
}
