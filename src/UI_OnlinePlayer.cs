/*
 * Fills a result card for one racer from the leaderboard saved by UI_Online. The local card, or
 * any card when the replay has no name, uses the player's name, current car and row MeTopIdx; the
 * other card uses the replay's name and car and row RaceTopIdx. Each optional field is filled only
 * when assigned, and credits are half the score.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_OnlinePlayer : MonoBehaviour
{
    public Text Name;
    public Text Scores;
    public Text Credits;
    public Text Position;
    public Image CarPic;
    public bool Local;

    // Use this for initialization
    void Start()
    {
        int TopIdx = UI_Online.MeTopIdx;
        int CarId = 0;
        UserService.TopListItem ti = null;
        if (Local || RaceRecorder.Instance.Name == string.Empty)
        {
            Name.text = PlayerPrefs.GetString("CurentName", "Anonymous");
            CarId = CarManager.Instance.Car_ID;
            ti = UI_Online.LastTop[TopIdx];
        }
        else
        {
            TopIdx--;
            Name.text = RaceRecorder.Instance.Name;
            CarId = RaceRecorder.Instance.CarId;
            ti = UI_Online.LastTop[UI_Online.RaceTopIdx];
        }
        if (Scores)
            Scores.text = ti.score.ToString() + " Pt.";
        if (CarPic)
            CarPic.sprite = GameEnvironment.GetCarByIdx(CarId).CarPic;
        if (Credits)
            Credits.text = (ti.score / 2).ToString("f0" ) + " Cr .";
        if (Position)
            Position.text = ti.position.ToString();
    }
}
