/*
 * Counts frames and, once per updateInterval of real time, shows frames divided by elapsed
 * seconds; e.g. 30 frames over 0.5 s shows 60.00.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
    public UILabel label;

    public float updateInterval = 0.5f;

    private double lastInterval;
    private int frames = 0;
    private float fps;

	void Start() {
        lastInterval = Time.realtimeSinceStartup;
        frames = 0;
    }

    void Update()
    {
        frames++;
        float timeNow = Time.realtimeSinceStartup;
        if (timeNow > lastInterval + updateInterval)
        {
            fps = frames / (float)(timeNow - lastInterval);
            frames = 0;
            lastInterval = timeNow;
            label.text = fps.ToString("f2");
        }
    }
}
