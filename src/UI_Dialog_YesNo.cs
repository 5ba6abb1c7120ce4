/*
 * Yes/no dialog built from the "DialogYN" resource prefab; Show returns the component so the
 * caller can add OnYes listeners and set Txt, and either button destroys the dialog.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UI_Dialog_YesNo : MonoBehaviour
{
    static internal UI_Dialog_YesNo Show()
    {
        GameObject go = Instantiate(Resources.Load<GameObject>("DialogYN"));
        return go.GetComponent<UI_Dialog_YesNo>();
    }

    public UnityEvent OnYes;
    public Text Txt;

    public void Yes()
    {
        OnYes.Invoke();
        Close();
    }

    public void No()
    {
        Close();
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}
