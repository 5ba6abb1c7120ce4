/*
 * Records the player's car as timed samples of position, rotation, smoke and brake light, saves
 * and loads them as a binary file, and plays them back on a stripped-down ghost car. StartRec
 * starts a coroutine that adds a sample each time RecDeltaTime has passed, and StopRec ends it.
 * SaveRecord writes a header of score, name, negated Side, and car, wheel and paint ids, followed
 * by the samples; LoadRecord reads the same layout into PlayList. Playback moves PlayObj, which
 * GetReady creates, so GetReady has to come first. One shared recorder is reached through
 * Instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

public class RaceRecorder : MonoBehaviour
{
	/// <summary>
	/// One recorded sample. dt holds the gap since the previous sample as a byte counting 1/256 s,
	/// which covers gaps below one second; 0.1 s is stored as 25.
	/// </summary>
	internal class RecPos
    {
        public bool Smoke;
        public bool BreakLight;
		public byte dt;
		public Vector3 Pos;
		public Quaternion Rot;
        /// <summary>
        /// Converts the byte back to seconds, so 25 gives about 0.098 s. A stored 0, which the
        /// first sample always has, plays as 0.1 s.
        /// </summary>
        public float Dt => dt == 0 ? 0.1f : dt / 256f;

        /// <summary>
        /// Used by LoadRecord, which fills the fields one at a time.
        /// </summary>
        public RecPos()
        {

        }

        public RecPos(Transform obj, float t, bool smoke, bool brk)
        {
            Smoke = smoke;
            BreakLight = brk;
            dt = (byte)(t * 256f);
            Pos = obj.position;
            Rot = obj.rotation;
        }
    }

	/// <summary>
	/// Instance sets this to 0 outside a race and 1 during one. SaveRecord writes its negation, and
	/// LoadRecord reads the stored value straight back into it.
	/// </summary>
	internal static int Side = 1;

    internal int CarId { get; private set; }
    internal int PaintId { get; private set; }
    internal int WheelId { get; private set; }
    internal int Scores { get; private set; }

    private static RaceRecorder instance;

    /// <summary>
    /// Creates the recorder from the RaceRecorder resource on first use. Side is set only at that
    /// moment, so later changes to race mode don't update it.
    /// </summary>
    public static RaceRecorder Instance
	{
		get
		{
			if (!instance) {
				GameObject o = Instantiate(Resources.Load<GameObject>("RaceRecorder"));
				instance = o.GetComponent<RaceRecorder>();
                if (!RaceEnvironment.isRace) Side = 0;
                else Side = 1;
            }
			return instance;
		}
		set
		{
			instance = value;
		}
	}

    /// <summary>
    /// Raised by StopPlay, and only when playback was running.
    /// </summary>
    internal static Action OnPlayStop;

    /// <summary>
    /// Keeps the instance alive while dontdestroy is set; PlayRec clears that flag.
    /// </summary>
    internal static void Destroy()
	{
		if (instance && !dontdestroy) Destroy(instance.gameObject);
	}

	internal static bool dontdestroy;

    /// <summary>
    /// When false, most methods return early and HasRec reports false.
    /// </summary>
    public bool Enabled = true;
    public GameObject SmokePref;
	public GameObject RePlayPref;

	/// <summary>
	/// This is the minimum gap between samples. The real gap is the first frame time that reaches
	/// it, so with 0.03 s frames a sample is taken every 0.12 s.
	/// </summary>
	public float RecDeltaTime = 0.1f;

    private bool hasRec;

    internal List<RecPos> RecList;

	/// <summary>
	/// Playback reads from this list. EnableReplay points it at RecList, and LoadRecord replaces it
	/// with a new list.
	/// </summary>
	internal List<RecPos> PlayList;

	private bool isRec;

	private GameObject PlayObj;
	internal GhostRacer PlayRacer;

	private bool isPlay;

    internal string Name = string.Empty;

    public bool HasRec => hasRec && Enabled;

	/// <summary>
	/// Makes the run just recorded into the replay. Score, name, and car, wheel and paint ids come
	/// from the current race and car rather than from a file, and PlayList becomes the same list
	/// object as RecList.
	/// </summary>
	public void EnableReplay()
	{
		PlayList = RecList;
		hasRec = true;
		Scores = RaceEnvironment.RaceScore;
        Name = PlayerPrefs.GetString("CurentName");
        CarId = CarManager.Instance.Car_ID;
		WheelId = CarManager.Instance.Wheel_ID;
		PaintId = CarManager.Instance.Paint_ID;
    }

    /// <summary>
    /// Each call throws away the previous recording by starting a new list.
    /// </summary>
    public void StartRec()
	{
		if (!Enabled) return;
		RecList = new List<RecPos>();
		isRec = true;
		StartCoroutine(Recording());
	}

	/// <summary>
	/// Takes a first sample at once with a zero gap and no smoke or light. It then adds up frame
	/// time and samples whenever that reaches RecDeltaTime, until StopRec clears isRec or the car
	/// is gone.
	/// </summary>
	IEnumerator Recording()
	{
		if (!Enabled || !CarManager.Instance) yield break;
		float dt = 0;
		RecList.Add(new RecPos(CarManager.Instance.gameObject.transform, dt, false, false));
		while (isRec && CarManager.Instance)
		{
			yield return null;
			dt += Time.deltaTime;

			// The car is checked again because it may have been destroyed while the coroutine
			// waited a frame.
			if (dt >= RecDeltaTime && CarManager.Instance)
			{
				RecList.Add(new RecPos(CarManager.Instance.gameObject.transform, dt, CarManager.Instance.Smoke(), CarManager.Instance.Light()));
				dt = 0;
			}
		}
		StopRec();
	}

	public void StopRec()
	{
		if (!Enabled) return;
		if (isRec)
		{
			isRec = false;
        }
	}

	/// <summary>
	/// Writes the header and samples to fileName, then reads the whole file back and returns it as
	/// base64; it returns an empty string when disabled or when there is no car. Each Euler angle
	/// is packed into one byte at 255 steps per 360 degrees, about 1.4 degrees each, while
	/// positions keep full floats; a yaw of 90 is written as 63.
	/// </summary>
	internal string SaveRecord(List<RecPos> list, string fileName)
	{
		if (!Enabled) return string.Empty;
		if (!CarManager.Instance) return string.Empty;

		// The header comes from the live car and race, not from the list passed in.
		BinaryWriter bw = new BinaryWriter(File.Open(fileName, FileMode.Create));
		bw.Write(RaceEnvironment.RaceScore);
		bw.Write(PlayerPrefs.GetString("CurentName"));
		bw.Write(-Side);
		bw.Write(CarManager.Instance.Car_ID);
		bw.Write(CarManager.Instance.Wheel_ID);
		bw.Write(CarManager.Instance.Paint_ID);
        const float angKf = 255f / 360;
		foreach (RecPos p in list)
		{
            bw.Write(p.Smoke);
            bw.Write(p.BreakLight);
            bw.Write(p.dt);
			bw.Write(p.Pos.x);
			bw.Write(p.Pos.y);
			bw.Write(p.Pos.z);
			bw.Write((byte)(p.Rot.eulerAngles.x * angKf));
            bw.Write((byte)(p.Rot.eulerAngles.y * angKf));
            bw.Write((byte)(p.Rot.eulerAngles.z * angKf));
        }
		bw.Close();
		BinaryReader br = new BinaryReader(File.Open(fileName, FileMode.Open));
		string base64 = System.Convert.ToBase64String(br.ReadBytes((int)br.BaseStream.Length));
		br.Close();
		return base64;
	}

	/// <summary>
	/// Reads a file written by SaveRecord into a new PlayList. It yields whenever more than 0.1 s
	/// of real time has passed, so a long file loads over several frames. hasRec is cleared first
	/// and set only after reading to the end, so HasRec stays false for a missing or empty file.
	/// </summary>
	public IEnumerator LoadRecord(string fileName)
	{
		hasRec = false;
		if (!Enabled) yield break;
		if (!File.Exists(fileName)) yield break;

		using BinaryReader br = new BinaryReader(File.Open(fileName, FileMode.Open));
		if (br.BaseStream.Length == 0)
		{
			br.Close();
			yield break;
		}
        PlayList = new List<RecPos>();
        Scores = br.ReadInt32();
        Name = br.ReadString();
        Side = br.ReadInt32();
		CarId = br.ReadInt32();
        WheelId = br.ReadInt32();
        PaintId = br.ReadInt32();
        // Reverses the packing done in SaveRecord, so byte 63 comes back as about 88.9 degrees.
        const float angKf = 360f / 255;
		// Real time is used so that loading keeps yielding even when timeScale is 0.
		float t = Time.unscaledTime;
        while (br.BaseStream.Position < br.BaseStream.Length)
		{
			try
			{
				RecPos p = new RecPos();
				// Added before its fields are read; a sample cut short at the end of the file is
				// taken out again.
				PlayList.Add(p);
                p.Smoke = br.ReadBoolean();
                p.BreakLight = br.ReadBoolean();
                p.dt = br.ReadByte();
				p.Pos = new Vector3(
				br.ReadSingle(),
				br.ReadSingle(),
				br.ReadSingle());
				p.Rot = Quaternion.Euler(br.ReadByte() * angKf, br.ReadByte() * angKf, br.ReadByte() * angKf);
			}
			catch
			{
				PlayList.RemoveAt(PlayList.Count - 1);
				break;
			}
			if (Time.unscaledTime - t > 0.1f)
			{
				t = Time.unscaledTime;
				yield return null;
			}
		}
		br.Close();
		hasRec = true;
	}

	/// <summary>
	/// Loads the car prefab for the recorded CarId and passes it to the overload below.
	/// </summary>
	public void GetReady()
	{
		GetReady(Instantiate(Resources.Load<GameObject>("DL_Cars/CAR_ID_" + CarId.ToString())));
	}

	/// <summary>
	/// Turns the given car into a ghost, and does nothing without a recording. It destroys any
	/// earlier ghost first. It applies the recorded paint, wheels and name, and disables
	/// CarManager. It removes the controller, rigidbody, wheel colliders, all colliders, and the
	/// Exhausts and Wheel Colliders children. It adds a GhostRacer wired to the wheels, front
	/// pivots and brake light, and parents a smoke effect 1.5 units behind the car.
	/// </summary>
	public void GetReady(GameObject Car)
	{
		if (!Enabled) return;
		if (HasRec)
		{
			if (PlayObj) Destroy(PlayObj);
			PlayObj = Car;
			CarManager car = PlayObj.GetComponent<CarManager>();
			car.Paint_ID = PaintId;
			car.Wheel_ID = WheelId;
			car.Update_Color();
			car.Update_Wheels();
            car.SetName(Name);
            car.enabled = false;
			car.Wheel_Position_FL.transform.parent.localRotation = Quaternion.Euler(0, 0, 0);
			car.Wheel_Position_RL.transform.parent.localRotation = Quaternion.Euler(0, 0, 0);
			car.Wheel_Position_FR.transform.parent.localRotation = Quaternion.Euler(0, 0, 0);
			car.Wheel_Position_RR.transform.parent.localRotation = Quaternion.Euler(0, 0, 0);
			PlayRacer = PlayObj.AddComponent<GhostRacer>();
			PlayRacer.FLWheel = car.Wheel_Position_FL.transform.GetChild(0);
			PlayRacer.FRWheel = car.Wheel_Position_FR.transform.GetChild(0);
			PlayRacer.RLWheel = car.Wheel_Position_RL.transform.GetChild(0);
			PlayRacer.RRWheel = car.Wheel_Position_RR.transform.GetChild(0);
			PlayRacer.FL = car.Wheel_Position_FL.transform.parent;
			PlayRacer.FR = car.Wheel_Position_FR.transform.parent;
            PlayRacer.BreakLight = car.StopLight;

            RCC_CarControllerV3 rc = PlayObj.GetComponent<RCC_CarControllerV3>();
			Destroy(rc);
			Rigidbody rb = PlayObj.GetComponent<Rigidbody>();
			Destroy(rb);
			RCC_WheelCollider[] rwc = PlayObj.GetComponentsInChildren<RCC_WheelCollider>();
			foreach (RCC_WheelCollider r in rwc)
				Destroy(r);
			Collider[] col = PlayObj.GetComponentsInChildren<Collider>();
			foreach (Collider c in col)
				Destroy(c);
			foreach (Transform t in PlayObj.transform)
			{
				if (t.name == "Exhausts" || t.name == "Wheel Colliders") Destroy(t.gameObject);
			}
			RCC_Skidmarks.Instance.ClearMark();
			GameObject smo = Instantiate(SmokePref);
			smo.transform.SetParent(PlayObj.transform);
			smo.transform.localPosition = Vector3.back * 1.5f;
			PlayRacer.PSSmoke = smo.GetComponent<ParticleSystem>();
			// Places the ghost on the first sample so it is already in position before PlayRec.
			if (PlayList.Count > 0) VideoPos(0);
		}
	}

	/// <summary>
	/// The ghost is a separate object, so it is destroyed along with the recorder.
	/// </summary>
	internal void OnDestroy()
	{
		if (PlayObj) Destroy(PlayObj);
	}

	internal void RePlay()
	{
		StartCoroutine(GoReplay());
	}

	/// <summary>
	/// Replays the run just driven using the player's own car as the ghost. It hides the game and
	/// control UI, spawns the replay prefab, converts the car with GetReady, and moves the camera
	/// pivot under a new drone camera that follows the ghost. Nothing after the first check yields,
	/// so all of this happens within one frame.
	/// </summary>
	IEnumerator GoReplay()
	{
		if (!GameGUI.Instance) yield break;
		EnableReplay();
		GameGUI.Instance.gameObject.SetActive(false);
		RCC.Instance.CarControlUI.SetActive(false);
		Instantiate(RePlayPref);
		GetReady(CarManager.Instance.gameObject);
		GameObject cam = Instantiate(Resources.Load<GameObject>("DroneCamera"));
		DroneCamera d = cam.GetComponent<DroneCamera>();
		d.Target = Instance.PlayRacer.transform;
		RCC_Camera.Instance.pivot.transform.SetParent(d.CameraPos);
		RCC_Camera.Instance.pivot.transform.localPosition = Vector3.zero;
		RCC_Camera.Instance.pivot.transform.localRotation = Quaternion.identity;
		RCC_Camera.Instance.enabled = false;
		Drift_Score.Instance.enabled = false;
		BlockActivator.DeActivate();
    }

    /// <summary>
    /// Clears the recording's metadata and hides it from HasRec; PlayList itself is left as it is.
    /// </summary>
    internal void DisableReplay()
	{
		hasRec = false;
		Scores = 0;
        Name = string.Empty;
		CarId = 0;
		WheelId = 0;
		PaintId = 0;
    }

	/// <summary>
	/// Returns the fraction of samples passed; index 50 of 200 gives 0.25.
	/// </summary>
	internal float VideoProgress()
	{
		return (float)PlayIdx / PlayList.Count;
	}

	/// <summary>
	/// Jumps the ghost to a sample. While playing, it clears the smoke and restarts PlayBack from
	/// that index; StopAllCoroutines also stops any recording or loading on this component.
	/// </summary>
	internal void VideoPos(int Idx)
	{
		PlayIdx = Idx;
		PlayObj.transform.position = PlayList[PlayIdx].Pos;
		PlayObj.transform.rotation = PlayList[PlayIdx].Rot;
		if (isPlay)
		{
			PlayRacer.ClearSmoke();
			StopAllCoroutines();
			StartCoroutine(PlayBack());
		}
	}

	/// <summary>
	/// Index of the sample the ghost is moving toward during playback.
	/// </summary>
	private int PlayIdx;

	private Vector3 dir;

	/// <summary>
	/// Clears dontdestroy even when the recorder is disabled, then starts playback from the current
	/// PlayIdx unless it is already playing.
	/// </summary>
	public void PlayRec()
	{
		dontdestroy = false;

		if (!Enabled) return;
		if (HasRec && !isPlay)
		{
			isPlay = true;
			StartCoroutine(PlayBack());
		}
	}

	/// <summary>
	/// Moves the ghost between consecutive samples, each segment lasting its target sample's Dt,
	/// and needs at least two samples. The start index is clamped so that a next sample exists:
	/// with 10 samples, index 12 becomes 8, and the first segment runs from sample 8 to 9.
	/// </summary>
	IEnumerator PlayBack()
	{
		if (!Enabled || PlayList.Count < 2) yield break;
		PlayIdx = Mathf.Clamp(PlayIdx, 0, PlayList.Count - 2);
		RecPos pos = PlayList[PlayIdx];
		PlayIdx++;
		RecPos LastPos = PlayList[PlayIdx];
		float PlayDeltaTime = LastPos.Dt;
		dir = LastPos.Pos - pos.Pos;
		float spd = dir.magnitude / PlayDeltaTime;
		dir.Normalize();
		float dt = 0;
		// Stops once the segment to the last sample has played, the ghost being gone, or StopPlay.
		while (isPlay && PlayIdx < PlayList.Count && PlayObj)
		{
			Vector3 p = Vector3.Lerp(pos.Pos, LastPos.Pos, dt / PlayDeltaTime);
			PlayObj.transform.position = p;
			PlayObj.transform.rotation = Quaternion.Lerp(pos.Rot, LastPos.Rot, Mathf.Clamp01(dt / PlayDeltaTime));
			PlayRacer.Smoke(LastPos.Smoke);
            if (PlayRacer.BreakLight) PlayRacer.BreakLight.SetActive(LastPos.BreakLight);
			// The segment advances a frame early, and leftover time carries over. For example,
			// with a 0.1 s segment, dt of 0.08 and a 0.03 s frame, dt becomes -0.02 and then 0.01
			// after the frame.
			if (dt + Time.deltaTime >= PlayDeltaTime)
			{
				dt -= PlayDeltaTime;
				PlayIdx++;
				pos = LastPos;
				LastPos = PlayList[Mathf.Min(PlayIdx, PlayList.Count - 1)];
				PlayDeltaTime = LastPos.Dt;
				dir = LastPos.Pos - pos.Pos;
				spd = dir.magnitude / PlayDeltaTime;
				dir.Normalize();
			}
			yield return null;
			dt += Time.deltaTime;
		}
		// Smoke and brake light are switched off however the loop ended.
		PlayRacer.Smoke(false);
        if (PlayRacer.BreakLight) PlayRacer.BreakLight.SetActive(false);
		StopPlay();
	}

	/// <summary>
	/// PlayBack sees isPlay cleared on its next frame and stops.
	/// </summary>
	public void StopPlay()
	{
        if (!Enabled) return;
        if (isPlay)
		{
			isPlay = false;
			OnPlayStop?.Invoke();
    	}
	}



}
