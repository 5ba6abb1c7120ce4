/*
 * A serializable wheel entry whose hidden state persists per Id under "Wheel_<Id>Hide", with the
 * Hide field as the default.
 */
using UnityEngine;

[System.Serializable]
public class Wheel
{
    public string Id;
    public GameObject Model;
    public Sprite ShopPic;
    public int Price;
    public bool Hide = true;

    public bool GetHide()
    {
        return MyPlayerPrefs.GetInt("Wheel_" + Id + "Hide", Hide ? 1 : 0) == 1;
    }

    public void SetHide(bool val)
    {
        Hide = val;
        MyPlayerPrefs.SetInt("Wheel_" + Id + "Hide", Hide ? 1 : 0);
    }
}
