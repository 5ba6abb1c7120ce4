/*
 * A persistent singleton that holds player money, car selection, control type and GUI sounds.
 * Awake keeps the first instance across scenes and destroys any later one. Start picks speed units
 * from the system language, loads the control type and money from MyPlayerPrefs, and applies the
 * control mode to RCC_Settings. Setting Player_Money notifies BalanceAdd. The spawn methods load
 * prefabs from "DL_Cars/Car_ID_<id>" in Resources at a spawn point and keep a single shown car,
 * destroying the previous one.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    #region Переменные

    /// <summary>
    /// Set by the first Awake and used as the shared access point.
    /// </summary>
    public static GameManager Instance;

    /// <summary>
    /// ObscuredInt from CodeStage AntiCheat keeps the value obscured in memory and converts
    /// implicitly to int.
    /// </summary>
    private ObscuredInt player_Money;
    /// <summary>
    /// Used as the balance when no "Player_Money" value has been saved.
    /// </summary>
    public int Default_Player_Money;

    /// <summary>
    /// Persisted under "Selected_Car_ID". Shown_Car_ID is the car being browsed, used only by
    /// Spawn_Shown_Car.
    /// </summary>
    public ObscuredInt Selected_Car_ID;
    public int Shown_Car_ID;
    /// <summary>
    /// 1 means UI buttons, 2 accelerometer and 3 steering wheel, matching the branches in Start.
    /// </summary>
    public int Control_Type;

    public GameObject Current_Shown_Car;
    public GameObject Current_Selected_Car;

    public Wheel[] WheelsList;

    public Material[] Car_Colors;
    public GameObject Spawn_Position;
    public string Selected_Car_String;

    public AudioSource GUISound;
    public AudioClip GUIExit;
    public AudioClip GUIReject;
    public AudioClip GUIui;

#pragma warning disable

    /// <summary>
    /// Enabled or disabled by LoadLevelScreen and OnLevelWasLoaded.
    /// </summary>
    public AudioListener AL;

    /// <summary>
    /// Stays false until the first assignment, so loading the saved money in Start does not play
    /// the balance-change display.
    /// </summary>
    private bool pm;

    #endregion

    #region Функции

    public void PlaySound(AudioClip clip)
    {
        // Volume is reset to full before each one-shot GUI sound.
        GUISound.volume = 1;
        GUISound.PlayOneShot(clip);
    }

    public int Player_Money
    {
        get
        {
            return player_Money;
        }
        set
        {
            // Show gets the old and new amounts, and only when the value really changes after the
            // first assignment.
            if (BalanceAdd.Instance && pm && player_Money != value)
            {
                BalanceAdd.Instance.Show(player_Money, value);
            }

            pm = true;
            player_Money = value;
            if (BalanceAdd.Instance)
            {
                // OnEnable is called on every assignment, even when the amount is unchanged.
                BalanceAdd.Instance.OnEnable();
            }

        }
    }

    #region OnMethods

    void Awake()
    {
        // A later GameManager, for example from a reloaded scene, destroys itself at once. Its
        // Start never runs, so the first instance keeps its state.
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

    // Use this for initialization
    public void Start()
    {
        // English uses MPH; every other system language uses KMH.
        if (Application.systemLanguage == SystemLanguage.English)
        {
            RCC_Settings.Instance.units = RCC_Settings.Units.MPH;
        }
        else
        {
            RCC_Settings.Instance.units = RCC_Settings.Units.KMH;
        }

        // Values other than 1 to 3 match none of the branches below and leave RCC_Settings
        // untouched.
        Control_Type = MyPlayerPrefs.GetInt("Control_Type", 1);
        Player_Money = MyPlayerPrefs.GetInt("Player_Money", Default_Player_Money);

        if (Control_Type == 1)
        {
            Controls_UI();
        }
        if (Control_Type == 2)
        {
            Controls_Accelerometer();
        }
        if (Control_Type == 3)
        {
            Controls_Wheel();
        }
    }

    #endregion

    // Controls
    public void Controls_Accelerometer()
    {
        // Each Controls_ method sets both RCC steering flags and saves its own type number. Start
        // calls them on startup, and GamePause calls them when the player switches.
        RCC_Settings.Instance.useAccelerometerForSteering = true;
        RCC_Settings.Instance.useSteeringWheelForSteering = false;
        MyPlayerPrefs.SetInt("Control_Type", 2);
    }

    public void Controls_Wheel()
    {
        RCC_Settings.Instance.useAccelerometerForSteering = false;
        RCC_Settings.Instance.useSteeringWheelForSteering = true;
        MyPlayerPrefs.SetInt("Control_Type", 3);
    }

    public void Controls_UI()
    {
        RCC_Settings.Instance.useAccelerometerForSteering = false;
        RCC_Settings.Instance.useSteeringWheelForSteering = false;
        MyPlayerPrefs.SetInt("Control_Type", 1);
    }

    public void Save_Game()
    {
        // Saves money and, if the top panel exists, lets it save its own data.
        MyPlayerPrefs.SetInt("Player_Money", Player_Money);
        if (UI_Pnl_Top.Instance)
        {
            UI_Pnl_Top.Instance.SaveData();
        }

    }

    //Check Player balance and buy car or show balans
    public void Buy_Car()
    {
        // Buying is allowed when money equals the price, so 1000 money and a price of 1000 leaves
        // 0.
        if (Player_Money >= CarManager.Instance.Price)
        {
            Player_Money = Player_Money - CarManager.Instance.Price;

            MyPlayerPrefs.SetInt("Player_Money", Player_Money);
            // "Car_ID_<id>_Owned_State" set to 1 marks the car as owned. Money is saved before the
            // car display refreshes.
            MyPlayerPrefs.SetInt("Car_ID_" + CarManager.Instance.Car_ID + "_Owned_State", 1);
            CarManager.Instance.Update_Car();
            Menu_Buttons.Instance.Select_Car_Button(); // Auto Select Car on Buy
        }
        else
        {
            OpenShop();
        }
    }

    public void OpenShop()
    {
        // The blink always runs. The shop opens only on mobile with a connection, and
        // InternetConnect blocks on DNS lookups.
        BalanceAdd.Instance.Blink(0.5f);
        if (Application.isMobilePlatform && GameEnvironment.InternetConnect())
        {
            StartCoroutine(OpenIAP());
        }
    }

    private IEnumerator OpenIAP()
    {
        // Waits 0.5 s of scaled time, then leaves the car view and opens the deals screen.
        yield return new WaitForSeconds(0.5f);
        Menu_Buttons.Instance.Exit_With_Not_Your_Car();
        Menu_Manager.Instance.To_Deals_Screen();
    }

    public void Select_Car()
    {
        // Promotes the shown car to selected and saves its ID. The sound then plays from the scene
        // object named "Select_Car_Sound".
        Current_Selected_Car = Current_Shown_Car;
        Selected_Car_ID = Current_Selected_Car.GetComponent<CarManager>().Car_ID;
        MyPlayerPrefs.SetInt("Selected_Car_ID", Selected_Car_ID);
        //Play car selected sound

        GameObject.Find("Select_Car_Sound").GetComponent<AudioSource>().PlayOneShot(Current_Selected_Car.GetComponent<CarManager>().Select_Car_Sound);
    }

    public void Main_Menu_1st_Car_Spawn()
    {
        // Same as Main_Menu_Car_Spawn but with no previous car to destroy. The car is spawned in
        // showroom state: engine off, starting, and not controllable.
        Spawn_Position = GameObject.Find("Car_Spawn_Position");

        // Uses the saved ID, with the current field value as the fallback.
        Selected_Car_ID = MyPlayerPrefs.GetInt("Selected_Car_ID", Selected_Car_ID);
        Selected_Car_String = "DL_Cars/Car_ID_" + Selected_Car_ID;

        Current_Shown_Car = Instantiate(Resources.Load(Selected_Car_String) as GameObject, Spawn_Position.transform.position, Spawn_Position.transform.rotation); //Spawn Car2

        Current_Shown_Car.GetComponent<RCC_CarControllerV3>().engineRunning = false;
        Current_Shown_Car.GetComponent<RCC_CarControllerV3>().engineStarting = true;
        Current_Shown_Car.GetComponent<RCC_CarControllerV3>().canControl = false;

        Current_Selected_Car = Current_Shown_Car;
    }

    public void Main_Menu_Car_Spawn()
    {
        // Removes the previously shown car before spawning the new one.
        Destroy(Current_Shown_Car);
        Spawn_Position = GameObject.Find("Car_Spawn_Position");

        Selected_Car_ID = MyPlayerPrefs.GetInt("Selected_Car_ID", Selected_Car_ID);
        Selected_Car_String = "DL_Cars/Car_ID_" + Selected_Car_ID;

        Current_Shown_Car = Instantiate(Resources.Load(Selected_Car_String) as GameObject, Spawn_Position.transform.position, Spawn_Position.transform.rotation); //Spawn Car2

        Current_Shown_Car.GetComponent<RCC_CarControllerV3>().engineRunning = false;
        Current_Shown_Car.GetComponent<RCC_CarControllerV3>().engineStarting = true;
        Current_Shown_Car.GetComponent<RCC_CarControllerV3>().canControl = false;

        Current_Selected_Car = Current_Shown_Car;
    }

    public void Active_Car_Spawn(Vector3 shift)
    {
        Destroy(Current_Shown_Car);
        if (CarSpawn.Instance)
        {
            // A CarSpawn start position takes priority over the named scene object.
            Spawn_Position = CarSpawn.Instance.GetStartPosition();
        }
        else
        {
            Spawn_Position = GameObject.Find("Car_Spawn_Position");
        }
        Selected_Car_ID = MyPlayerPrefs.GetInt("Selected_Car_ID", Selected_Car_ID);
        Selected_Car_String = "DL_Cars/Car_ID_" + Selected_Car_ID;
        // The shift is in the spawn point's local space, so (2,0,0) places the car 2 units along
        // the spawn's right axis. The controller flags are not changed, so this car stays
        // drivable.
        var pos = Spawn_Position.transform.position + Spawn_Position.transform.TransformDirection(shift);
        Current_Shown_Car = Instantiate(Resources.Load(Selected_Car_String) as GameObject, pos, Spawn_Position.transform.rotation); //Spawn Car2

        Current_Selected_Car = Current_Shown_Car;

    }

    public void Spawn_Shown_Car()
    {
        Destroy(Current_Shown_Car);
        // Uses Shown_Car_ID and the Spawn_Position from an earlier spawn call, and leaves
        // Current_Selected_Car unchanged.
        Selected_Car_String = "DL_Cars/Car_ID_" + Shown_Car_ID;
        Current_Shown_Car = Instantiate(Resources.Load(Selected_Car_String) as GameObject, Spawn_Position.transform.position, Spawn_Position.transform.rotation); //Spawn Car2

        Current_Shown_Car.GetComponent<RCC_CarControllerV3>().engineRunning = false;
        Current_Shown_Car.GetComponent<RCC_CarControllerV3>().engineStarting = true;
        Current_Shown_Car.GetComponent<RCC_CarControllerV3>().canControl = false;

    }

    public void OnLevelWasLoaded(int level)
    {
        // Unity sends this after each scene load. It frees unused assets and enables the listener
        // only for build index 1.
        Resources.UnloadUnusedAssets();
        AL.enabled = level == 1;
    }
    #endregion
}
