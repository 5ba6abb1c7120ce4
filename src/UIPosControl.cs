/*
 * Lets the player drag a handle that moves the UiPos element with it. The handle follows UiPos
 * each frame and destroys itself once both UiPos's object and UI are inactive.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIPosControl : MonoBehaviour,IDragHandler {
    public RectTransform UiPos;
    public GameObject UI;
    public void OnDrag(PointerEventData eventData) {
        transform.Translate(new Vector3(eventData.delta.x,eventData.delta.y,0));
        UiPos.position=transform.position;
        }

    public void Update () {
        if(!UiPos.gameObject.activeSelf&& !UI.activeSelf)
            Destroy(gameObject);
        transform.position=UiPos.position;
        }
    }
