using UnityEngine;

// A mineable asteroid placed in the scene, not spawned by the generator: it sets itself adrift
public class M_Asteroid : MonoBehaviour
{
    private Rigidbody myRigidbody;

    private void Start()
    {
        myRigidbody = GetComponent<Rigidbody>();

        myRigidbody.useGravity = false;
        myRigidbody.angularDamping = 0;
        myRigidbody.linearVelocity = Random.Range(0.1f, 0.3f) * Random.insideUnitSphere;
        myRigidbody.angularVelocity = Random.Range(0.1f, 0.3f) * Random.insideUnitSphere;

        enabled = false;
    }
}
