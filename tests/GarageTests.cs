/*
 * Tests the garage shops: buying a car, fitting and buying wheels, the new-car and filter markers,
 * and the restriction panel's exit. Each purchase is checked in GameManager money, in
 * MyPlayerPrefs and in the animated balance text, and repeated with the network unreachable, where
 * nothing is bought and the balance text is disabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GarageTests : World
{
    /// <summary>
    /// -1 as the default tells a missing key from a stored 0.
    /// </summary>
    static int Pref(string k) => MyPlayerPrefs.GetInt(k, -1);

    [Fact]
    public void BuyCarInGarage()
    {
        Menu();
        var gm = GameManager.Instance;
        var mb = Menu_Buttons.Instance;
        var bal = BalanceAdd.Instance.Balance;
        Menu_Manager.Instance.To_Car_Selection_Menu();
        mb.Next_Car();
        Host.Frame();
        Assert.Equal(1, CarManager.Instance.Car_ID);
        Assert.Equal("15000", mb.Price_Text.text);
        Assert.True(mb.Buy_Button.activeSelf && !mb.Select_Button.activeSelf);
        gm.Buy_Car();
        Assert.Equal(5000, gm.Player_Money);
        Assert.Equal(5000, Pref("Player_Money"));
        Assert.Equal(1, Pref("Car_ID_1_Owned_State"));
        Assert.Equal(1, Pref("Selected_Car_ID"));
        Assert.Equal("Car_1_Select", GameObject.Find("Select_Car_Sound").GetComponent<AudioSource>().LastOneShot.name);
        Assert.Equal("Selected", mb.Select_Text.text);
        // The balance text counts down: 20000 at once, 12500 after 0.5 s (halfway through the
        // 15000 price), 5000 after another 0.5 s.
        Assert.Equal("20000", bal.text);
        Host.Frame(0.5f);
        Assert.Equal("12500", bal.text);
        Host.Frame(0.5f);
        Assert.Equal("5000", bal.text);

        Application.internetReachability = NetworkReachability.NotReachable;
        mb.Next_Car();
        Host.Frame();
        gm.Buy_Car();
        Assert.Equal(5000, gm.Player_Money);
        Assert.Equal(-1, Pref("Car_ID_2_Owned_State"));
        Assert.False(bal.enabled);
        // Leaving on a car not owned goes back to car 1, the last one bought, and to the main
        // menu.
        mb.Exit_With_Not_Your_Car();
        Host.Frame();
        Assert.Equal(1, CarManager.Instance.Car_ID);
        Assert.True(Main_Menu_Controller_New.Instance.Main_Menu.activeSelf);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void WheelShop()
    {
        Menu();
        var gm = GameManager.Instance;
        var p = UI("Wheels").transform;
        var t = UI("Btn", p);
        // t is the row template Wheel_Buttons copies; it stays inactive and the filled list holds
        // three children.
        t.AddComponent<Button>(); t.AddComponent<Image>(); t.AddComponent<UI_Pnl_NewCar>();
        var wb = Add<Wheel_Buttons>("WB", w => { w.BtnPref = t; w.Wheel_Buy_Button = UI("Buy"); w.Wheel_Price_Text = Txt("Price"); });
        Host.Frame();
        var car = CarManager.Instance;
        string Fitted() => car.Wheel_Position_FL.GetChild(0).name;
        Assert.Equal(3, p.childCount);
        Assert.False(t.activeSelf);
        Assert.Equal("Wheel_ID_2", p.GetChild(2).GetComponent<UI_Pnl_NewCar>().Id);
        Assert.False(wb.Wheel_Buy_Button.activeSelf);
        p.GetChild(2).GetComponent<Button>().onClick.Invoke();
        // The wheel swap is delayed: still the old wheel after 0.25 s, the chosen one after 0.35
        // s.
        Host.Run(0.25f);
        Assert.Equal("Wheel_0(Clone)", Fitted());
        Host.Run(0.1f);
        Assert.Equal("Wheel_2(Clone)", Fitted());
        Assert.Equal("2000 Cr.", wb.Wheel_Price_Text.text);
        Assert.True(wb.Wheel_Buy_Button.activeSelf);

        Application.internetReachability = NetworkReachability.NotReachable;
        gm.Player_Money = 1000;
        wb.Purchase_Wheels();
        Assert.Equal(1000, gm.Player_Money);
        Assert.Equal(-1, Pref("Car_ID_0_Wheel"));
        Assert.False(BalanceAdd.Instance.Balance.enabled);
        // Leaving without buying puts wheel 0 back on.
        wb.Exit_Without_Buying();
        Assert.Equal("Wheel_0(Clone)", Fitted());
        gm.Player_Money = 20000;
        wb.Purchase_Wheels();
        Assert.Equal(2, Pref("Car_ID_0_Wheel"));
        // 20000 minus the 2000 price.
        Assert.Equal(18000, Pref("Player_Money"));
        Assert.False(wb.Wheel_Buy_Button.activeSelf);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void NewMarkersFilterAndRestriction()
    {
        Menu();
        MyPlayerPrefs.SetInt("Car_ID_1_Show_State", 1);
        var m = new UI_Pnl_NewCar[3];
        // Each marker's Id comes from the second character of its name, so C0..C2 become
        // Car_ID_0..Car_ID_2.
        for (int i = 0; i < 3; i++)
            m[i] = Add<UI_Pnl_NewCar>("C" + i, n => { n.gameObject.AddComponent<Button>(); n.Id = "Car_ID_" + n.name[1]; n.FilterCar = true; });
        Host.Frame();
        Assert.Equal("New_car(Clone)", m[1].ActivateObj.name);
        Assert.True(m[1].ActivateObj.activeSelf);
        Assert.False(m[0].ActivateObj.activeSelf);
        // Clicking a new marker hides it and stores 0 as its show state.
        m[1].GetComponent<Button>().onClick.Invoke();
        Assert.False(m[1].ActivateObj.activeSelf);
        Assert.Equal(0, Pref("Car_ID_1_Show_State"));

        // Calls OnEnable on each marker to refresh it and writes 1 per card whose FilterObj is
        // active.
        string Marks() { string s = ""; foreach (var n in m) { n.OnEnable(); s += n.FilterObj.activeSelf ? 1 : 0; } return s; }
        Assert.Equal("000", Marks());
        CarFilter.Use = true;
        // Resets every filter to none before applying one; by these results car 0 is a coupe, car
        // 1 turbocharged, car 2 American, and cars 1 and 2 are of era 2.
        void F(Action set, string want)
        {
            (CarFilter.AspirationFilter, CarFilter.OriginFilter, CarFilter.CarTypeFilter, CarFilter.CarEraFilter, CarFilter.CarIdFilters) = (Aspiration.none, CarOrigin.None, CarType.None, -1, new int[0]);
            set();
            Assert.Equal(want, Marks());
        }
        F(() => CarFilter.CarEraFilter = 2, "011");
        F(() => CarFilter.AspirationFilter = Aspiration.Turbocharger, "010");
        F(() => CarFilter.OriginFilter = CarOrigin.America, "001");
        F(() => CarFilter.CarTypeFilter = CarType.Coupe, "100");
        F(() => CarFilter.CarIdFilters = new[] { 0, 2 }, "101");
        F(() => { }, "111");
        Assert.Equal("filter_car(Clone)", m[0].FilterObj.name);

        Menu_Manager.Instance.To_Car_Selection_Menu();
        var r = Add<RestrictionPnl>("R");
        Host.Frame();
        var top = UI_Pnl_Top.Instance.gameObject;
        // A restriction panel over car selection hides the top panel; Exit shows it again, returns
        // to the main menu and destroys itself.
        Assert.False(top.activeSelf);
        r.Exit();
        Host.Frame();
        Assert.True(top.activeSelf);
        Assert.True(Main_Menu_Controller_New.Instance.Main_Menu.activeSelf);
        Assert.False(Menu_Manager.Instance.Car_Selection_Menu.activeSelf);
        Assert.False(r);
        Assert.Empty(Host.Exceptions);
    }
}
