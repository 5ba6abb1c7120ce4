using UnityEngine;

/// <summary>
/// The race's start point. Without a StartPosition the car starts at this object.
/// </summary>
public class CarSpawn : MonoBehaviour
{
    public static CarSpawn Instance;

    public GameObject StartPosition;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    public GameObject GetStartPosition()
    {
        return StartPosition ? StartPosition : gameObject;
    }
}
