/*
 * Spins its object about the local z axis by 5 degrees each frame, so the speed depends on the
 * frame rate.
 */
using UnityEngine;

public class RotateEternally : MonoBehaviour
{
    void Start()
    {
        
    }
    
    void Update()
    {
        transform.localRotation = Quaternion.Euler(transform.localRotation.eulerAngles + Vector3.forward * 5);
    }
}
