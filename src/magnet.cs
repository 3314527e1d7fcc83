using UnityEngine;

/// <summary>
/// Sits on each magnet of the swimmer. newOscillatoryModel fills RigidBody in Start and applies
/// the field's torque and the tail drag through it.
/// </summary>
public class magnet : MonoBehaviour
{
    public Rigidbody RigidBody;
}
