using UnityEngine;

/// <summary>
/// A race's card in the menu: its cup shows when the race is complete.
/// </summary>
public class RaceBlock : MonoBehaviour
{
    public int Challenge_ID;
    public GameObject Cup;

    public void Start()
    {
        Cup.SetActive(MyPlayerPrefs.GetInt("Challenge_" + Challenge_ID + "_Complete_state", 0) == 1);
    }
}
