/*
 * Shakes a camera transform by easing it out to a random offset and back in short legs, each leg
 * weaker than the last, then returning it to where it started. StartCameraShake sets the shake
 * length and restarts the StartShake coroutine. StartShake records the resting position in
 * CameraOriPos, moves the transform each frame and clears isPlaying when it ends. DisableShake and
 * StartCameraShake rely on CameraOriPos to put the camera back when they stop a shake early. The
 * static Instance returns whichever component ran Awake last.
 */
using UnityEngine;
using System.Collections;

public class PLCameraShake : MonoBehaviour
{
    /// <summary>
    /// Length in seconds of one out-and-back leg toward a single random offset.
    /// </summary>
    private const float ShakeDurPerDir = 0.1f;

    public Transform camTransform;
    public float shakeAmount = 0.3f;
    public float decreaseFactor = 1;

    [System.NonSerialized][HideInInspector] public float shakeDuration = 0f;
    [System.NonSerialized][HideInInspector] public Vector3 CameraOriPos = Vector3.zero;
    [System.NonSerialized][HideInInspector] public bool IsShakeOn = true;
    private bool isPlaying = false;

    /// <summary>
    /// Holds the last instance registered in Awake, and Instance reads it back; Instance is null
    /// until some Awake has run.
    /// </summary>
    private static System.WeakReference s_Instance = new System.WeakReference(null);
    public virtual void Awake()
    {
        s_Instance.Target = this;
        if (camTransform == null)
        {
            // Falls back to this object's own transform when none was assigned.
            camTransform = GetComponent<Transform>();
        }
    }

    public bool IsPlaying { get { return isPlaying; } }

    public void StartCameraShake()
    {
        if (!IsShakeOn) return;

        // The camera is put back to its resting position before the running shake is stopped,
        // because StartShake captures CameraOriPos from the current position and would otherwise
        // treat the displaced point as the new rest.
        if (isPlaying)
        {
            camTransform.localPosition = CameraOriPos;
            StopCoroutine("StartShake");
        }

        // A new call resets the budget to 0.5 seconds instead of adding to what is left.
        shakeDuration = 0.5f;
        StartCoroutine("StartShake");
    }

    public void DisableShake()
    {
        if (isPlaying)
        {
            camTransform.localPosition = CameraOriPos;
            StopCoroutine("StartShake");
        }

        IsShakeOn = false;
    }

    public void EnableShake()
    {
        IsShakeOn = true;
    }

    /// <summary>
    /// Virtual so that a subclass can supply another per-frame time step for the shake.
    /// </summary>
    public virtual float GetDeltatime () { return Time.deltaTime; }

    IEnumerator StartShake()
    {
        CameraOriPos = camTransform.localPosition;
        isPlaying = true;

        float curAmount = 1;
        while (shakeDuration > 0f)
        {
            float processedTime = 0;
            // The offset lies in the local XY plane, with a length up to curAmount times
            // shakeAmount.
            Vector3 shakeDest = Random.insideUnitCircle * curAmount * shakeAmount;
            while (processedTime <= ShakeDurPerDir)
            {
                // val grows with the square of elapsed time and reaches 1 at the leg's end; for
                // example at t 0.05 it is 0.25, so the offset is half of shakeDest.
                float val = (processedTime * processedTime) / (ShakeDurPerDir * ShakeDurPerDir);
                Mathf.Clamp01(val);
                // This forms a peak: the offset rises to the full shakeDest where val is 0.5 (near
                // t 0.071) and falls back to zero at val 1.
                if (val > 0.5f)
                    camTransform.localPosition = CameraOriPos + shakeDest * (1f - val) * 2;
                else
                    camTransform.localPosition = CameraOriPos + shakeDest * val * 2;

                yield return new WaitForEndOfFrame();
                processedTime += GetDeltatime();
            }

            // The budget falls by the real length of the leg, which runs a little over 0.1 because
            // the loop exits only past that value, so 0.5 seconds gives about five legs.
            shakeDuration -= processedTime;
            // With decreaseFactor 1, each leg of about 0.1 seconds lowers the strength by about
            // 0.1, from 1 down to about 0.5 by the end.
            curAmount -= Mathf.Clamp01(processedTime * decreaseFactor);
            yield return new WaitForEndOfFrame();
        }
        shakeDuration = 0;
        camTransform.localPosition = CameraOriPos;
        isPlaying = false;
    }

    static public PLCameraShake Instance
    {
        get { return (PLCameraShake)s_Instance.Target; }
    }
}
