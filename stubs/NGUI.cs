// Stand-in for NGUI, the UI library the menus are made with (no registry serves it), written from
// the scripts' calls: widgets hold their sprite name, text and colour; a click reaches
// UIButtonMessage through OnClick; a slider moved by the finger tells its receiver; tweens run
// their time and stop. Nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public void MakePixelPerfect() {}
}

public class UISprite : UIWidget { public string spriteName; }
public class UILabel : UIWidget { public string text; }
public class UIButton : MonoBehaviour {}
public class UIPanel : MonoBehaviour { public float alpha = 1f; }

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	// Sends functionName, with the clicked object, to the target or, without one, to this object.
	void OnClick()
	{
		if (enabled && !string.IsNullOrEmpty(functionName))
			(target != null ? target : gameObject).SendMessage(functionName, gameObject);
	}
}

public class UISlider : MonoBehaviour
{
	public float sliderValue = 1f;
	public GameObject eventReceiver;

	/// <summary>The finger moves the thumb: the new value goes to the receiver's OnSliderChange.</summary>
	public void Slide(float value)
	{
		sliderValue = Mathf.Clamp01(value);
		if (eventReceiver != null) eventReceiver.SendMessage("OnSliderChange", sliderValue);
	}
}

public static class NGUITools
{
	public static float soundVolume = 1f;
	public static void SetActive(GameObject go, bool state) { if (go != null) go.SetActive(state); }
	public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }
}

public class UITweener : MonoBehaviour
{
	public float delay;
	public float duration = 1f;
	private float elapsed;

	public void Reset() { elapsed = 0f; }

	// Plays from factor 0 to 1 after the delay, in real time, then turns itself off.
	void Update()
	{
		elapsed += Time.unscaledDeltaTime;
		float factor = Mathf.Clamp01((elapsed - delay) / duration);
		Sample(factor);
		if (factor >= 1f) enabled = false;
	}

	protected virtual void Sample(float factor) {}
}

public class TweenAlpha : UITweener
{
	public float alpha = 1f;
	protected override void Sample(float factor) { alpha = factor; }
}

public class TweenPosition : UITweener {}
public class TweenScale : UITweener {}
public class TweenColor : UITweener {}

public class Localization
{
	public static readonly Localization instance = new Localization();
	public string currentLanguage = "English";
}
