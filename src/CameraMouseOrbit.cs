using UnityEngine;

/// <summary>
/// Orbits the camera around a target, turned by the mouse or by itself.
/// </summary>
public class CameraMouseOrbit : MonoBehaviour
{
    public Transform target;
    public float distance = 4f;

    /// <summary>
    /// While true, the mouse axes turn the camera, one degree a unit.
    /// </summary>
    public bool interactable = true;

    /// <summary>
    /// While true, the camera turns by the auto speeds in degrees a second, and its distance
    /// changes by autoSpeedDistance a second.
    /// </summary>
    public bool autoMovement = false;
    public float autoSpeedX = 20f;
    public float autoSpeedY = 0f;
    public float autoSpeedDistance = 0.5f;

    private float _x;
    private float _y;

    private void Update()
    {
        if (interactable)
        {
            _x += Input.GetAxis("Mouse X");
            _y -= Input.GetAxis("Mouse Y");
        }

        if (autoMovement)
        {
            _x += autoSpeedX * Time.deltaTime;
            _y += autoSpeedY * Time.deltaTime;
            distance += autoSpeedDistance * Time.deltaTime;
        }

        Quaternion rotation = Quaternion.Euler(_y, _x, 0);
        transform.rotation = rotation;
        transform.position = target.position + rotation * new Vector3(0, 0, -distance);
    }
}
