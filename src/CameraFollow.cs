/*
 * Keeps an orthographic camera on the car, drags an invisible left wall along behind it and zooms
 * out at high speed. Init must run first: it fits the view to wide screens, stores the normal
 * size, places the camera and the wall, records the starting gap between them, derives the
 * zoom-out size and threshold, and enables the component. LateUpdate then compares the car's last
 * two positions to choose how to follow, and ZoomOut and ZoomIn tween the orthographic size.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    Vector3 velocity = Vector3.zero;
    public float smoothSpeed;
    public Camera gameCamera;
    public Vector3 cameraOffset;
    
    public float cameraZoomOutSize;
    public float cameraZoomSpeed;

    public GameObject leftWall;
    public Vector3 leftWallOffset;

    private bool isZoomedOut;
    private float speedToZoom;
    private float cameraZoomInSize;

    private CarController carController;
    private Vector3 oldPosition;
    private Vector3 newPosition;
    private Bounds cameraBounds;

    private float wallCameraMinDist;
    
    public void Init()
    {
        carController = LevelController.Instance.carController;
        // Screens wider than 1.9:1, such as 2340×1080 (about 2.17), get size 11 and a vertical
        // offset of 0.8.
        if ((float)Screen.width / (float)Screen.height > 1.9f)
        {
            gameCamera.orthographicSize = 11f;
            cameraOffset = new Vector3(cameraOffset.x, 0.8f, 0f);
        }
        cameraZoomInSize = gameCamera.orthographicSize;
        gameCamera.transform.position = carController.transform.position + cameraOffset;
        newPosition = carController.transform.position;
        cameraBounds = OrthographicBounds(gameCamera);
        leftWall.transform.position = gameCamera.transform.position + leftWallOffset;
        wallCameraMinDist = Mathf.Abs(gameCamera.transform.position.x - leftWall.transform.position.x);
        // With size 11 this gives 13.2. speedToZoom is 95% of the car's top speed, so a maxSpeed
        // of 20 gives 19.
        cameraZoomOutSize = gameCamera.orthographicSize * 1.2f;
        speedToZoom = carController.maxSpeed * 0.95f;
        enabled = true;
    }
    
    void LateUpdate()
    {
        if (newPosition.x > oldPosition.x)
        {
            // Moving right, the camera follows while its left edge, using the view width measured
            // in Init, is past the wall, or while the car has passed the camera's offset point.
            if (gameCamera.transform.position.x - cameraBounds.size.x / 2 > leftWall.transform.position.x 
                || carController.transform.position.x > gameCamera.transform.position.x - cameraOffset.x)
            {
                var smoothPosition = carController.transform.position + cameraOffset;
                var cameraPosition = Vector3.SmoothDamp(gameCamera.transform.position, smoothPosition, ref velocity, smoothSpeed);
                gameCamera.transform.position = cameraPosition;
                // The wall catches up only once the camera has drawn further from it than the
                // starting gap.
                if (Mathf.Abs(gameCamera.transform.position.x - leftWall.transform.position.x) > wallCameraMinDist)
                {
                    leftWall.transform.position = gameCamera.transform.position + leftWallOffset;
                }
                
                if (carController._rigidbody2D.velocity.magnitude > speedToZoom && !isZoomedOut)
                {
                    ZoomOut();
                }
                else if (isZoomedOut)
                {
                    if (carController._rigidbody2D.velocity.magnitude < speedToZoom)
                    {
                        ZoomIn();
                    }
                }
            }
        }
        else if (newPosition.x < oldPosition.x)
        {
            // Moving left, the camera follows only while its left edge stays right of the wall, so
            // it never scrolls past it, and the wall stays put.
            if (gameCamera.transform.position.x - cameraBounds.size.x / 2 > leftWall.transform.position.x)
            {
                var smoothPosition = carController.transform.position + cameraOffset;
                var cameraPosition = Vector3.SmoothDamp(gameCamera.transform.position, smoothPosition, ref velocity, smoothSpeed);
                gameCamera.transform.position = cameraPosition;
            }
        }

        oldPosition = newPosition;
        newPosition = carController.transform.position;
    }
    
    public Bounds OrthographicBounds(Camera camera)
    {
        float screenAspect = (float) Screen.width / (float) Screen.height;
        // For example, size 11 on a 2:1 screen gives a 44×22 box centred on the camera.
        float cameraHeight = camera.orthographicSize * 2;
        Bounds bounds = new Bounds(
            camera.transform.position,
            new Vector3(cameraHeight * screenAspect, cameraHeight, 0));
        return bounds;
    }
    
    private void ZoomOut()
    {
        isZoomedOut = true;
        // Cancelling the running tween keeps a zoom-in and a zoom-out from fighting over the size.
        LeanTween.cancel(gameObject);
        float currentSize = gameCamera.orthographicSize;
        LeanTween.value(gameObject, currentSize, cameraZoomOutSize, cameraZoomSpeed).setOnUpdate((float size) =>
        {
            gameCamera.orthographicSize = size;
        });
    }
    
    private void ZoomIn()
    {
        isZoomedOut = false;
        LeanTween.cancel(gameObject);
        float currentSize = gameCamera.orthographicSize;
        LeanTween.value(gameObject, currentSize, cameraZoomInSize, cameraZoomSpeed).setOnUpdate((float size) =>
        {
            gameCamera.orthographicSize = size;
        });
    }
}
