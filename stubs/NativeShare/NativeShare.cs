// Stand-in for the NativeShare plugin (the phone's share sheet): records the shares instead.
using UnityEngine;

public class NativeShare : MonoBehaviour
{
    static NativeShare instance;
    public static NativeShare Instance => instance ? instance : instance = new GameObject("NativeShare").AddComponent<NativeShare>();
    public Texture2D WaterMark;
    public bool isProcessing;
    public int ShareCount;
    public Texture2D LastWaterMark;

    public void Share()
    {
        isProcessing = true;
        ShareCount++;
        LastWaterMark = WaterMark;
    }
}
