using UnityEngine;

/// <summary>
/// A game-wide object, made on first use on an object of its own that lasts across scene loads.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject(typeof(T).Name);
				DontDestroyOnLoad(go);
				instance = go.AddComponent<T>();
			}
			return instance;
		}
	}
}
