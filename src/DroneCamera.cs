using UnityEngine;

/// <summary>
/// The replay camera: follows Target from its place behind and above the car, drifting up and
/// down, sideways and back and forth by random offsets, rolling with its sideways movement.
/// Scaled time, so it holds its pose while a replay is paused.
/// </summary>
public class DroneCamera : MonoBehaviour
{
    public static DroneCamera Instance;

    public Transform Target;
    public Transform CameraPos;
    public PlaySound PlaySound;

    // Its place by the target, in the target's space.
    public Vector3 Place = new Vector3(0, 2.5f, -7);
    public float dAngle = 3;
    public float minSpeed = 1, maxSpeed = 40;
    public float minDistance = 4, maxDistance = 15;
    public float UpDistance = 3, DownDistance = 1.5f;
    public float UpDownPauseMin = 1, UpDownPauseMax = 4;
    public float LeftRightDistance = 4, ForwardBackDistance = 3;
    public float MinMoveTime = 2, MaxMoveTime = 6;
    public float RollAngle = 15, RollSmoosh = 2;
    public float OrbitSpeed = 30;

    private Vector3 offset, goal;
    private float moveTime, upDownTime, roll, orbitTime, orbitAngle;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    void Start()
    {
        ResetPosition();
    }

    public void Orbit(float seconds)
    {
        orbitTime = seconds;
        if (!Target) return;
        Vector3 rel = transform.position - Target.position;
        orbitAngle = Mathf.Atan2(-rel.x, -rel.z) * Mathf.Rad2Deg;
    }

    public void ResetPosition()
    {
        orbitTime = 0;
        roll = 0;
        if (!Target) return;
        transform.position = PlaceNow();
        transform.rotation = Quaternion.LookRotation(Target.position - transform.position);
    }

    private Vector3 PlaceNow()
    {
        if (orbitTime > 0)
            return Target.position + Quaternion.Euler(0, orbitAngle, 0) * new Vector3(0, Place.y, Place.z);
        return Target.position + Target.rotation * (Place + offset);
    }

    void Update()
    {
        float dt = Time.deltaTime;
        if (!Target || dt <= 0) return;

        // A new sideways and back/forth offset every MinMoveTime..MaxMoveTime, a new height after
        // each up/down pause.
        moveTime -= dt;
        if (moveTime <= 0)
        {
            moveTime = Random.Range(MinMoveTime, MaxMoveTime);
            goal.x = Random.Range(-LeftRightDistance, LeftRightDistance);
            goal.z = Random.Range(-ForwardBackDistance, ForwardBackDistance);
        }
        upDownTime -= dt;
        if (upDownTime <= 0)
        {
            upDownTime = Random.Range(UpDownPauseMin, UpDownPauseMax);
            goal.y = Random.Range(-DownDistance, UpDistance);
        }
        offset = Vector3.Lerp(offset, goal, dt);
        if (orbitTime > 0)
        {
            orbitTime -= dt;
            orbitAngle += OrbitSpeed * dt;
        }

        // Moves toward its place, faster the farther it is, within the speed bounds.
        Vector3 to = PlaceNow() - transform.position;
        float speed = Mathf.Clamp(to.magnitude * 2, minSpeed, maxSpeed);
        Vector3 from = transform.position;
        transform.position = Vector3.MoveTowards(from, from + to, speed * dt);

        // Keeps its distance to the target within the bounds.
        Vector3 rel = transform.position - Target.position;
        float dist = rel.magnitude;
        if (dist > 0.001f && (dist < minDistance || dist > maxDistance))
            transform.position = Target.position + rel / dist * Mathf.Clamp(dist, minDistance, maxDistance);

        // Rolls by the sideways speed, one degree per m/s up to RollAngle.
        float side = transform.InverseTransformDirection(transform.position - from).x / dt;
        roll = Mathf.Lerp(roll, Mathf.Clamp(-side, -RollAngle, RollAngle), RollSmoosh * dt);
        Vector3 look = Target.position - transform.position;
        if (look.sqrMagnitude > 0.001f)
        {
            Quaternion want = Quaternion.LookRotation(look) * Quaternion.Euler(0, 0, roll);
            transform.rotation = Quaternion.Slerp(transform.rotation, want, dAngle * dt);
        }
    }
}
