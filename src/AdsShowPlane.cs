using UnityEngine;

/// <summary>
/// The component of the Resources prefab "AdsShowPlane".
/// </summary>
public class AdsShowPlane : MonoBehaviour
{
}
