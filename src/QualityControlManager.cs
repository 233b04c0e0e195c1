using UnityEngine;

/// <summary>
/// Picks the device's quality from a frame-rate sample. StartSampling measures frames in real time
/// until StopSampling (or until sampleDuration has passed); the average frame rate is saved, and
/// SetSampledQuality turns it into Quality. Without a sample the quality is Normal.
/// </summary>
public class QualityControlManager : Singleton<QualityControlManager> {
	public enum DeviceQuality {
		Low,
		Medium,
		Normal
	}

	private const string SAMPLE_KEY = "QualitySampleFPS";

	public float sampleDuration = 10f;
	// Frame rates below these give Low and Medium.
	public float lowQualityFPS = 20f;
	public float mediumQualityFPS = 40f;

	private DeviceQuality quality = DeviceQuality.Normal;
	private bool sampling;
	private int sampledFrames;
	private float sampleStart;

	public DeviceQuality Quality {
		get { return quality; }
	}

	public bool HasDeviceSampling {
		get { return PlayerPrefs.HasKey(SAMPLE_KEY); }
	}

	public bool IsSampling {
		get { return sampling; }
	}

	void Awake() {
		SetSampledQuality();
	}

	public void StartSampling() {
		sampling = true;
		sampledFrames = 0;
		sampleStart = Time.realtimeSinceStartup;
		Logger.Log("Quality sampling started");
	}

	/// <summary>
	/// Ends the sample and saves its average frame rate, if any frame was measured.
	/// </summary>
	public void StopSampling() {
		if (!sampling) {
			return;
		}
		sampling = false;
		float elapsed = Time.realtimeSinceStartup - sampleStart;
		if (sampledFrames > 0 && elapsed > 0f) {
			float fps = sampledFrames / elapsed;
			PlayerPrefs.SetFloat(SAMPLE_KEY, fps);
			PlayerPrefs.Save();
			Logger.Log("Quality sample: " + fps + " fps over " + sampledFrames + " frames");
		}
	}

	/// <summary>
	/// Sets Quality from the saved sample; Normal when there is none.
	/// </summary>
	public void SetSampledQuality() {
		quality = DeviceQuality.Normal;
		if (HasDeviceSampling) {
			float fps = PlayerPrefs.GetFloat(SAMPLE_KEY);
			if (fps < lowQualityFPS) {
				quality = DeviceQuality.Low;
			} else if (fps < mediumQualityFPS) {
				quality = DeviceQuality.Medium;
			}
		}
	}

	void Update() {
		if (sampling) {
			sampledFrames++;
			if (Time.realtimeSinceStartup - sampleStart >= sampleDuration) {
				StopSampling();
			}
		}
	}
}
