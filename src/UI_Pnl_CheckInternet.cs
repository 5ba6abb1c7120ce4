/*
 * Each time it is enabled, shows the NeedInternet objects only when GameEnvironment reports a
 * connection, and hides them otherwise.
 */
using UnityEngine;

public class UI_Pnl_CheckInternet : MonoBehaviour
{
    public GameObject[] NeedInternet;

    private void OnEnable()
    {
        foreach (var go in NeedInternet)
            go.SetActive(GameEnvironment.InternetConnect());
    }
}
