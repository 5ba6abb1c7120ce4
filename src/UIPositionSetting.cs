/*
 * Lets the player drag the on-screen car controls to new places and stores those places for each
 * control scheme. Start creates one draggable handle for each active child of the car control UI,
 * copies that child's rect layout onto the handle, and links the handle back to the child. Close
 * writes every child's position to preferences under a key made of the control type and the
 * child's name. SettingPos and SetDefaultPos read those keys back. Positions are stored divided by
 * the canvas scale factor and multiplied by it on load, so the stored values do not depend on the
 * canvas scale.
 */
using UnityEngine;

public class UIPositionSetting : MonoBehaviour
{
    public GameObject UiPosControlPref;

    private void Start()
    {
        transform.localPosition = Vector3.zero;
        // The control type is read as text so it can go straight into keys, with 1 as the default;
        // for type 2 and a child named "Brake" the key is "Control 2-Brake".
        string controlType = MyPlayerPrefs.GetInt("Control_Type", 1).ToString();
        // The control UI stays visible during editing, and Close hides it again.
        RCC.Instance.CarControlUI.SetActive(true);
        Transform cr = RCC.Instance.CarControlUI.transform;
        for (int i = 0; i < cr.transform.childCount; i++)
        {
            RectTransform tt = (RectTransform)cr.transform.GetChild(i);
            // Hidden controls get no handle, but Close still saves their positions.
            if (!tt.gameObject.activeSelf)
                continue;
            string key = "Control " + controlType + "-" + tt.name;
            GameObject go = Instantiate(UiPosControlPref);
            go.transform.SetParent(this.transform);
            go.transform.localScale = tt.localScale;
            go.transform.GetComponent<RectTransform>().sizeDelta = tt.sizeDelta;
            go.transform.GetComponent<RectTransform>().anchorMin = tt.anchorMin;
            go.transform.GetComponent<RectTransform>().anchorMax = tt.anchorMax;
            go.transform.GetComponent<RectTransform>().pivot = tt.pivot;
            go.transform.position = tt.position;
            UIPosControl uipc = go.GetComponent<UIPosControl>();
            uipc.UI = tt.gameObject;
            // In scheme 2 the Brake handle moves the left button instead, while the handle's UI
            // field still points at the Brake object.
            if (controlType == "2" && tt.name == "Brake")
            {
                tt = (RectTransform)(RCC.Instance.Buttons.leftButton.transform);
            }
            uipc.UiPos = tt;
        }
    }

    public void Close()
    {
        Destroy(transform.root.gameObject);
        RCC.Instance.CarControlUI.SetActive(false);
        GamePause.Instance.PausePanel.SetActive(true);
        string controlType = MyPlayerPrefs.GetInt("Control_Type", 1).ToString();
        Transform cr = RCC.Instance.CarControlUI.transform;
        for (int i = 0; i < cr.transform.childCount; i++)
        {
            RectTransform tt = (RectTransform)cr.transform.GetChild(i);
            // Example: with a scale factor of 2, a position of (400,200) is stored as (200,100).
            MyPlayerPrefs.SetString("Control " + controlType + "-" + tt.name + "_setPOS", RCC.VectorToStr(tt.position / RCC.Instance.UICanvas.scaleFactor));
        }
    }

    public void DefaultPos()
    {
        SetDefaultPos();
    }

    public static void SetDefaultPos()
    {
        Transform cr = RCC.Instance.CarControlUI.transform;
        for (int i = 0; i < cr.transform.childCount; i++)
        {
            RectTransform tt = (RectTransform)cr.transform.GetChild(i);
            // Default positions are keyed by child name only, so every control type shares them.
            tt.position = RCC.StrToVector(MyPlayerPrefs.GetString(tt.name + "_defPOS"))* RCC.Instance.UICanvas.scaleFactor;
        }
    }

    public static void SettingPos()
    {
        if (RCC.Instance == null)
            return;
        string controlType = MyPlayerPrefs.GetInt("Control_Type", 1).ToString();
        Transform cr = RCC.Instance.CarControlUI.transform;
        for (int i = 0; i < cr.transform.childCount; i++)
        {
            RectTransform tt = (RectTransform)cr.transform.GetChild(i);
            // A position saved for the current control type is used first, and the child's default
            // position is used when none is saved.
            tt.position = RCC.StrToVector(MyPlayerPrefs.GetString("Control " + controlType + "-" + tt.name + "_setPOS", MyPlayerPrefs.GetString(tt.name + "_defPOS")))* RCC.Instance.UICanvas.scaleFactor;
        }
    }
}
