/*
 * Each frame shows the ship camera only in ship mode. While the thrusters are ready and the
 * generator has electricity, it also flies the followed object with the vertical axis and the
 * mouse.
 */
using UnityEngine;

public class S_ShipController : MonoBehaviour
{
    public GameObject playerShip;       // what the ship follows
    public GameObject playerShipModel;  // its up is the ship's gravity up
    public Transform centerOfTheShip;
    public GameObject shipCamera;

    public float moveSpeed = 5f;
    public float mouseSensitivity = 2f;

    void Update()
    {
        bool shipMode = S_GeneralControl.instance.currentControlMode == S_GeneralControl.CurrentControlMode.Ship;
        shipCamera.SetActive(shipMode);

        if (shipMode && S_PlayerShip.instance.thrusters.IsSystemReady() && S_PlayerShip.instance.HasElectricity())
        {
            playerShip.transform.position += playerShip.transform.forward * Input.GetAxis("Vertical") * moveSpeed * Time.deltaTime;
            // Turns are per frame, not per second: a mouse X of 5 at sensitivity 2 turns 10
            // degrees.
            playerShip.transform.Rotate(Vector3.up, Input.GetAxis("Mouse X") * mouseSensitivity);
            playerShip.transform.Rotate(Vector3.right, -Input.GetAxis("Mouse Y") * mouseSensitivity);
        }
    }
}
