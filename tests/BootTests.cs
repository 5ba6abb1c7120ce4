/*
 * Checks that booting reaches main_menu with 20000 money, car 0 selected, MPH units and a balance
 * text matching the money.
 */
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests : World
{
    [Fact]
    public void BootReachesMainMenuWithFirstCar()
    {
        Menu();
        Assert.Equal("main_menu", SceneManager.GetActiveScene().name);
        Assert.Equal(20000, GameManager.Instance.Player_Money);
        Assert.Equal(0, CarManager.Instance.Car_ID);
        Assert.Equal(RCC_Settings.Units.MPH, RCC_Settings.Instance.units);
        Assert.Equal("20000", BalanceAdd.Instance.Balance.text);
    }
}
