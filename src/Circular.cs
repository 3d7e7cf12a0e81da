/*
 * Spins its object about Z at 500 degrees per second, stepped in FixedUpdate.
 */
using UnityEngine;

public class Circular : MonoBehaviour
{
    private void FixedUpdate()
    {
        this.transform.Rotate(Vector3.forward * Time.deltaTime * 500);
    }
}
