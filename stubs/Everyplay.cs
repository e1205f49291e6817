// Stand-in for the Everyplay recording service: it keeps whether a recording runs and prints
// what it would record and play back; nothing is captured.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Everyplay
{
	private static bool recording, disableSingleCore;
	private static readonly Dictionary<string, object> metadata = new Dictionary<string, object>();

	public static bool IsSingleCoreDevice() { return System.Environment.ProcessorCount == 1; }
	public static void SetDisableSingleCoreDevices(bool disable) { disableSingleCore = disable; }
	public static bool IsRecording() { return recording; }

	public static void StartRecording()
	{
		if (disableSingleCore && IsSingleCoreDevice()) return;
		recording = true;
		Player.Log("Everyplay: recording started");
	}

	public static void StopRecording()
	{
		recording = false;
		Player.Log("Everyplay: recording stopped");
	}

	public static void SetMetadata(string key, object value) { metadata[key] = value; }

	public static void PlayLastRecording()
	{
		Player.Log("Everyplay: playing the last recording (" + string.Join(", ", metadata.Select(p => p.Key + " " + p.Value)) + ")");
	}

	internal static void Reset()
	{
		recording = false;
		metadata.Clear();
	}
}
