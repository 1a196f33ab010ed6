/*
 * Keeps the object facing the main camera and rescales it every frame so it keeps about the same
 * size on screen. Camera.main is fetched again whenever it is missing.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{
    private Camera cam;
    public float size = 1;

    void Start()
    {
        cam = Camera.main;
    }

    void LateUpdate()
    {
        if (cam == null)
        {
            cam = Camera.main;
        }

        transform.LookAt(cam.transform, cam.transform.up);

        transform.localScale = Vector3.one * CalculateGizmoScale(transform.position) * size;

        var angles = transform.localRotation.eulerAngles;
        transform.localRotation = Quaternion.Euler(angles);
    }

    private float CalculateGizmoScale(Vector3 pos)
    {
        // Scale grows with depth along the view axis, divided by the screen diagonal times
        // tan(fieldOfView). Objects behind the camera are clamped to 0.0001.
        var distanceInDirection = Vector3.Dot(pos - cam.transform.position, cam.transform.forward);


        float width = cam.pixelWidth;
        float height = cam.pixelHeight;

        float screenDiag = Mathf.Sqrt(width * width + height * height);
        float vPortInUnits = screenDiag * Mathf.Tan(cam.fieldOfView * Mathf.Deg2Rad);
        return Mathf.Max(0.0001f, distanceInDirection / vPortInUnits * 100);
    }
}
