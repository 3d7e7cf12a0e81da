/*
 * Drags a background of equally sized layers along with the car and recycles the edge layers, so
 * the background appears endless. Init must run first: it positions the root, measures one layer's
 * width and enables the component, which starts Update. Each frame, Update moves the root to a
 * scaled car position. When the camera nears the leftmost or rightmost layer, that side's far
 * layer is moved across.
 */
using UnityEngine;

public class Parallax : MonoBehaviour
{
    public Transform[] layers;
    public Transform cameraTransform;
    public Vector3 parallaxSpeed;
    public float parallaxCameraOffset;
    /// <summary>
    /// Added to the camera position in Init and to the car position every frame; its z value sets
    /// the depth of the whole background.
    /// </summary>
    public Vector3 parallaxOffset = new Vector3(0f, -1.5f, 10f);

    private int leftIndex;
    private int rightIndex;
    private float backgroundSize;

    private Vector3 targetPosition;

    public void Init()
    {
        leftIndex = 0;
        rightIndex = layers.Length - 1;

        transform.position = new Vector3(cameraTransform.position.x + parallaxOffset.x,
                                             cameraTransform.position.y + parallaxOffset.y,
                                             parallaxOffset.z);

        // Every layer is treated as having the width of the first one.
        backgroundSize = layers[0].GetComponent<SpriteRenderer>().bounds.size.x;

        // Update does nothing until Init has run, because this line is what enables the component.
        enabled = true;
    }

    private void Update()
    {
        targetPosition = LevelController.Instance.carController.transform.position + parallaxOffset;
        // Scaling the position makes the background lag behind the car; with parallaxSpeed.x 0.5,
        // offset x 0 and the car at x 20, the root sits at x 10.
        targetPosition.x *= parallaxSpeed.x;
        targetPosition.y *= parallaxSpeed.y;
        transform.position = targetPosition;

        // parallaxCameraOffset is the margin from an edge layer's position at which recycling
        // starts.
        if (cameraTransform.position.x < layers[leftIndex].transform.position.x + parallaxCameraOffset)
            ScrollLeft();
        if (cameraTransform.position.x > layers[rightIndex].transform.position.x - parallaxCameraOffset)
            ScrollRight();
    }

    private void ScrollLeft()
    {
        // Moves the rightmost layer one width to the left of the leftmost layer, keeping that
        // layer's y and z.
        layers[rightIndex].position = new Vector3(layers[leftIndex].position.x - backgroundSize,
                                                    layers[leftIndex].position.y,
                                                    layers[leftIndex].position.z);
        // The moved layer becomes the new left edge and the right index steps back with
        // wraparound; with three layers, left 0 and right 2 become left 2 and right 1.
        leftIndex = rightIndex;
        rightIndex--;
        if (rightIndex < 0)
            rightIndex = layers.Length - 1;
    }

    private void ScrollRight()
    {
        // Mirror of ScrollLeft: the leftmost layer moves one width past the rightmost, and the
        // indices step forward; with three layers, left 0 and right 2 become left 1 and right 0.
        layers[leftIndex].position = new Vector3(layers[rightIndex].position.x + backgroundSize,
                                                    layers[rightIndex].position.y,
                                                    layers[rightIndex].position.z);
        rightIndex = leftIndex;
        leftIndex++;
        if (leftIndex == layers.Length)
            leftIndex = 0;
    }
}
