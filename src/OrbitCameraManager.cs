/*
 * Places this object's camera on a sphere around m_Target, where yaw and pitch give the rotation
 * and distance gives the radius. Each update request sets all three, plus the field of view, then
 * moves the camera at once.
 */
using UnityEngine;
using Managers;
using Models;
using WebSocketSharp;
using Newtonsoft.Json;

public class OrbitCameraManager : MonoBehaviour, IManager
{
    public Transform m_Target;

    public float m_Distance = 2.0f;
    public float m_RotationPitch;
    public float m_RotationYaw;

    void Start()
    {
        // Seeds the angles from the object's scene placement, so a move before any request keeps
        // that placement.
        Vector3 RotEuler = transform.eulerAngles;
        m_RotationPitch = RotEuler.x;
        m_RotationYaw   = RotEuler.y;
    }

    private void Move()
    {
        if(m_Target)
        {
            Quaternion CurrentRotation  = Quaternion.Euler(m_RotationPitch, m_RotationYaw, transform.rotation.eulerAngles.z);
            Vector3 Direction           = new Vector3(0.0f, 0.0f, -m_Distance);

            // Rotating the offset (0,0,-d) puts the camera d units behind the target along its own
            // view direction. For example, yaw 90, pitch 0 and d 2 give target + (-2,0,0).
            Vector3 Position            = CurrentRotation * Direction + m_Target.position;

            transform.rotation          = CurrentRotation;
            transform.position          = Position;
        }
    }

    public void ConsumeUpdateRequest(UpdateRequest p_Request)
    {
        m_Distance      = p_Request.Distance;
        m_RotationYaw   = p_Request.Yaw;
        m_RotationPitch = p_Request.Pitch;

        // The camera on this object, the one that Move places; Camera.current is null outside
        // rendering callbacks.
        GetComponent<Camera>().fieldOfView = p_Request.Fov;

        Move();
    }
}
