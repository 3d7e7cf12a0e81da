/*
 * Shakes the main camera with Perlin noise whose strength fades along a damper curve. ShakeCamera
 * is reached through the static Instance set by the first Awake and restarts a rotation shake
 * around the rotation recorded in Start. Two more coroutines run the same loop on the local
 * position and on the projection matrix.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    public Camera mainCamera;

    private Vector3 originalPos;
    private Quaternion originalRot;

    public static CameraShake Instance { get; private set; }

    public float duration = 2f;
    public float speed = 20f;
    public float magnitude = 2f;
    /// <summary>
    /// Full strength at the start, a third at 90% of the duration, and none at the end.
    /// </summary>
    public AnimationCurve damper = new AnimationCurve(new Keyframe[] { new Keyframe(
        0f, 1f), new Keyframe(0.9f, 0.33f, -2f, -2f), new Keyframe(1f, 0f, -5.65f, -5.65f) });

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    private void Start()
    {
        originalPos = mainCamera.transform.localPosition;
        originalRot = mainCamera.transform.localRotation;
    }

    public void ShakeCamera()
    {
        // Stopping every coroutine first means a new shake replaces one already running instead of
        // stacking on it.
        StopAllCoroutines();
        StartCoroutine(ShakeRotation(mainCamera.transform, originalRot, duration, speed, magnitude, damper));
    }

    private IEnumerator ShakePosition(Transform transform, Vector3 originalPosition, float duration, float speed, float magnitude, AnimationCurve damper = null)
    {
        float elapsed = 0f;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;

            // elapsed/duration runs from 0 to 1 to sample the curve. Without a curve the magnitude
            // stays constant.
            float damperedMagnitude = damper == null ? magnitude : damper.Evaluate(elapsed / duration) * magnitude;

            // Perlin noise lies roughly in 0–1, so subtracting half the magnitude centres the
            // offset on zero; a magnitude of 2 gives about ±1.
            float x = Mathf.PerlinNoise(Time.time * speed, 0f) * damperedMagnitude - damperedMagnitude / 2f;
            float y = Mathf.PerlinNoise(0f, Time.time * speed) * damperedMagnitude - damperedMagnitude / 2f;

            transform.localPosition = new Vector3(originalPosition.x + x, originalPosition.y + y, originalPosition.z);
            yield return null;
        }

        transform.localPosition = originalPosition;
    }

    private IEnumerator ShakeRotation(Transform transform, Quaternion originalRotation, float duration, float speed, float magnitude, AnimationCurve damper = null)
    {
        Vector3 originalEuler = originalRotation.eulerAngles;
        float elapsed = 0f;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;

            float damperedMagnitude = damper == null ? magnitude : damper.Evaluate(elapsed / duration) * magnitude;

            float x = 0;
            float y = Mathf.PerlinNoise(0f, Time.time * speed) * damperedMagnitude - damperedMagnitude / 2f;
            // Roll samples a different noise row at half the rate of yaw, so the two axes don't
            // move in step, and pitch stays fixed.
            float z = Mathf.PerlinNoise(0.5f, Time.time * speed * 0.5f) * damperedMagnitude - damperedMagnitude / 2f;

            mainCamera.transform.localRotation = Quaternion.Euler(new Vector3(originalEuler.x + x, originalEuler.y + y, originalEuler.z + z));
            yield return null;
        }

        // Restoring the recorded rotation removes the offset left over from the last frame.
        mainCamera.transform.localRotation = originalRotation;
    }

    private IEnumerator ShakeCameraProjection(Camera camera, float duration, float speed, float magnitude, AnimationCurve damper = null)
    {
        float elapsed = 0f;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;

            float damperedMagnitude = damper == null ? magnitude : damper.Evaluate(elapsed / duration) * magnitude;

            float x = Mathf.PerlinNoise(Time.time * speed, 0f) * damperedMagnitude - damperedMagnitude / 2f;
            float y = Mathf.PerlinNoise(0f, Time.time * speed) * damperedMagnitude - damperedMagnitude / 2f;

            float cameraHeight;
            float cameraWidth;

            cameraHeight = 2 * camera.nearClipPlane * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            cameraWidth = cameraHeight * camera.aspect;

            Matrix4x4 perspective = camera.projectionMatrix;
            // These terms shift the frustum off-centre like a lens shift. Dividing by the
            // near-plane size makes x and y offsets measured in near-plane units.
            perspective[0, 2] = 2f * x / cameraWidth;
            perspective[1, 2] = 2f * y / cameraHeight;
            camera.projectionMatrix = perspective;

            yield return null;
        }

        // Returns the camera to Unity's automatically computed projection.
        camera.ResetProjectionMatrix();
    }
}
