/*
 * Start redraws the buttons for GameManager's Current_Shown_Car and records that car's id as
 * Shown_Car_ID. The select and next actions change GameManager's state and then call Start again,
 * and Start is public so Menu_Manager can rerun it when car selection opens.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Car selection's buttons for the shown car: Select when owned, else Buy with its price.
/// </summary>
public class Menu_Buttons : MonoBehaviour
{
    public static Menu_Buttons Instance;

    public GameObject Select_Button;
    public Text Select_Text;
    public GameObject Buy_Button;
    public Text Price_Text;
    public int Car_Count = 1;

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

    public void Start()
    {
        GameManager gm = GameManager.Instance;
        if (!gm || !gm.Current_Shown_Car)
        {
            return;
        }
        CarManager car = gm.Current_Shown_Car.GetComponent<CarManager>();
        gm.Shown_Car_ID = car.Car_ID;
        // A free car counts as owned.
        bool owned = car.Price == 0 || MyPlayerPrefs.GetInt("Car_ID_" + car.Car_ID + "_Owned_State", 0) == 1;
        Select_Button.SetActive(owned);
        Buy_Button.SetActive(!owned);
        // Compares against the selected car, so the label reads "Selected" only for the car
        // already chosen.
        Select_Text.text = car.Car_ID == (int)gm.Selected_Car_ID ? "Selected" : "Select";
        Price_Text.text = car.Price.ToString();
    }

    public void Select_Car_Button()
    {
        GameManager.Instance.Select_Car();
        Start();
    }

    public void Exit_With_Not_Your_Car()
    {
        Main_Menu_Controller_New.Instance.To_Main_Menu();
        GameManager.Instance.Main_Menu_Car_Spawn();
    }

    public void Next_Car()
    {
        GameManager gm = GameManager.Instance;
        // The id wraps around: with Car_Count 3, id 2 goes to 0. At the default of 1, the id is
        // always 0.
        gm.Shown_Car_ID = (gm.Shown_Car_ID + 1) % Car_Count;
        gm.Spawn_Shown_Car();
        Start();
    }
}
