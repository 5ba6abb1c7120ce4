/*
 * Shows a panel for tuning the drone camera's movement and random-motion settings while the game
 * is paused. OnEnable pauses the game, hides the car controls, mutes audio, and fills each field
 * from DroneCamera.Instance. Each Change method parses one field back into the matching camera
 * value. Unlike Tech, it saves the time scale from before opening and restores it on close, so a
 * game that was already slowed or paused keeps that speed.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tech1 : MonoBehaviour {
    [Header("Move")]
    public InputField MoveAngleSmoosh;
    public InputField minSpeed ;
    public InputField maxSpeed ;
    public InputField minDistance;
    public InputField maxDistance;
    [Header("Random")]
    public InputField UpDistance;
    public InputField DownDistance;
    public InputField MinUpDownPause;
    public InputField MaxUpDownPause;
    public InputField LeftRightDistance;
    public InputField ForwardBackDistance;
    public InputField MinMoveTime;
    public InputField MaxMoveTime;
    public InputField RollAngle;
    public InputField RollSmoosh;


    float tsc;
    RCC_CarControllerV3 controller;
    private void OnDisable() {
        GameGUI.Pause=false;
        RCC.Instance.CarControlUI.SetActive(true);
        Time.timeScale=tsc;
        AudioListener.volume=GameEnvironment.SoundVolume/2;
        }
    void OnEnable() {
        GameGUI.Pause=true;
        RCC.Instance.CarControlUI.SetActive(false);
        // The earlier time scale is saved before it is set to 0, so OnDisable can put it back.
        tsc=Time.timeScale; 
        Time.timeScale=0;
        AudioListener.volume=0;
        // With no drone camera, the fields keep whatever text they had before.
        if(!DroneCamera.Instance)
            return;
        MoveAngleSmoosh.text=DroneCamera.Instance.dAngle.ToString();
        minSpeed.text=DroneCamera.Instance.minSpeed.ToString();
        maxSpeed.text=DroneCamera.Instance.maxSpeed.ToString();
        minDistance.text=DroneCamera.Instance.minDistance.ToString();
        maxDistance.text=DroneCamera.Instance.maxDistance.ToString();
        UpDistance.text=DroneCamera.Instance.UpDistance.ToString();
        DownDistance.text=DroneCamera.Instance.DownDistance.ToString();
        MinUpDownPause.text=DroneCamera.Instance.UpDownPauseMin.ToString();
        MaxUpDownPause.text=DroneCamera.Instance.UpDownPauseMax.ToString();
        LeftRightDistance.text=DroneCamera.Instance.LeftRightDistance.ToString();
        ForwardBackDistance.text=DroneCamera.Instance.ForwardBackDistance.ToString();
        MinMoveTime.text=DroneCamera.Instance.MinMoveTime.ToString();
        MaxMoveTime.text=DroneCamera.Instance.MaxMoveTime.ToString();
        RollAngle.text=DroneCamera.Instance.RollAngle.ToString();
        RollSmoosh.text=DroneCamera.Instance.RollSmoosh.ToString();
        }
    public void ChangeMoveAngleSmoosh() {
        // Each Change handler uses float.Parse, which throws on non-numeric text and leaves the
        // camera value as it was. The min/max pairs are written separately, and nothing here
        // checks that min stays below max.
        DroneCamera.Instance.dAngle =float.Parse(MoveAngleSmoosh.text);
        }
    public void ChangeminSpeed(){
        DroneCamera.Instance.minSpeed=float.Parse(minSpeed.text);
        }
    public void ChangemaxSpeed() {
        DroneCamera.Instance.maxSpeed=float.Parse(maxSpeed.text);
        }
    public void ChangeminDistance() {
        DroneCamera.Instance.minDistance=float.Parse(minDistance.text);
        }
    public void ChangemaxDistance() {
        DroneCamera.Instance.maxDistance=float.Parse(maxDistance.text);
        }
    public void ChangeUpDistance() {
        DroneCamera.Instance.UpDistance=float.Parse(UpDistance.text);
        }
    public void ChangeDownDistance() {
        DroneCamera.Instance.DownDistance=float.Parse(DownDistance.text);
        }
    public void ChangeUpDownPauseMin() {
        DroneCamera.Instance.UpDownPauseMin=float.Parse(MinUpDownPause.text);
        }
    public void ChangeUpDownPauseMax() {
        DroneCamera.Instance.UpDownPauseMax=float.Parse(MaxUpDownPause.text);
        }
    public void ChangeLeftRightDistance() {
        DroneCamera.Instance.LeftRightDistance=float.Parse(LeftRightDistance.text);
        }
    public void ChangeForwardBackDistance() {
        DroneCamera.Instance.ForwardBackDistance=float.Parse(ForwardBackDistance.text);
        }
    public void ChangeMinMoveTime() {
        DroneCamera.Instance.MinMoveTime=float.Parse(MinMoveTime.text);
        }
    public void ChangeMaxMoveTime() {
        DroneCamera.Instance.MaxMoveTime=float.Parse(MaxMoveTime.text);
        }
    public void ChangeRollAngle() {
        DroneCamera.Instance.RollAngle=float.Parse(RollAngle.text);
        }
    public void ChangeRollSmoosh() {
        DroneCamera.Instance.RollSmoosh=float.Parse(RollSmoosh.text);
        }
    }
