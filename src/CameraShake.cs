/*
 * Shakes the camera around its resting position for a set time, and sets the orthographic size at
 * start. blockShake and endShake load preset strengths and durations. Update then offsets the
 * transform randomly each frame until the duration, drained by deltaTime times decreaseFactor,
 * reaches zero, and then snaps the camera back.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{

    public Transform camTransform;
    public float shakeDuration;

    public float shakeAmount = 0.1f;
    public float decreaseFactor = 1.0f;


    public void blockShake()
    {
        decreaseFactor = 1f;
        shakeAmount = .1f;
        shakeDuration = .2f;
    }

    public void endShake()
    {
        decreaseFactor = 1f;
        shakeAmount = .2f;
        shakeDuration = 1f;
    }

    private Vector3 originalPos;

    void Awake()
    {
        if (camTransform == null)
        {
            camTransform = GetComponent(typeof(Transform)) as Transform;
        }
    }

    void Start()
    {
        Camera cam = this.GetComponent<Camera>();

        cam.orthographicSize = ScreenUtils.calculateCameraAdjustment();
    }

    void OnEnable()
    {
        originalPos = camTransform.localPosition;
    }

    void Update()
    {
        if (shakeDuration > 0)
        {
            camTransform.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;

            // Example: with duration 0.2 and factor 1 the shake lasts about 0.2 seconds, whatever
            // the frame rate.
            shakeDuration -= Time.deltaTime * decreaseFactor;
        }
        else
        {
            shakeDuration = 0f;
            camTransform.localPosition = originalPos;
        }
    }
}
