/*
 * Drives an orthographic camera. Middle-mouse dragging and the scroll wheel set a target position
 * and target size in Update, and LateUpdate moves the camera toward them, either eased with
 * SmoothDamp or jumping straight there. Optional rectangular bounds limit the x and y of each
 * target. MoveToPosition and SetZoom let other code set the same targets from outside.
 */
using UnityEngine;

public class CameraMovement : MonoBehaviour
{
    private Camera cam;
    private Vector3 dragOrigin;
    /// <summary>
    /// Where the camera is heading. Input and the public setters write it, and only LateUpdate
    /// moves the transform toward it.
    /// </summary>
    private Vector3 targetPosition;
    private float targetZoom;
    /// <summary>
    /// SmoothDamp keeps its running velocity here between frames. A reset would make the easing
    /// stutter.
    /// </summary>
    private Vector3 velocity = Vector3.zero;
    private float zoomVelocity;

    [Header("Настройки перемещения")]
    [SerializeField] private bool smoothMovement = true;
    [SerializeField] private float smoothTime = 0.2f;

    [Header("Настройки масштабирования")]
    [SerializeField] private float zoomSpeed = 2f;
    [SerializeField] private float minZoom = 3f;
    [SerializeField] private float maxZoom = 10f;
    [SerializeField] private bool smoothZoom = true;
    [SerializeField] private float zoomSmoothTime = 0.2f;

    [Header("Границы перемещения")]
    [SerializeField] private bool useBoundaries = false;
    [SerializeField] private float minX = -10f;
    [SerializeField] private float maxX = 10f;
    [SerializeField] private float minY = -10f;
    [SerializeField] private float maxY = 10f;

    private bool isDragging;

    private void Start()
    {
        cam = GetComponent<Camera>();
        // Orthographic mode is forced because zoom changes orthographicSize, which only affects
        // orthographic cameras.
        cam.orthographic = true;
        targetPosition = transform.position;
        targetZoom = cam.orthographicSize;
    }

    private void Update()
    {
        HandleDrag();
        HandleZoom();
    }

    /// <summary>
    /// Runs after the Update input handling, so each frame's new target is applied in that same
    /// frame.
    /// </summary>
    private void LateUpdate()
    {
        if (smoothMovement)
            transform.position = Vector3.SmoothDamp(transform.position, targetPosition, ref velocity, smoothTime);
        else
            transform.position = targetPosition;

        if (smoothZoom)
            cam.orthographicSize = Mathf.SmoothDamp(cam.orthographicSize, targetZoom, ref zoomVelocity, zoomSmoothTime);
        else
            cam.orthographicSize = targetZoom;
    }

    private void HandleDrag()
    {
        // The world point under the cursor at the moment the middle button is pressed becomes the
        // anchor the drag keeps pinned.
        if (Input.GetMouseButtonDown(2))
        {
            dragOrigin = cam.ScreenToWorldPoint(Input.mousePosition);
            isDragging = true;
        }

        if (Input.GetMouseButtonUp(2))
        {
            isDragging = false;
        }

        if (isDragging)
        {
            Vector3 currentMousePos = cam.ScreenToWorldPoint(Input.mousePosition);
            // The anchor minus the current world point under the cursor is how far the camera must
            // shift to put the anchor back under the cursor.
            Vector3 difference = dragOrigin - currentMousePos;

            Vector3 newPosition = transform.position + difference;

            if (useBoundaries)
            {
                newPosition.x = Mathf.Clamp(newPosition.x, minX, maxX);
                newPosition.y = Mathf.Clamp(newPosition.y, minY, maxY);
            }

            // Z is kept from the transform so the camera stays at its depth in front of the scene.
            newPosition.z = transform.position.z;
            targetPosition = newPosition;
        }
    }

    private void HandleZoom()
    {
        float scroll = Input.GetAxis("Mouse ScrollWheel");
        if (scroll != 0)
        {
            // Scrolling up is positive and lowers the size, which zooms in. A 0.1 scroll at
            // zoomSpeed 2 takes 0.2 off before the result is clamped to the 3 to 10 range.
            targetZoom -= scroll * zoomSpeed;
            targetZoom = Mathf.Clamp(targetZoom, minZoom, maxZoom);
        }
    }

    /// <summary>
    /// Bounds are applied as they are for drags. Without smoothing, the camera jumps at once
    /// instead of on the next LateUpdate.
    /// </summary>
    public void MoveToPosition(Vector3 position)
    {
        if (useBoundaries)
        {
            position.x = Mathf.Clamp(position.x, minX, maxX);
            position.y = Mathf.Clamp(position.y, minY, maxY);
        }

        targetPosition = new Vector3(position.x, position.y, transform.position.z);

        if (!smoothMovement)
        {
            transform.position = targetPosition;
        }
    }


    /// <summary>
    /// The level is clamped to minZoom and maxZoom. Without smoothZoom it is applied immediately.
    /// </summary>
    public void SetZoom(float zoomLevel)
    {
        targetZoom = Mathf.Clamp(zoomLevel, minZoom, maxZoom);

        if (!smoothZoom)
        {
            cam.orthographicSize = targetZoom;
        }
    }


    private void OnDrawGizmosSelected()
    {
        if (useBoundaries)
        {
            Gizmos.color = Color.yellow;
            // With the defaults of -10 to 10 on both axes, the box is centred at 0 with a size of
            // 20 by 20.
            Vector3 center = new Vector3((minX + maxX) / 2, (minY + maxY) / 2, 0);
            Vector3 size = new Vector3(maxX - minX, maxY - minY, 0);
            Gizmos.DrawWireCube(center, size);
        }
    }
}
