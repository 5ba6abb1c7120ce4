/*
 * Fades an Image's color from Color1 to Color2 over time seconds of unscaled time, so it keeps
 * running while the game is paused. With PingPong it swaps the two colors and repeats; otherwise
 * it removes itself when done. Each enable restarts from Color1.
 */
using UnityEngine;
using UnityEngine.UI;
public class UIImageColorLerp : MonoBehaviour {
    public Color Color1=Color.white;
    public Color Color2=Color.white;
    public float time = 1;
    public bool PingPong;
    public bool NotLerp;
    Image img;
    Color c1;
    Color c2;
    float t;
    public void Start() {
        img=GetComponent<Image>();
        c1=Color1;
        c2=Color2;
        t=0;
        }
    public void OnEnable() {
        Start();
        }
    void Update () {
        // A frame longer than 1 second is skipped, so a stall does not make the fade jump.
        if(!img || Time.unscaledDeltaTime>1)
            return;
        t=t+Time.unscaledDeltaTime;
        // With NotLerp the color stays unchanged until the end, then jumps to the target color.
        if(!NotLerp) {
            img.color=Color.Lerp(c1,c2,t/time);
            }
        if(t>=time) {
            img.color=c2;
            if(PingPong) {
                // The target has just been written to img.color, so this swaps the two colors: the
                // next pass fades back.
                c2=c1;
                c1=img.color;
                t=0;
                }
            else
                Destroy(this);
            }
        }
    }
