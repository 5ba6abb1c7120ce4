using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A car of DL_Cars/Car_ID_n: shop data, paint and wheels. Instance is set in Start, so a ghost
/// whose CarManager is disabled right after Instantiate never takes it.
/// </summary>
public class CarManager : MonoBehaviour
{
    public static CarManager Instance;

    public int Car_ID;
    public int Price;
    public float Score_Multiplier = 1;
    public int car_era;
    public Aspiration aspiration;
    public CarOrigin Car_Origin;
    public CarType car_type;
    public Sprite CarPic;
    public AudioClip Select_Car_Sound;

    public int Paint_ID;
    public int Wheel_ID;
    public int Shopping_Wheel_ID;

    public Transform Wheel_Position_FL;
    public Transform Wheel_Position_FR;
    public Transform Wheel_Position_RL;
    public Transform Wheel_Position_RR;
    public GameObject StopLight;
    public Renderer Body;
    public Text NameText;

    // The car slides when it moves faster than SlideSpeed and its velocity is more than
    // SlideAngle degrees off its length.
    public float SlideSpeed = 2;
    public float SlideAngle = 15;

    void Start()
    {
        Instance = this;
        Update_Car();
    }

    void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    public void Update_Car()
    {
        // Saved by Wheel_Buttons.Purchase_Wheels. The paint is not saved, so Paint_ID stays.
        Wheel_ID = MyPlayerPrefs.GetInt("Car_ID_" + Car_ID + "_Wheel", Wheel_ID);
        Update_Color();
        Update_Wheels();
    }

    public void Update_Color()
    {
        if (Body && GameManager.Instance && Paint_ID < GameManager.Instance.Car_Colors.Length)
            Body.material = GameManager.Instance.Car_Colors[Paint_ID];
    }

    public void Update_Wheels()
    {
        SetWheels(Wheel_ID);
    }

    public void Update_Shop_Wheels()
    {
        SetWheels(Shopping_Wheel_ID);
    }

    private void SetWheels(int id)
    {
        if (!GameManager.Instance || id >= GameManager.Instance.WheelsList.Length)
            return;
        foreach (Transform pos in new[] { Wheel_Position_FL, Wheel_Position_FR, Wheel_Position_RL, Wheel_Position_RR })
        {
            // Removed at once: RaceRecorder.GetReady reads GetChild(0) right after this.
            if (pos.childCount > 0)
                DestroyImmediate(pos.GetChild(0).gameObject);
            Transform m = Instantiate(GameManager.Instance.WheelsList[id].Model, pos).transform;
            m.localPosition = Vector3.zero;
            m.localRotation = Quaternion.identity;
        }
    }

    public void SetName(string racer)
    {
        if (NameText) NameText.text = racer;
    }

    public bool Smoke()
    {
        Rigidbody rb = GetComponent<Rigidbody>();
        if (!rb) return false;
        Vector3 v = rb.velocity;
        // The sideways share of the speed, so driving straight backwards is no slide.
        return v.magnitude > SlideSpeed && Mathf.Abs(Vector3.Dot(v.normalized, transform.right)) > Mathf.Sin(SlideAngle * Mathf.Deg2Rad);
    }

    public bool Light()
    {
        return StopLight && StopLight.activeSelf;
    }

    public void MuteSound()
    {
        foreach (AudioSource a in GetComponentsInChildren<AudioSource>(true))
            a.volume = 0;
    }
}
