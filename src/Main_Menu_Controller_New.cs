/*
 * Returns to the main menu screen. When a Menu_Manager exists, the screen opens through it, which
 * hides the other screens and glides the camera back to Menu_View. Otherwise the controller just
 * activates Main_Menu.
 */
using UnityEngine;

/// <summary>
/// The main menu screen.
/// </summary>
public class Main_Menu_Controller_New : MonoBehaviour
{
    public static Main_Menu_Controller_New Instance;

    public GameObject Main_Menu;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void To_Main_Menu()
    {
        if (Menu_Manager.Instance)
        {
            Menu_Manager.Instance.Open(Main_Menu, Menu_Manager.Instance.Menu_View);
        }
        else
        {
            Main_Menu.SetActive(true);
        }
    }
}
