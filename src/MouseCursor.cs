using UnityEngine;

/// <summary>
/// Shows the cursor while isOn. With HideOnIdile it hides after IdleTime real seconds without a
/// mouse move. Kept across scene loads like GameManager.
/// </summary>
public class MouseCursor : MonoBehaviour
{
    public static MouseCursor Instance;

    public bool isOn;
    public bool HideOnIdile;
    public float IdleTime = 3;

    private float idle;
    private Vector3 lastPos;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }

    void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    void Update()
    {
        if (Input.mousePosition != lastPos)
        {
            lastPos = Input.mousePosition;
            idle = 0;
        }
        else
        {
            // Real time, so the cursor still hides while a replay is paused.
            idle += Time.unscaledDeltaTime;
        }
        Cursor.visible = isOn && !(HideOnIdile && idle > IdleTime);
    }
}
