using UnityEngine;

/// <summary>
/// The number that a button carries.
/// </summary>
public class SimpleValueContainer : MonoBehaviour
{
	public int Value;
}
