/*
 * Instantiates a new popup from the Resources prefab on every call. The popup uses the given text,
 * or the localized "#NewCar" or "#NewWheel" text when the given text is null or empty, and shows
 * the given picture.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "new car / new wheel" popup, the Resources prefab "NewItemShow".
/// </summary>
public class NewItemShow : MonoBehaviour
{
    public Text Txt;
    public Image Pic;

    public static void ShowCar(string text, Sprite pic)
    {
        Show(text, "#NewCar", pic);
    }

    public static void ShowWheel(string text, Sprite pic)
    {
        Show(text, "#NewWheel", pic);
    }

    static void Show(string text, string key, Sprite pic)
    {
        NewItemShow s = Instantiate(Resources.Load<GameObject>("NewItemShow")).GetComponent<NewItemShow>();
        s.Txt.text = string.IsNullOrEmpty(text) ? GameEnvironment.LocalText(key) : text;
        s.Pic.sprite = pic;
    }
}
