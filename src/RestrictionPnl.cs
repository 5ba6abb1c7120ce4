/*
 * Handles a blocking panel with two exits: back to the main menu, or to a filtered car selection
 * behind a loading overlay. The top bar is hidden while the panel exists and shown again when it
 * is destroyed. CarFilter holds static filter settings that Garage turns on through Use before
 * opening car selection.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RestrictionPnl : MonoBehaviour {
    void Start() {
        UI_Pnl_Top.Instance.Hide();
        }
    void OnDestroy() {
        UI_Pnl_Top.Instance.Show();
        }
    public void Exit() {
        if(SpecialEvents.Instance)
            SpecialEvents.Instance.Menu.SetActive(true);
        Main_Menu_Controller_New.Instance.To_Main_Menu();
        Destroy(gameObject);
        }
    public void Garage() {
        StartCoroutine(ToGarage());
        }
    IEnumerator ToGarage() {
        GameObject LoadingPref=null;
        // The loading prefab comes from leagueSetup when it exists, and from SpecialEvents
        // otherwise.
        if(leagueSetup.Instance)
            LoadingPref=leagueSetup.Instance.LoadingPref;
        else
            LoadingPref=SpecialEvents.Instance.LoadingPref;
        GameObject go=Instantiate(LoadingPref);
        // This wait uses scaled time, so it would not end while Time.timeScale is 0.
        yield return new WaitForSeconds(1);
        if(SpecialEvents.Instance)
            SpecialEvents.Instance.Menu.SetActive(true);
        Main_Menu_Controller_New.Instance.To_Main_Menu();
        CarFilter.Use=true;
        Menu_Manager.Instance.To_Car_Selection_Menu();
        UI_Pnl_Top.Instance.Show();
        // Destroy is deferred to the end of the frame, so the lines below still run and can close
        // the loading overlay.
        Destroy(gameObject);
        Animator anim=go.GetComponent<Animator>();
        // Setting "show" to false starts the overlay's hide animation, and the object is removed 1
        // second later.
        anim.SetBool("show",false);
        Destroy(go,1);
        }

    }
public enum Aspiration { none,Supercharger,Turbocharger,DoubleTurbocharger,Nitro };
/// <summary>
/// Static filter values for car selection. Only Use is set in this code, by RestrictionPnl.Garage.
/// </summary>
public static class CarFilter {
    public static Aspiration AspirationFilter;
    public static CarType CarTypeFilter;
    public static CarOrigin OriginFilter=default(CarOrigin);
    public static int CarEraFilter ;
    public static int[] CarIdFilters;
    public static bool Use=false;
    }
