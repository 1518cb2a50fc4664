/*
 * Drives a Rigidbody first-person walker whose "down" follows the ship: each frame Update points
 * gravityDirection opposite the ship model's up, reads movement and mouse input while the player
 * is alive, and refreshes the grounded state. FixedUpdate then applies custom gravity, movement
 * forces and a gradual tilt of the body toward the gravity-defined up. The moveDirection,
 * isRunning, isGrounded and gravityDirection fields carry state from Update into FixedUpdate.
 * SetControlMode_PlayerInsideShip and SetControlMode_Ship turn the component on or off, parent the
 * body to the ship and show or hide the camera. Every frame it reads the ship and player through
 * S_GeneralControl.instance.
 */
using UnityEngine;

public class BRIDAVAN_FirstPersonControllerRigidbody : MonoBehaviour
{

    

    [Header("Movement Settings")]
    [SerializeField] private float walkSpeed = 5f;
    [SerializeField] private float runSpeed = 10f;
    [SerializeField] private float jumpForce = 5f;
    [SerializeField] private float airControl = 0.5f;
    [SerializeField] private float groundDrag = 6f;
    [SerializeField] private float airDrag = 0.5f;

    [Header("Look Settings")]
    [SerializeField] private float mouseSensitivity = 2f;
    [SerializeField] private float lookXLimit = 80f;

    [Header("Ground Detection")]
    [SerializeField] private float groundDistance = 0.4f;
    [SerializeField] private LayerMask groundMask;
    [SerializeField] private Transform groundCheck;

    [Header("Gravity Settings")]
    [SerializeField] private float gravityStrength = 20f;
    /// <summary>
    /// Overwritten every Update by SetGravityDirection, so the inspector value only matters until
    /// the first frame.
    /// </summary>
    [SerializeField] private Vector3 gravityDirection = Vector3.down;
    [SerializeField] private float orientationSpeed = 10f;
    [SerializeField] private float terminalVelocity = 40f;


    [SerializeField] public Transform playerCamera;
    private Rigidbody rb;
    private Vector3 moveDirection;
    private float rotationX;
    /// <summary>
    /// Written by CheckGround each Update and read by Jump input, ApplyGravity and HandleMovement
    /// in the next physics steps.
    /// </summary>
    public bool isGrounded;
    private bool isRunning;
    public CapsuleCollider capsuleCollider;
    public BoxCollider boxCollider;

    /// <summary>
    /// Recomputed every Update; while it stays above 15 units, PlayerIsOutsideTheShipSomehow is
    /// called on every frame.
    /// </summary>
    public float distanceFromPlayerToShip;


    /// <summary>
    /// Local camera height used here on entering the ship and by the in-space controller's
    /// transition, which glides the camera to this height.
    /// </summary>
    public float cameraHeight = 1.4f;


    private void Start()
    {
       

        if (rb == null)
        {
            rb = GetComponent<Rigidbody>();
        }

        if (boxCollider == null)
        {
            boxCollider = GetComponent<BoxCollider>();
        }

            // Unlike the other components, the capsule is fetched again even if one was assigned
            // in the inspector.
            capsuleCollider = GetComponent<CapsuleCollider>();
        
        rb = GetComponent<Rigidbody>();
        // Built-in gravity is off because ApplyGravity pushes along gravityDirection instead;
        // rotation is frozen so collisions never tip the body, leaving all turning to HandleLook
        // and AlignWithGravity.
        rb.useGravity = false;
        rb.freezeRotation = true;
        rb.mass = 0.1f;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        // Crear ground check si no existe
        if (groundCheck == null)
        {
            GameObject check = new GameObject("GroundCheck");
            check.transform.parent = transform;
            // With the default groundDistance of 0.4, the check sphere spans from 1.3 to 0.5 units
            // below the pivot.
            check.transform.localPosition = new Vector3(0, -0.9f, 0);
            groundCheck = check.transform;
        }

        // Si no hay cámara asignada, asignar la principal
        if (playerCamera == null && Camera.main != null)
        {
            playerCamera = Camera.main.transform;
            // Parenting the camera makes it follow the body's yaw and tilt, while HandleLook only
            // sets its local pitch.
            playerCamera.parent = transform;
            playerCamera.localPosition = new Vector3(0, 0.7f, 0); 
        }



        
    }

    private void Update()
    {
        distanceFromPlayerToShip = Vector3.Distance(transform.position, S_GeneralControl.instance.s_ShipController.centerOfTheShip.position);
        if (distanceFromPlayerToShip > 15)
        {
            S_GeneralControl.instance.PlayerIsOutsideTheShipSomehow();
        }


        // Negating the ship model's up each frame keeps gravity pointing at the ship floor as the
        // ship turns; a zero vector is ignored by SetGravityDirection.
        SetGravityDirection(-S_GeneralControl.instance.s_ShipController.playerShipModel.transform.up);

        if (S_GeneralControl.instance.player.isAlive)
        {
            HandleInput();
            HandleLook();
        } else
        {
            // With no input while dead, HandleMovement's grounded branch brakes planar velocity to
            // zero and the view stops turning.
            moveDirection = Vector3.zero;
        }
        
        // Runs even while dead so drag and the grounded flag stay current for FixedUpdate.
        CheckGround();
    }

    public void SetControlMode_Ship()
    {
        // A disabled MonoBehaviour gets neither Update nor FixedUpdate, and the kinematic body
        // simply rides along with its new ship parent.
        this.enabled = false;
        this.transform.parent = S_GeneralControl.instance.s_ShipController.playerShip.transform;
        rb.isKinematic = true;
        DisableCamera();
    }

    public void SetControlMode_PlayerInsideShip()
    {
        // These lookups let the method work even if Start has not run yet.
        if (boxCollider == null) { boxCollider =GetComponent<BoxCollider>(); }
        if (rb == null) { rb=GetComponent<Rigidbody>(); }
        if (capsuleCollider == null) { capsuleCollider =GetComponent<CapsuleCollider>(); }

        moveDirection = Vector3.zero;
        // The walking setup uses the capsule; the in-space controller's InitializeController does
        // the reverse.
        capsuleCollider.enabled = true;
        boxCollider.enabled = false;
        rb.isKinematic = false;
        rb.freezeRotation = true;
        this.enabled = true;
        rb.mass = 0.1f;
        playerCamera.localPosition= Vector3.up*cameraHeight;
        // A 1.4-high capsule centred at 0.7 runs from the pivot up to 1.4, so the pivot sits at
        // the feet, matching the camera height.
        capsuleCollider.height = 1.4f;
        capsuleCollider.center= Vector3.up*0.7f;

        transform.parent =S_GeneralControl.instance.s_ShipController.playerShip.transform;


        // Casts along the ship's down onto the plane through the ship origin; if the player is
        // above that plane he is snapped onto it, otherwise Raycast returns false and the position
        // is kept.
        Plane planeToFindSuelo = new Plane(S_GeneralControl.instance.s_ShipController.playerShip.transform.up, S_GeneralControl.instance.s_ShipController.playerShip.transform.position);
        Ray ray = new Ray(transform.position, -S_GeneralControl.instance.s_ShipController.playerShip.transform.up);
        float distanceToPlane = 0;

        if (planeToFindSuelo.Raycast(ray, out distanceToPlane))
        {
            Vector3 targetPosition = ray.GetPoint(distanceToPlane);
            transform.position = targetPosition;
        }

        EnableCamera();
    }

    public void EnableCamera()
    {
        playerCamera.gameObject.SetActive(true);
    }

    public void DisableCamera()
    {
        playerCamera.gameObject.SetActive(false);
    }


    private void FixedUpdate()
    {
        // Gravity comes first, then movement, which on the ground overrides only the planar part
        // of velocity, then orientation.
        ApplyGravity();
        HandleMovement();
        AlignWithGravity();
    }

    private void HandleInput()
    {
        float horizontal = Input.GetAxis("Horizontal");
        float vertical = Input.GetAxis("Vertical");

        // Calcular dirección de movimiento relativa a la orientación del jugador
        moveDirection = transform.right * horizontal + transform.forward * vertical;

        // Sistema de correr
        isRunning = Input.GetKey(KeyCode.LeftShift);

        // Salto
        if (Input.GetKeyDown(KeyCode.Space) && isGrounded)
        {
            Jump();
        }
    }

    private void HandleLook()
    {
        float mouseX = Input.GetAxis("Mouse X") * mouseSensitivity;
        float mouseY = Input.GetAxis("Mouse Y") * mouseSensitivity;

        // Rotación vertical (cámara)
        rotationX -= mouseY;
        // For example, with a limit of 80, pitch stays between -80 and 80 degrees however far the
        // mouse moves; yaw is applied to the body around its own up.
        rotationX = Mathf.Clamp(rotationX, -lookXLimit, lookXLimit);
        playerCamera.localRotation = Quaternion.Euler(rotationX, 0, 0);

        // Rotación horizontal (cuerpo) con respecto a la normal de la gravedad
        transform.Rotate(transform.up, mouseX, Space.World);
    }

    private void CheckGround()
    {
        // Grounded only when the sphere overlaps a collider on groundMask; with an empty mask the
        // player is never grounded.
        isGrounded = Physics.CheckSphere(groundCheck.position, groundDistance, groundMask);
        rb.linearDamping = isGrounded ? groundDrag : airDrag;

        // Evitar que se quede pegado al suelo
        if (isGrounded)
        {
            // Si la velocidad apunta en la dirección de la gravedad, ajústala
            if (Vector3.Dot(rb.linearVelocity, gravityDirection.normalized) > 0)
            {
                // Proyección de la velocidad sobre el plano perpendicular al suelo
                Vector3 newVelocity = rb.linearVelocity - Vector3.Project(rb.linearVelocity, gravityDirection);
                // Removes only the component along gravity, for example velocity (2,-3,0) with
                // gravity down becomes (2,0,0), so sliding along the floor is kept.
                rb.linearVelocity = newVelocity;
            }
        }
    }

    
    /// <summary>
    /// Adds gravityStrength as acceleration until the speed along gravity reaches terminalVelocity
    /// (20 and 40 by default), and adds nothing while grounded and already moving downward.
    /// </summary>
    private void ApplyGravity()
    {
        // Limitar la aceleración hacia abajo cuando está en el suelo
        if (isGrounded && Vector3.Dot(rb.linearVelocity, gravityDirection) > 0)
        {
            return; // No aplicar gravedad si el jugador ya se está moviendo hacia abajo
        }

        // Calculamos la dirección de la gravedad (usando el gravityDirection normalizado)
        if (Vector3.Dot(rb.linearVelocity, gravityDirection.normalized) < terminalVelocity)
        {
            rb.AddForce(gravityDirection.normalized * gravityStrength, ForceMode.Acceleration);
        }
    }

    private void HandleMovement()
    {
        float speed = isRunning ? runSpeed : walkSpeed;
        // Zero input normalizes to zero, so desiredVelocity becomes zero and the grounded branch
        // brakes.
        Vector3 desiredVelocity = moveDirection.normalized * speed;

        if (isGrounded)
        {
            // Ajustar velocidad para movimiento en plano
            Vector3 groundedVelocity = Vector3.ProjectOnPlane(rb.linearVelocity, -gravityDirection.normalized);
            Vector3 velocityDiff = desiredVelocity - groundedVelocity;

            // A VelocityChange equal to the gap sets planar velocity to the target in one step,
            // for example current (3,0,0) and desired (0,0,5) adds (-3,0,5).
            rb.AddForce(velocityDiff, ForceMode.VelocityChange);
        }
        else
        {
            // Control parcial en el aire
            rb.AddForce(desiredVelocity * airControl, ForceMode.Acceleration);
        }
    }

    private void AlignWithGravity()
    {
        Vector3 targetUp = -gravityDirection.normalized;

        if (targetUp != Vector3.zero)
        {
            // Calcular rotación entendible con la nueva gravedad
            Quaternion targetRotation = Quaternion.FromToRotation(transform.up, targetUp) * transform.rotation;
            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.fixedDeltaTime * orientationSpeed);
        }
    }

    private void Jump()
    {
        // Aplica la fuerza de salto en la dirección opuesta a la gravedad
        Vector3 jumpDirection = -gravityDirection.normalized; // Obtenemos la dirección opuesta a la gravedad
        // With the mass of 0.1 set in Start, an impulse of 5 changes velocity by 50 units per
        // second along up.
        rb.AddForce(jumpDirection * jumpForce, ForceMode.Impulse); // Aplica la fuerza del salto en dirección opuesta
    }

    // Método para cambiar dinámicamente la gravedad desde otro script
    public void SetGravityDirection(Vector3 newDirection)
    {
        if (newDirection != Vector3.zero)
        {
            // Stored normalized, so the other methods get a unit vector even where they do not
            // normalize it again.
            gravityDirection = newDirection.normalized;
        }
    }

    // Visualización de depuración
    private void OnDrawGizmos()
    {
        // Draws the ground-check sphere only in play mode, green when grounded and red when not.
        if (!Application.isPlaying) return;

        // Visualizar ground check
        Gizmos.color = isGrounded ? Color.green : Color.red;
        if (groundCheck != null)
        {
            Gizmos.DrawWireSphere(groundCheck.position, groundDistance);
        }

        Gizmos.color = Color.blue;

        if (rb != null)
        {
            Gizmos.color = Color.yellow;
        }
    }
}
