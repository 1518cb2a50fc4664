/*
 * Drives a floating enemy through a state machine. It wanders around a home point, chases a target
 * once it is within detectionRange, charges for attackChargeTime, dashes to a frozen attack point,
 * backs off during cooldown, and recoils when hit. FindBestTarget picks the target every five
 * seconds and after a kill: the first-person controller if the player is alive and outside the
 * ship, otherwise the nearest living IEnemyTarget on the ship. Each handler moves the body by
 * setting Rigidbody velocity, and timeSinceStateChange, reset only by ChangeState, times the
 * charge, cooldown and recoil phases. Damage comes in through TakeDamage/DealDamage and goes out
 * in OnCollisionEnter; at zero health the body falls and is destroyed a second later.
 */
using System.Collections;
using UnityEngine;
using System.Linq;

public class M_Voidmite : MonoBehaviour
{
    private float pInRangeCounter = -1f;

    /// <summary>
    /// Amount passed to the struck target's DealDamage when this body collides with a Player or
    /// WeakPoint object.
    /// </summary>
    public float voidmiteDamage = 15;

    [Header("References")]
    [SerializeField] private Transform skullModel;     // Asignar el modelo visual dentro del prefab
    [SerializeField] private LayerMask groundLayer;   // Capa del suelo para mantener a la Voidhide sobre el terreno
    [SerializeField] private Rigidbody rB;

    [Header("Movement Settings")]
    [SerializeField] private float wanderSpeed = 2f;     // Velocidad de deambular
    [SerializeField] private float chaseSpeed = 5f;      // Velocidad de persecución
    [SerializeField] private float attackSpeed = 10f;    // Velocidad durante el ataque
    [SerializeField] private float wanderRadius = 10f;   // Radio de deambular
    [SerializeField] private float detectionRange = 8f;  // Rango de detección del jugador
    [SerializeField] private float attackDistance = 3f;  // Distancia para iniciar el ataque
    [SerializeField] private float attackChargeTime = 1f;// Tiempo antes de atacar
    [SerializeField] private float attackCooldown = 3f;  // Tiempo de recuperación después del ataque

    /// <summary>
    /// FindBestTarget copies one of these two values into attackDistance each time it runs, so the
    /// inspector value of attackDistance is replaced as soon as Start runs.
    /// </summary>
    public float attackDistanceToPlayer = 8;
    public float attackDistanceToShip = 3f;

    [Header("Rotation Settings")]
    [SerializeField] private float rotationSpeed = 5f;   // Velocidad de giro del cráneo
    [SerializeField] private float idleRotationSpeed = 30f; // Velocidad de rotación sobre su eje mientras deambula
    [SerializeField] private float bobSpeed = 1.5f;      // Velocidad de oscilación vertical (efecto de flotación)
    [SerializeField] private float bobAmount = 0.2f;     // Altura de la oscilación vertical
    
    [SerializeField] private bool canAttack = true;

    [Header("Recoil Settings")]
    [SerializeField] private float recoilDuration = 0.5f; // Duración del efecto de recoil
    [SerializeField] private float recoilSpeed = 8f;     // Velocidad del efecto de recoil

    /// <summary>
    /// Update's switch has no Dead case, so no movement handler runs in that state and the physics
    /// set up by CreatureDead takes over.
    /// </summary>
    private enum SkullState { Wander, Chase, Charging, Attack, Cooldown, Recoil, Dead }
    [SerializeField] private SkullState currentState;
    /// <summary>
    /// Picked by SetNewWanderTarget inside a sphere of wanderRadius around startPosition.
    /// </summary>
    private Vector3 wanderTarget;
    /// <summary>
    /// Home point for wandering: the chased target's position when FindBestTarget finds one,
    /// otherwise this object's own position, refreshed on every search.
    /// </summary>
    private Vector3 startPosition;
    /// <summary>
    /// Frozen at the end of the charge, so the dash goes to where the target was then, not to where
    /// it has moved since.
    /// </summary>
    [SerializeField] private Vector3 attackTarget;
    private float timeSinceStateChange;
    /// <summary>
    /// Unit vector from the last hit, used by HandleRecoil to keep pushing the body for
    /// recoilDuration.
    /// </summary>
    private Vector3 recoilDirection;

    public S_UI_Bar healthBar;

    public AudioSource audioSource;
    public AudioClip clip_ReceiveDamage, clip_Dead, clip_Attack;

    /// <summary>
    /// The health bar shows myHealth / 100, so 100 is treated as full health.
    /// </summary>
    public float myHealth = 100;
    public bool isAlive = true;

    public Transform currentChasingTarget;

    public Transform eyeTransform;
    /// <summary>
    /// Captured once in Start and reapplied each frame, so the eye returns to rest whenever no
    /// chase state aims it.
    /// </summary>
    public Vector3 idleEyeRotation;


    /// <summary>
    /// FindBestTarget must run before SetNewWanderTarget because it sets the startPosition the
    /// wander point is drawn around.
    /// </summary>
    void Start()
    {
        rB = GetComponent<Rigidbody>();

        idleEyeRotation = eyeTransform.localEulerAngles;

        FindBestTarget();

        SetNewWanderTarget();

        healthBar.SetValue(1);
    }

    void FindBestTarget()
    {
        currentChasingTarget = null;

        // The player is chosen only when alive and in the outside-ship first-person mode; in every
        // other case a ship target is searched for.
        if (S_GeneralControl.instance.player.isAlive && S_GeneralControl.instance.currentControlMode ==
            S_GeneralControl.CurrentControlMode.FirstPerson_OutsideShip)
        {
            // el jugador esta fuera de la nave, bsucamos el (su Transform) como objetivo

            Debug.Log("Busco al player");
            currentChasingTarget = S_GeneralControl.instance.s_firstPersonController.transform;
            attackDistance = attackDistanceToPlayer;
        }
        else
        {
            // El jugador no esta disponible, game over o puede estar en la nave:
            // Busca otros targets afuera de la nave:

            Debug.Log("Busco target fuera de la nave");
            attackDistance = attackDistanceToShip;

            // Orders the ship's targets by distance, nearest first, so the loop below takes the
            // closest one that is still alive; with an empty list or none alive,
            // currentChasingTarget stays null.
            var sortedEnemyTargets =
                S_PlayerShip.instance.enemyTargets.OrderBy(obj => Vector3.Distance(obj.GetPosition(), transform.position)).ToList();

            foreach (IEnemyTarget target in sortedEnemyTargets)
            {
                if (target.IsAlive())
                {
                    currentChasingTarget = target.GetTransform();
                    break;
                }
            }
        }

        if (currentChasingTarget != null)
        {
            // The home point follows the target, so wandering circles around whatever is being
            // hunted rather than around the spawn point.
            startPosition = currentChasingTarget.position;
            attackTarget = startPosition;
        }
        else
        {
            startPosition = transform.position;
        }

        // Restarts the refresh clock that Update checks against five seconds.
        timeSinceLastTargetUpdate = 0;
    }

    public void PlayerInRange()
    {
        // Re-enables the component so Update runs again.
        enabled = true;
        pInRangeCounter = 0.1f;
    }

    float timeSinceLastTargetUpdate;

    void Update()
    {
        timeSinceStateChange += Time.deltaTime;
        timeSinceLastTargetUpdate += Time.deltaTime;

        // With the timer reset in FindBestTarget, the target is re-chosen about every five
        // seconds, which lets the mite switch between player and ship as the control mode changes.
        if (timeSinceLastTargetUpdate > 5)
        {
            FindBestTarget();
        }

        // Efecto de oscilación vertical y rotación sobre su propio eje
        if (skullModel != null)
        {
            // Sine bob: with bobAmount 0.2 and bobSpeed 1.5 the model moves between -0.2 and +0.2
            // on local y, one full cycle about every 4.2 seconds (2π / 1.5).
            float bobOffset = Mathf.Sin(Time.time * bobSpeed) * bobAmount;
            // Writes the whole local position, so the model is also pinned to local x and z of
            // zero.
            skullModel.localPosition = new Vector3(0, bobOffset, 0);

            if (currentState == SkullState.Wander)
            {
                skullModel.Rotate(0, idleRotationSpeed * Time.deltaTime, 0, Space.Self); // Rotar sobre su eje mientras deambula
            }
        }

        if (currentChasingTarget != null)
        {
            // Detection is checked only while wandering; the other states decide their own exits.
            if (currentState == SkullState.Wander)
            {
                if (currentState != SkullState.Dead)
                {
                    // Verifica la distancia al jugador usando detectionRange
                    if (Vector3.Distance(transform.position, currentChasingTarget.position) <= detectionRange)
                    {
                        ChangeState(SkullState.Chase); // Cambia al estado Chase si está dentro del rango
                    }
                }
            }
        }


        if (currentState != SkullState.Dead)
        {
            // Reset before the switch; the chase, charge and attack cases aim the eye again with
            // LookAt later in the same frame.
            eyeTransform.localEulerAngles = idleEyeRotation;
        }

        // Hidden by default each frame; only the non-wander cases below turn it back on, so the
        // bar shows only while engaged.
        healthBar.DisableBar();

        // The state machine runs only while the player is alive; otherwise no handler runs and the
        // state is only pushed back to Wander.
        if (S_GeneralControl.instance.player.isAlive)
        {
            switch (currentState)
            {
                case SkullState.Wander:
                    HandleWandering();
                    break;

                case SkullState.Chase:
                    healthBar.EnableBar();
                    eyeTransform.LookAt(currentChasingTarget);
                    ChasePlayer();
                    break;

                case SkullState.Charging:
                    eyeTransform.LookAt(currentChasingTarget);
                    healthBar.EnableBar();
                    ChargeAttack();
                    break;

                case SkullState.Attack:
                    eyeTransform.LookAt(currentChasingTarget);
                    healthBar.EnableBar();
                    // Physics is turned on for the dash, so the velocity set in PerformAttack is
                    // simulated by the Rigidbody.
                    rB.isKinematic = false;
                    PerformAttack();
                    break;

                case SkullState.Cooldown:
                    healthBar.EnableBar();
                    HandleCooldown();
                    break;

                case SkullState.Recoil:
                    healthBar.EnableBar();
                    HandleRecoil();
                    break;

            }
        }
        else
        {
            if (currentState != SkullState.Wander) // in Game over, wander as well
            {
                ChangeState(SkullState.Wander);
            }
        }

        if (isAlive == false)
        {
            healthBar.DisableBar();
        }
    }

    /// <summary>
    /// Sets velocity straight toward the point at a constant speed, with no easing; inside 0.1
    /// units it sets velocity to zero instead. For example, 5 units away with speed 2 the body
    /// moves at 2 units per second toward the point.
    /// </summary>
    private void MoveToPositionWithSpeed(Vector3 position, float speed)
    {
        Vector3 moveDirection = (position - transform.position).normalized;
        if (Vector3.Distance(transform.position, position) > 0.1f)
        {
            rB.linearVelocity = moveDirection * speed;
        }
        else
        {
            rB.linearVelocity = Vector3.zero; // Stop when close to target
        }
    }

    private void HandleWandering()
    {
        MoveToPositionWithSpeed(wanderTarget, wanderSpeed);
        // The 0.5 arrival radius is wider than the 0.1 stop radius, so a new point is picked
        // before the body comes to rest.
        if (Vector3.Distance(transform.position, wanderTarget) < 0.5f)
        {
            SetNewWanderTarget();
        }
        LookAtTarget(wanderTarget);
    }

    /// <summary>
    /// Works in three distance bands: within attackDistance + 0.5 it either starts charging or
    /// holds its distance, and further out it closes in at chaseSpeed. Beyond 1.5 × detectionRange
    /// it gives up, so with range 8 it starts chasing at 8 and stops past 12.
    /// </summary>
    private void ChasePlayer()
    {
        if (currentChasingTarget == null)
        {
            ChangeState(SkullState.Wander);
            return;
        }

        float distanceToTarget = Vector3.Distance(transform.position, currentChasingTarget.position);

        if (distanceToTarget <= attackDistance + 0.5f)
        {
            if (canAttack)
            {
                ChangeState(SkullState.Charging);
            }
            else
            {
                Vector3 directionAwayFromTarget = (transform.position - currentChasingTarget.position).normalized;
                // Point on the line from the target through this body, attackDistance from the
                // target; with attackDistance 3 and the body 3.4 away, it drifts back out to 3 at
                // half chase speed.
                Vector3 positionBehindTarget = currentChasingTarget.position + directionAwayFromTarget * attackDistance;
                MoveToPositionWithSpeed(positionBehindTarget, chaseSpeed * 0.5f);
            }
        }
        else
        {
            MoveToPositionWithSpeed(currentChasingTarget.position, chaseSpeed);
        }

        LookAtTarget(currentChasingTarget.position);

        if (distanceToTarget > detectionRange * 1.5f)
        {
            ChangeState(SkullState.Wander);
        }
    }

    /// <summary>
    /// Aims for attackChargeTime (1 s by default), then captures the target position as the dash
    /// destination; losing the target during the charge drops back to Wander.
    /// </summary>
    private void ChargeAttack()
    {
        if (currentChasingTarget != null)
        {
            LookAtTarget(currentChasingTarget.position); // Apuntar al jugador mientras carga el ataque
        }

        if (timeSinceStateChange >= attackChargeTime)
        {
            if (currentChasingTarget != null)
            {
                attackTarget = currentChasingTarget.position;
                ChangeState(SkullState.Attack);
            }
            else
            {
                ChangeState(SkullState.Wander);
            }
        }
    }

    /// <summary>
    /// Ends the dash at the captured point; a collision in OnCollisionEnter can end it earlier by
    /// switching to Cooldown.
    /// </summary>
    private void PerformAttack()
    {
        MoveToPositionWithSpeed(attackTarget, attackSpeed);
        if (Vector3.Distance(transform.position, attackTarget) < 0.1f)
        {
            ChangeState(SkullState.Cooldown);
        }
    }

    private void HandleCooldown()
    {
        if (currentChasingTarget != null)
        {
            Vector3 directionAwayFromTarget = (transform.position - currentChasingTarget.position).normalized;
            // The goal is recomputed each frame 3 units further from the target, so the body keeps
            // backing away at half wanderSpeed (1 unit per second by default) for the whole
            // cooldown.
            MoveToPositionWithSpeed(transform.position + directionAwayFromTarget * 3f, wanderSpeed * 0.5f); // Retrocede sin perder de vista al jugador
            LookAtTarget(currentChasingTarget.position);
        }

        if (timeSinceStateChange >= attackCooldown)
        {
            // After the cooldown it chases again only if the target is within detectionRange, not
            // the wider 1.5× give-up range used in ChasePlayer.
            canAttack = true;
            if (currentChasingTarget != null && Vector3.Distance(transform.position, currentChasingTarget.position) <= detectionRange)
            {
                ChangeState(SkullState.Chase);
            }
            else
            {
                ChangeState(SkullState.Wander);
            }
        }
    }

    private void HandleRecoil()
    {
        // recoilDirection is a unit vector, so the goal is always 1 unit ahead and the body keeps
        // moving; at speed 8 for 0.5 s it travels about 4 units.
        MoveToPositionWithSpeed(transform.position + recoilDirection, recoilSpeed);

        // Añadir un efecto visual de agitación (shake)
        if (skullModel != null)
        {
            // Quaternion.Euler takes degrees, so the shake is a wobble of at most 0.2 degrees per
            // axis.
            float shakeIntensity = 0.2f;
            skullModel.localRotation = Quaternion.Euler(
                shakeIntensity * Mathf.Sin(Time.time * 30),
                shakeIntensity * Mathf.Cos(Time.time * 20),
                shakeIntensity * Mathf.Sin(Time.time * 40)
            );
        }

        if (timeSinceStateChange >= recoilDuration)
        {
            if (currentChasingTarget != null && Vector3.Distance(transform.position, currentChasingTarget.position) <= detectionRange)
            {
                ChangeState(SkullState.Chase);
            }
            else
            {
                ChangeState(SkullState.Wander);
            }
        }
    }

    private void SetNewWanderTarget()
    {
        // Picks a point anywhere in a sphere around the home point, including a height offset, so
        // wandering can also move up and down.
        Vector2 randomCircle = Random.insideUnitCircle * wanderRadius;
        Vector3 randomOffset = Random.insideUnitSphere * wanderRadius;
        wanderTarget = startPosition + randomOffset;
    }

    private void LookAtTarget(Vector3 target)
    {
        // Calcula la dirección hacia el objetivo en el plano horizontal
        Vector3 direction = new Vector3(target.x, transform.position.y, target.z) - transform.position;

        // The guard skips targets straight above or below, where the flattened direction is zero
        // and LookRotation has nothing to face.
        if (direction != Vector3.zero)
        {
            Quaternion targetRotation = Quaternion.LookRotation(direction);

            // Rota el objeto del script (`transform`), no el `skullModel`
            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, rotationSpeed * Time.deltaTime);

            // Asegurar que skullModel no herede ninguna rotación no deseada
            if (skullModel != null)
            {
                Vector3 currentLocalPosition = skullModel.localPosition; // Mantener la posición local
                skullModel.localRotation = Quaternion.identity; // Resetea su rotación a cero
                skullModel.localPosition = currentLocalPosition; // Restaurar su posición local
            }
        }
    }

    private void ChangeState(SkullState newState)
    {
        // The only place the phase timer is reset, so every timed state counts from its own entry.
        currentState = newState;
        timeSinceStateChange = 0;
    }

    private void OnDrawGizmosSelected()
    {
        // Visualización del área de detección y ataque en el editor
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, detectionRange);
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, attackDistance);

        Gizmos.color = Color.blue;
        // startPosition is set in Start, so before play this ring is drawn around the world
        // origin.
        Gizmos.DrawWireSphere(startPosition, wanderRadius);

        Gizmos.color = Color.magenta;
        Gizmos.DrawWireSphere(attackTarget, 0.25f); // Marca el punto de ataque
    }

    void OnCollisionEnter(Collision collision)
    {
        Debug.Log("Collide with" + collision.gameObject.name);
        // logica  dealDamage a target
        if (collision.gameObject.CompareTag("Player") ||collision.gameObject.CompareTag("WeakPoint"))
        {
            IEnemyTarget target = collision.transform.GetComponent<IEnemyTarget>();

            if (target != null)
            {
                target.DealDamage(voidmiteDamage);
                // When the hit kills the target, a new one is chosen at once instead of waiting
                // for the five-second refresh.
                if (target.IsAlive() == false)
                {
                    FindBestTarget();
                }

                audioSource.PlayOneShot(clip_Attack);
            }

            ChangeState(SkullState.Cooldown);
        }
    }

    /// <summary>
    /// Subtracts damage, then kills or updates the bar. With 100 health and 35 per hit, health goes
    /// 65, 30, -5, so the third hit kills. CreatureDead clears isAlive first, which keeps the
    /// killing blow from starting a recoil.
    /// </summary>
    public void TakeDamage(float amount, Vector3 hitDirection)
    {
        myHealth -= amount;

        if (myHealth <= 0)
        {
            healthBar.DisableBar();
            CreatureDead();
        }
        else
        {
            audioSource.PlayOneShot(clip_ReceiveDamage);
            healthBar.SetValue(myHealth / 100f);
        }

        // iniciar estado Recoil con recoil direction
        recoilDirection = hitDirection.normalized;
        if (isAlive) ChangeState(SkullState.Recoil);
    }

    public float DealDamage(float d)
    {
        // Uses the body's own backward direction as the recoil direction, since the caller gives
        // none.
        TakeDamage(d, -transform.forward);

        return d;
    }

    /// <summary>
    /// The isAlive guard makes repeated lethal hits run the death effects only once.
    /// </summary>
    void CreatureDead()
    {
        if (isAlive)
        {
            S_VFX.instance.VoidmiteKilled(transform.position);

            audioSource.PlayOneShot(clip_Dead);
            isAlive = false;
            // Gravity, a backward impulse and a random spin make the body tumble to the ground for
            // the one second before it is destroyed.
            rB.useGravity = true;
            rB.isKinematic = false;
            rB.angularDamping = 1f;
            rB.AddForce(-5 * transform.forward, ForceMode.Impulse);
            rB.AddTorque(0.5f * Random.insideUnitSphere, ForceMode.Impulse);
            currentState = SkullState.Dead;
            healthBar.DisableBar();
            StartCoroutine(DeathRoutine());
        }
    }

    IEnumerator DeathRoutine()
    {
        yield return new WaitForSeconds(1);
        Destroy(gameObject);
    }
}
