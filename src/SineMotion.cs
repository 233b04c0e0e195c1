/*
 * Moves the object along a sine wave on each axis every physics step. Each axis's frequency and
 * magnitude drift back and forth between their min and max settings. Start caches the max−min
 * ranges and FixedUpdate passes them to PingPongVector. The previous step's offset is removed
 * before the new one is added, so other movement of the object is kept rather than overwritten.
 */
using System;
using UnityEngine;

// Translates an object side to side with a sine function.

public class SineMotion : MonoBehaviour
{
    public Vector3 minMagnitude;

    public Vector3 maxMagnitude;

    public Vector3 magnitudeOscillationSpeed;

    public Vector3 minFrequency;

    public Vector3 maxFrequency;

    public Vector3 frequencyOscillationSpeed;

    private Vector3 magnitudeRange;

    private Vector3 frequencyRange;

    void Start()
    {
        magnitudeRange = maxMagnitude - minMagnitude;
        frequencyRange = maxFrequency - minFrequency;
    }

    void FixedUpdate()
    {
        Vector3 frequency = SineMotion.PingPongVector(frequencyRange, frequencyOscillationSpeed, minFrequency);
        Vector3 magnitude = SineMotion.PingPongVector(magnitudeRange, magnitudeOscillationSpeed, minMagnitude);

        Vector3 offset;
        // Time is wrapped to the range 0 to 2π before it is multiplied by each axis's frequency.
        float time = Time.time % (float)(Math.PI * 2f);
        offset.x = Mathf.Sin(time * frequency.x) * magnitude.x;
        offset.y = Mathf.Sin(time * frequency.y) * magnitude.y;
        offset.z = Mathf.Sin(time * frequency.z) * magnitude.z;

        transform.position = transform.position - lastOffset + offset;
        lastOffset = offset;
    }

    private Vector3 lastOffset;

    private static Vector3 PingPongVector(Vector3 range, Vector3 speedMultiplier, Vector3 min)
    {
        Vector3 oscillation;
        // A zero range returns min without calling PingPong. For example, min 1, range 2 and speed
        // 1 at time 3 give 1 + PingPong(3, 2) = 1 + 1 = 2.
        oscillation.x = range.x != 0f ? min.x + Mathf.PingPong(Time.time * speedMultiplier.x, range.x) : min.x;
        oscillation.y = range.y != 0f ? min.y + Mathf.PingPong(Time.time * speedMultiplier.y, range.y) : min.y;
        oscillation.z = range.z != 0f ? min.z + Mathf.PingPong(Time.time * speedMultiplier.z, range.z) : min.z;

        return oscillation;
    }
}
