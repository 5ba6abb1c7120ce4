/*
 * Shows one screen at a time among the main menu, car selection and deals screens. Open switches
 * the active screen and sets the view target. LateUpdate eases the menu camera toward that view
 * each frame, starting from Menu_View.
 */
using UnityEngine;

/// <summary>
/// The main menu's screens. The menu camera (Menu_Camera_Transform, cleared while a screenshot
/// borrows it) glides to the open screen's view point.
/// </summary>
public class Menu_Manager : MonoBehaviour
{
    public static Menu_Manager Instance;

    public Transform Menu_Camera_Transform;
    public Transform Menu_View;
    public Transform Car_Selection_View;
    public GameObject Car_Selection_Menu;
    public GameObject Deals_Screen;

    Transform view;

    void Awake()
    {
        Instance = this;
        view = Menu_View;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    void LateUpdate()
    {
        if (Menu_Camera_Transform && view)
        {
            // k is capped at 1 so a long frame snaps to the view instead of overshooting. At 60
            // fps, k ≈ 0.083, so the camera covers about 8% of the remaining gap each frame.
            float k = Mathf.Min(1f, Time.deltaTime * 5f);
            Menu_Camera_Transform.position = Vector3.Lerp(Menu_Camera_Transform.position, view.position, k);
            Menu_Camera_Transform.rotation = Quaternion.Lerp(Menu_Camera_Transform.rotation, view.rotation, k);
        }
    }

    public void To_Car_Selection_Menu()
    {
        Open(Car_Selection_Menu, Car_Selection_View);
        if (Menu_Buttons.Instance)
        {
            // The buttons are refreshed after the screen is active, so they reflect the car shown
            // now.
            Menu_Buttons.Instance.Start();
        }
    }

    public void To_Deals_Screen()
    {
        Open(Deals_Screen, Menu_View);
    }

    /// <summary>
    /// Shows screen and hides the other menu screens.
    /// </summary>
    internal void Open(GameObject screen, Transform v)
    {
        Main_Menu_Controller_New m = Main_Menu_Controller_New.Instance;
        // Null entries are skipped, so a missing main menu controller or screen causes no error.
        foreach (GameObject s in new GameObject[] { m ? m.Main_Menu : null, Car_Selection_Menu, Deals_Screen })
        {
            if (s)
            {
                s.SetActive(s == screen);
            }
        }
        // The camera moves over the following LateUpdates, not at once.
        view = v;
    }
}
