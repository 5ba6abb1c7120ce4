/*
 * Shows an in-race panel for tuning the player car's steering and driver-assist settings. OnEnable
 * pauses the game, hides the car controls, mutes audio, and copies the controller's current values
 * into the fields. Each handler writes one field back to the controller. OnDisable unpauses with
 * time scale 1 and restores the audio volume.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tech : MonoBehaviour {
    public InputField MaxSteerAngle;
    public InputField MaxSteerAngleXSpeed;
    public InputField XSpeed;
    public Toggle ABS;
    public Toggle TCS;
    public Toggle ESP;
    private RCC_CarControllerV3 controller;
    private void OnDisable() {
        GameGUI.Pause=false;
        RCC.Instance.CarControlUI.SetActive(true);
        Time.timeScale=1;
        AudioListener.volume=GameEnvironment.SoundVolume/2;
        }
    void OnEnable() {
        GameGUI.Pause=true;
        RCC.Instance.CarControlUI.SetActive(false);
        Time.timeScale=0;
        AudioListener.volume=0;
        // The controller is read again on each enable, so the handlers only work after the panel
        // has been enabled at least once.
        controller=CarManager.Instance.GetComponent<RCC_CarControllerV3>();
        MaxSteerAngle.text=controller.steerAngle.ToString();
        MaxSteerAngleXSpeed.text=controller.highspeedsteerAngle.ToString();
        XSpeed.text=controller.highspeedsteerAngleAtspeed.ToString();
        ABS.isOn=controller.ABS;
        TCS.isOn=controller.TCS;
        ESP.isOn=controller.ESP;
        }
    public void MaxSteer() {
        // float.Parse uses the current culture and throws on text that is not a number, leaving
        // the controller value unchanged.
        controller.steerAngle=float.Parse(MaxSteerAngle.text);
        }
    public void MaxSteerX() {
        controller.highspeedsteerAngle=float.Parse(MaxSteerAngleXSpeed.text);
        }
    public void Spd() {
        controller.highspeedsteerAngleAtspeed=float.Parse(XSpeed.text);
        }
    public void OnABS() {
        controller.ABS=ABS.isOn;
        }
    public void OnTCS() {
        controller.TCS=TCS.isOn;
        }
    public void OnESP() {
        controller.ESP=ESP.isOn;
        }
    }
