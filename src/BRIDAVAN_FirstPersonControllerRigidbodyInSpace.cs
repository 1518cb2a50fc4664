/*
 * Flies the player as a free-floating body outside the ship and serves as the enemy target through
 * IEnemyTarget. Update turns the body with the mouse around its local axes, while FixedUpdate
 * damps velocity, applies thrust from WASD, Space and LeftControl and roll torque from Q and E,
 * with keys read only while the player is alive. InitializeController reconfigures the shared
 * Rigidbody and colliders for space flight. TransitionToControllersInsideShip starts a coroutine
 * that glides the body onto the ship floor, turns it upright and lowers the walker's camera, then
 * sets transitionToInsideReady.
 */
using System.Collections;
using UnityEngine;


public class BRIDAVAN_FirstPersonControllerRigidbodyInSpace : MonoBehaviour, IEnemyTarget
{
    [Header("Input Sensitivity")]
    [SerializeField] private float mouseSensitivity = 2f;
    [SerializeField] private bool invertY = false;
    /// <summary>
    /// The transition coroutine sets this to 0.5 before it starts rotating.
    /// </summary>
    [SerializeField] private float rotationDuration = 0.25f;
    [SerializeField] private AnimationCurve rotationCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    [Header("Movement Settings")]
    [SerializeField] private float thrustForce = 10f;
    [SerializeField] private float rollSpeed = 100f;
    /// <summary>
    /// Velocity is multiplied by this every physics step; at a 0.02 s step, 0.95 per step leaves
    /// about 8% of the speed after one second.
    /// </summary>
    [SerializeField] private float dampingFactor = 0.95f;
    private Rigidbody rb;
    private Quaternion targetRotation;

    public CapsuleCollider capsuleCollider;
    public BoxCollider boxCollider;

    /// <summary>
    /// False while the entry coroutine runs and true once both its position and camera conditions
    /// are met.
    /// </summary>
    public bool transitionToInsideReady = false;

    private void Start()
    {
        if (rb == null)
        {
            rb = GetComponent<Rigidbody>();
        }

        if (capsuleCollider == null)
        {
            capsuleCollider = GetComponent<CapsuleCollider>();
        }

        if (boxCollider == null)
        {
            boxCollider = GetComponent<BoxCollider>();
        }



        // Without a Rigidbody the controller switches itself off and skips InitializeController.
        if (rb == null)
        {
            Debug.LogError("RigidBody component required for SpaceFlightController!");
            enabled = false;
            return;
        }

        // Desactivar gravedad y configurar física
        rb.useGravity = false;
        targetRotation = transform.rotation;

        InitializeController();
    }

    public void TransitionToControllersInsideShip()
    {
        StartCoroutine(Coroutine_TransitionToControllersInsideTheShip());
    }

    IEnumerator Coroutine_TransitionToControllersInsideTheShip()
    {
        transitionToInsideReady = false;
        // The box collider stays off for the whole glide, so the body can pass through colliders
        // while entering.
        boxCollider.enabled = false;
        Vector3 groundTargetPosition = transform.position;
        // The target is where a ray along the ship model's down meets the floor plane; if it
        // misses, the target stays at the current position, so only the rotation and camera steps
        // act.
        Plane planeToFindSuelo = new Plane(S_GeneralControl.instance.s_ShipController.playerShipModel.transform.up, S_GeneralControl.instance.s_ShipController.playerShipModel.transform.position);
        Ray ray = new Ray(transform.position, -S_GeneralControl.instance.s_ShipController.playerShipModel.transform.up);
        float distanceToPlane = 0;

        if (planeToFindSuelo.Raycast(ray, out distanceToPlane))
        {
            Vector3 targetPosition = ray.GetPoint(distanceToPlane);
            groundTargetPosition = targetPosition;
        }

        bool salir = false;
        float elapsedTime = 0f;
        rotationDuration = 0.5f;
        
        // ANIMACIÓN ENTRANDO EN LA NAVE

        while (salir==false)
        {
            float distanceToTargetNormalPos = Vector3.Distance(transform.position, groundTargetPosition);


            Debug.Log("DRAWING LINE RAY, Distance: "+Vector3.Distance(transform.position, groundTargetPosition));
            Debug.DrawLine(transform.position, groundTargetPosition, Color.green);

            // Moves 3 units per second toward the target regardless of frame rate and never
            // overshoots.
            transform.position = Vector3.MoveTowards(transform.position, groundTargetPosition, 3f*Time.deltaTime);

            if (elapsedTime < rotationDuration)
            {
                // t is read before elapsedTime grows, so it runs from 0 up to just under 1, and
                // tilting happens only during the first rotationDuration seconds.
                float t = elapsedTime / rotationDuration; // Progreso de 0 a 1
                float smoothedT = rotationCurve.Evaluate(t);
                elapsedTime += Time.deltaTime;

                Vector3 targetUp = Vector3.Slerp(transform.up, S_GeneralControl.instance.s_ShipController.playerShipModel.transform.up, smoothedT);
                // Applies only the change in up, keeping the current heading as far as possible.
                transform.rotation =Quaternion.FromToRotation(transform.up, targetUp)* transform.rotation;
                
                
            }

            if (distanceToTargetNormalPos < 1f)
            {
                // Within 1 unit of the floor, the walker's camera slides at 3 units per second
                // toward its standing height.
                S_GeneralControl.instance.s_firstPersonController.playerCamera.transform.localPosition = Vector3.MoveTowards(S_GeneralControl.instance.s_firstPersonController.playerCamera.transform.localPosition, Vector3.up * S_GeneralControl.instance.s_firstPersonController.cameraHeight, 3f * Time.deltaTime);
            }

            // Both conditions must hold; when the ray missed, distance is already 0 and only the
            // camera condition decides.
            if (distanceToTargetNormalPos < 0.15f && Vector3.Distance(S_GeneralControl.instance.s_firstPersonController.playerCamera.transform.localPosition, Vector3.up * S_GeneralControl.instance.s_firstPersonController.cameraHeight)<0.1f)
            {
                salir = true;
            }


            // Yielding null advances the glide one step per frame.
            yield return null;
        }
        
        transitionToInsideReady = true;
    }

    public void InitializeController()
    {
        if (rb == null)
        {
            rb = GetComponent<Rigidbody>();
        }

        if (capsuleCollider == null)
        {
            capsuleCollider = GetComponent<CapsuleCollider>();
        }

        if (boxCollider == null)
        {
            boxCollider = GetComponent<BoxCollider>();
        }

        capsuleCollider.enabled = false;
        boxCollider.enabled = true;
        transform.parent = null;
        // Puts the first child at the body's pivot for flight.
        transform.GetChild(0).localPosition = Vector3.zero;
        rb.freezeRotation=false;
        // With mass 100, thrust of 10 applied as a plain force gives 0.1 units per second squared.
        rb.mass = 100;
        rb.linearDamping = 0.01f;
        rb.angularDamping = 0.6f;

        // The disabled capsule is shrunk here, and SetControlMode_PlayerInsideShip sets its height
        // back to 1.4.
        capsuleCollider.height = 0.25f;
        capsuleCollider.center =Vector3.zero;
    }

    private void Update()
    {

        if (S_GeneralControl.instance.player.isAlive)
        {
            // Rotación con mouse
            float mouseX = Input.GetAxis("Mouse X") * mouseSensitivity;
            // With invertY false the factor is -1, so moving the mouse up gives a negative pitch
            // angle that raises the nose.
            float mouseY = Input.GetAxis("Mouse Y") * mouseSensitivity * (invertY ? 1 : -1);

            // Rotate defaults to local space, so yaw and pitch follow the current roll.
            transform.Rotate(Vector3.up, mouseX);
            transform.Rotate(Vector3.right, mouseY);
            
        }
    }

    private void FixedUpdate()
    {
        // Damping runs even while dead, so a dead player drifts to a stop.
        rb.linearVelocity *= dampingFactor;

        Vector3 movement = Vector3.zero;
        Vector3 roll = Vector3.zero;

        if (S_GeneralControl.instance.player.isAlive)
        {
            

        // Movimiento básico
        if (Input.GetKey(KeyCode.W))
            movement += transform.forward;
        if (Input.GetKey(KeyCode.S))
            movement -= transform.forward;

        // Volanteo lateral
        if (Input.GetKey(KeyCode.A))
            movement -= transform.right;
        if (Input.GetKey(KeyCode.D))
            movement += transform.right;

        // Vertical
        if (Input.GetKey(KeyCode.Space))
            movement += transform.up;
        if (Input.GetKey(KeyCode.LeftControl))
            movement -= transform.up;

        // Barrel Roll
        if (Input.GetKey(KeyCode.Q))
            roll= transform.forward;
        // Both roll keys assign rather than add, so E wins when Q and E are held together.
        if (Input.GetKey(KeyCode.E))
            roll= -transform.forward;

        }

        // Física de movimiento
        if (movement.magnitude > 0.1f)
        {
            // Opposing keys cancel to zero and fall below 0.1; normalizing keeps diagonal thrust
            // equal to straight thrust.
            rb.AddForce(movement.normalized * thrustForce);
        }

        // A zero roll vector adds no torque; angularDamping slows any spin after release.
        rb.AddTorque(roll * rollSpeed);
    }


    public bool IsAlive()
    {
        // The IEnemyTarget members forward health queries and damage to S_Player and expose this
        // body's transform.
        return S_GeneralControl.instance.player.isAlive;
    }

    public void DealDamage(float damage)
    {
        S_GeneralControl.instance.player.DamagePlayer(damage);
    }

    public Vector3 GetPosition()
    {
        return transform.position;
    }

    public Transform GetTransform()
    {
        return transform;
    }
}
