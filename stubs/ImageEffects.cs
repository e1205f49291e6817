// Stand-in for the camera image effects (renderer side): plain components whose switches the
// scripts set; nothing is rendered.
using UnityEngine;

public class MotionBlur : MonoBehaviour { public bool extraBlur; }
public class CC_Vibrance : MonoBehaviour {}
