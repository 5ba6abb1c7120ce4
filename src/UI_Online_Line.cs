/*
 * One leaderboard row: UI_Online fills in its texts, icons and UserId; Start clears the texts and
 * wires View to replay that user's ghost and Race to race against it.
 */
using UnityEngine.UI;
using UnityEngine;

public class UI_Online_Line : MonoBehaviour
{
    public int UserId;
    public Text Nom;
    public Text Name;
    public Text Score;
    public GameObject Me;
    public Button View;
    public Button Race;
    public GameObject[] Platform;

    // Use this for initialization
    void Start()
    {
        Nom.text = string.Empty;
        Name.text = string.Empty;
        Score.text = string.Empty;
        Me.SetActive(false);
        View.onClick.AddListener(ViewReplay);
        Race.onClick.AddListener(StartRace);
    }

    private void ViewReplay()
    {
        // StartView runs on GameManager, so the coroutine is not tied to this row's lifetime.
        GameManager.Instance.StartCoroutine(UI_Online.Instance.StartView(UserId));
    }

    private void StartRace()
    {
        UI_Online.Instance.StartRace(UserId);
    }
}
