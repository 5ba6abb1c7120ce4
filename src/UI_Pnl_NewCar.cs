/*
 * Puts a red "new" dot and an optional green filter dot on a car button. Start loads the two dot
 * prefabs once into shared statics, creates any missing dots as children and hooks the click to
 * Mark. OnEnable shows the red dot when Id + "_Show_State" is 1, a flag UI_Online.ShowCar sets for
 * won cars, and shows the green dot when filtering is on and the car meets every active criterion.
 * Mark clears the flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Pnl_NewCar : MonoBehaviour
{
    public string Id;
    public GameObject ActivateObj;
    public bool FilterCar;
    public GameObject FilterObj;

    static internal GameObject RedDot;
    static internal GameObject GreenDot;

    void Start()
    {
        if (!RedDot)
            RedDot = Resources.Load<GameObject>("New_car");
        if (!GreenDot)
            GreenDot = Resources.Load<GameObject>("filter_car");
        Button thisBtn = GetComponent<Button>();
        thisBtn.onClick.AddListener(Mark);
        if (FilterCar && !FilterObj)
        {
            FilterObj = Instantiate(GreenDot);
            FilterObj.transform.SetParent(transform);
            FilterObj.transform.localPosition = Vector3.zero;
            FilterObj.transform.localScale = Vector3.one;
        }
        if (!ActivateObj)
        {
            ActivateObj = Instantiate(RedDot);
            ActivateObj.transform.SetParent(transform);
            ActivateObj.transform.localPosition = Vector3.zero;
            ActivateObj.transform.localScale = Vector3.one;
        }
        // OnEnable already ran before Start, when the dots did not exist yet, so it runs again
        // now.
        OnEnable();
    }

    public void OnEnable()
    {
        bool showDot = MyPlayerPrefs.GetInt(Id + "_Show_State", 0) == 1;
        if (ActivateObj )
            ActivateObj.SetActive(showDot);
        if (FilterCar && FilterObj)
        {
            FilterObj.SetActive(false);
            if (CarFilter.Use)
            {
                // Id is expected to be "Car_ID_" followed by a number; "Car_ID_12" gives 12.
                string carIdStr = Id.Substring(7);
                CarManager car = GameEnvironment.GetCarByIdx(int.Parse(carIdStr));
                // Each filter is ignored at its "none" value, a negative era or an empty id list,
                // and the car must match every filter that is not ignored.
                if (CarFilter.AspirationFilter == Aspiration.none || car.aspiration == CarFilter.AspirationFilter)
                {
                    if (CarFilter.OriginFilter == CarOrigin.None || car.Car_Origin == CarFilter.OriginFilter)
                    {
                        if (CarFilter.CarTypeFilter == CarType.None || car.car_type == CarFilter.CarTypeFilter)
                        {
                            if(CarFilter.CarEraFilter < 0 || car.car_era == CarFilter.CarEraFilter)
                            {
                                if(CarFilter.CarIdFilters.Length == 0 || CheckCarID(car.Car_ID))
                                FilterObj.SetActive(true);
                            }
                        }
                    }
                }
            }
        }
    }

    private bool CheckCarID(int car_ID)
    {
        foreach (int carID in CarFilter.CarIdFilters)
        {
            if (carID == car_ID)
                return true;
        }
        return false;
    }

    public void Mark()
    {
        MyPlayerPrefs.SetInt(Id + "_Show_State", 0);
        OnEnable();
    }
}
