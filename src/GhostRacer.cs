using UnityEngine;

/// <summary>
/// Added to a replayed car: spins the wheels by the distance moved, turns the front pivots toward
/// the way the car moves and plays the smoke.
/// </summary>
public class GhostRacer : MonoBehaviour
{
    public Transform FLWheel, FRWheel, RLWheel, RRWheel;
    public Transform FL, FR;
    public GameObject BreakLight;
    public ParticleSystem PSSmoke;
    public float WheelRadius = 0.35f;
    public float MaxSteer = 30;

    private Vector3 lastPos;
    private bool smoke;

    void Start()
    {
        lastPos = transform.position;
    }

    void Update()
    {
        Vector3 d = transform.InverseTransformDirection(transform.position - lastPos);
        lastPos = transform.position;
        // Paused (or a seek while paused): the wheels keep their pose.
        if (Time.deltaTime <= 0 || d.magnitude < 0.001f)
            return;
        float spin = d.z / WheelRadius * Mathf.Rad2Deg;
        foreach (Transform w in new[] { FLWheel, FRWheel, RLWheel, RRWheel })
            if (w) w.Rotate(spin, 0, 0);
        float steer = Mathf.Clamp(Mathf.Atan2(d.x, Mathf.Abs(d.z)) * Mathf.Rad2Deg, -MaxSteer, MaxSteer);
        if (FL) FL.localRotation = Quaternion.Euler(0, steer, 0);
        if (FR) FR.localRotation = Quaternion.Euler(0, steer, 0);
    }

    public void Smoke(bool on)
    {
        if (on == smoke) return;
        smoke = on;
        if (!PSSmoke) return;
        if (on) PSSmoke.Play();
        else PSSmoke.Stop();
    }

    public void ClearSmoke()
    {
        if (PSSmoke) PSSmoke.Clear();
    }
}
