/*
 * Runs the game's scripts from console commands and prints the resulting object tree after each
 * one. Main registers the scenes and the prefs file, queues LogoScene and runs one second of
 * frames so that the load happens before the first print. Each line then goes through Do: Command
 * turns it into input or into a direct call on the level's controllers, and Do always adds one
 * more frame. Screen and Print walk the active scene roots depth first. The prefs command prints
 * the saved keys instead of the tree.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// The start: runs the game from LogoScene and takes typed commands until quit or the end of input.
/// </summary>
public static class Program
{
	public static void Main()
	{
		Player.output = Console.WriteLine;
		// Register resets the world and the prefab table, so it must come before any load;
		// LoadLevel only queues the scene, and it is built at the end of the first of Wait's 60
		// frames.
		Scenes.Register("playerprefs.txt");
		Application.LoadLevel("LogoScene");
		Player.Wait(1f);
		Console.Write(Screen());
		// Input ends at end of stream or at a trimmed "quit"; anything else, even an empty line,
		// is a command.
		for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit"; )
		{
			Do(line);
			Console.Write(line.Trim() == "prefs" ? Prefs() : Screen());
		}
	}

	/// <summary>One command: what a player's finger or key does, or what the level's gameplay calls, and a frame after it.</summary>
	public static void Do(string line)
	{
		Command(line);
		Player.Step();
	}

	private static void Command(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, 2);
		string arg = words.Length > 1 ? words[1].Trim() : string.Empty;
		// These commands call the Controller or HUDController found on the level's Game object, so
		// outside a level they would act on nothing.
		if (new[] { "clear", "fail", "relic", "boss" }.Contains(words[0]) && Player.Find<Controller>() == null)
		{
			Player.Log("not in a level");
			return;
		}
		switch (words[0])
		{
			case "click":
				if (!Player.Click(arg)) Player.Log("nothing to click at " + arg);
				// A click gets this frame and the one Do adds.
				Player.Step();
				break;
			case "key":
				// Any argument is ignored and the key is always Escape; KeyUp runs its own frame.
				Player.KeyUp(KeyCode.Escape);
				break;
			case "swipe":
				// Any argument other than "up" swipes down.
				Swipe(arg == "up" ? 30f : -30f);
				break;
			case "slide":
				// The argument is "path value", split at the last space:
				// "Popup_Windows/Panel/SoundController/FXControll/Slider 0.5" gives that path and
				// 0.5.
				int space = arg.LastIndexOf(' ');
				GameObject slider = space > 0 ? GameObject.Find(arg.Substring(0, space)) : null;
				if (slider == null || slider.GetComponent<UISlider>() == null) Player.Log("nothing to slide at " + arg);
				else slider.GetComponent<UISlider>().Slide(float.Parse(arg.Substring(space + 1)));
				Player.Step();
				break;
			case "wait":
				float seconds;
				// A number that does not parse runs no extra frames.
				if (float.TryParse(arg, out seconds)) Player.Wait(seconds);
				break;
			case "clear":
			case "fail":
				Player.Find<Controller>().Draw(words[0] == "clear");
				Player.Step();
				break;
			case "relic":
				GlobalData.Instance.curGetItem++;
				Player.Find<HUDController>().StartEffect();
				Player.Step();
				break;
			case "boss":
				GlobalData.Instance.bossMode = GlobalData.Instance.BossDrawCheck = true;
				PlayerPrefs.SetInt("GET_ITEMS", GlobalData.Instance.curGetItem);
				Player.Step();
				break;
			case "prefs":
			// These only get the frame that Do adds; the print in Main chooses what is shown.
			case "show":
				break;
			default:
				Player.Log("unknown command: " + line);
				break;
		}
	}

	/// <summary>The finger pressed, moved up (step above 0) or down over ten frames, and lifted.</summary>
	private static void Swipe(float step)
	{
		// Eleven pressed frames from y 400 to y 700 going up (step 30), or down to y 100, then a
		// release at the last height.
		for (int i = 0; i <= 10; ++i)
		{
			Player.Mouse(400f + step * i, true);
			Player.Step();
		}
		Player.Mouse(400f + step * 10, false);
		Player.Step();
	}

	/// <summary>The scene's name and its active objects, each with its sprite, text and colour, and (off) where its collider is off.</summary>
	public static string Screen()
	{
		StringBuilder screen = new StringBuilder(string.Format("== {0} == language {1}, effects volume {2}\n", Application.loadedLevelName, Localization.instance.currentLanguage, NGUITools.soundVolume));
		foreach (GameObject go in Player.Roots) Print(go, 0, screen);
		return screen.ToString();
	}

	private static void Print(GameObject go, int depth, StringBuilder screen)
	{
		// An inactive object hides its whole subtree as well.
		if (!go.activeSelf) return;
		screen.Append(' ', depth * 2).Append(go.name);
		UISprite sprite = go.GetComponent<UISprite>();
		UILabel label = go.GetComponent<UILabel>();
		Collider collider = go.GetComponent<Collider>();
		AudioSource audio = go.GetComponent<AudioSource>();
		UISlider slider = go.GetComponent<UISlider>();
		CameraMove camera = go.GetComponent<CameraMove>();
		if (sprite != null && sprite.spriteName != null) screen.Append(" [" + sprite.spriteName + "]");
		if (label != null && label.text != null) screen.Append(" \"" + label.text + "\"");
		// Channels are truncated, so grey 0.5 gives 127, printed #7F7F7F; white prints nothing.
		if (label != null && !label.color.Equals(Color.white)) screen.AppendFormat(" #{0:X2}{1:X2}{2:X2}", (int)(label.color.r * 255), (int)(label.color.g * 255), (int)(label.color.b * 255));
		if (collider != null && !collider.enabled) screen.Append(" (off)");
		if (camera != null) screen.Append(" (y " + camera.curPosY + ")");
		if (slider != null) screen.Append(" (slider " + slider.sliderValue + ")");
		if (audio != null) screen.Append(" (volume " + audio.volume + (audio.isPlaying ? ", playing)" : ")"));
		screen.Append('\n');
		foreach (Transform child in go.transform) Print(child.gameObject, depth + 1, screen);
	}

	private static string Prefs()
	{
		// A key stored as a string is printed as such, otherwise as its int value.
		return string.Concat(PlayerPrefs.Keys.OrderBy(k => k).Select(k => k + " = " + PlayerPrefs.GetString(k, PlayerPrefs.GetInt(k).ToString()) + "\n"));
	}
}
