// Stand-in for the image effects VignetteAndChromaticAberration (Standard Assets) and AmplifyMotionEffect (Amplify Motion): plain behaviours, no renderer.
namespace UnityStandardAssets.ImageEffects
{
    public class VignetteAndChromaticAberration : UnityEngine.MonoBehaviour { }
}

public class AmplifyMotionEffect : UnityEngine.MonoBehaviour { }
