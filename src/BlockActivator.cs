using UnityEngine;

/// <summary>
/// A track object the racing car uses; it stays as the scene set it. DeActivate hides every live
/// block for a replay.
/// </summary>
public class BlockActivator : MonoBehaviour
{
    public static void DeActivate()
    {
        foreach (BlockActivator b in FindObjectsOfType<BlockActivator>())
        {
            b.gameObject.SetActive(false);
        }
    }
}
