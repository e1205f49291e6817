using UnityEngine;

/// <summary>
/// Moves a UI camera up and down for the scrolling screens.
/// </summary>
public class CameraMove : MonoBehaviour
{
	public float curPosY
	{
		get { return transform.localPosition.y; }
	}

	/// <summary>
	/// speed is in units a second, so one frame moves speed times the frame time.
	/// </summary>
	public void MoveY(float speed)
	{
		SetPositionY(curPosY + speed * Time.deltaTime);
	}

	public void SetPositionY(float y)
	{
		Vector3 pos = transform.localPosition;
		pos.y = y;
		transform.localPosition = pos;
	}
}
