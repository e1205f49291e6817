/*
 * Syncs a UI slider with the sound volume, copying each change to NGUITools and
 * GlobalData.fxVolume.
 */
using UnityEngine;

[RequireComponent(typeof(UISlider))]
public class FxController : MonoBehaviour {
	
	private UISlider slider;
	
	void Awake(){
		slider = GetComponent<UISlider>();
		slider.sliderValue = NGUITools.soundVolume;
		slider.eventReceiver = gameObject;
	}
	
	void OnSliderChange(float val){
		NGUITools.soundVolume = val;
		GlobalData.Instance.fxVolume = val;
	}
}
