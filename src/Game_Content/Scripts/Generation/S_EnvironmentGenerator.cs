/*
 * Procedurally fills a box around a centre transform with asteroid and debris prefabs when the
 * object wakes. GenerateEnvironmentElements empties the container, then runs six categories in
 * order; for each, GenerateElements spawns the count set in its SpawnParameters, records the
 * instances and destroys those near the world origin. Start and Update keep a ship reference and
 * container, falling back to this transform.
 */
using System.Collections.Generic;
using UnityEngine;

public class S_EnvironmentGenerator : MonoBehaviour
{
    [Header("Press the checkbox below to destroy all and regenerate")]
    public bool respawn;

    [Header("PROCEDURAL GENERATION PARAMETERS")]
    public SpawnParameters spawnParameters_BigAsteroids;
    public SpawnParameters spawnParameters_defaultAsteroids;
    public SpawnParameters spawnParameters_energyAsteroids;
    public SpawnParameters spawnParameters_oilAsteroids;
    public SpawnParameters spawnParameters_spaceDebrisAsteroids;
    public SpawnParameters spawnParameters_voidoliteAsteroids;

    [Header("ENEMY PARAMETERS")]
    public SpawnParameters spawnParameters_voidmites;

    /// <summary>
    /// Each axis is split in half around the centre, so 100 gives offsets from -50 to 50.
    /// </summary>
    [SerializeField] Vector3 spawnAreaSize = new Vector3(100f, 100f, 100f); // Size of the spawn area
    [Header("END OF PROCEDURAL GENERATION PARAMETERS")]
    [SerializeField] Transform spawnCenter; // Center of the area where elements will be spawned (defaults to container position)

    [Header("Press the checkbox below to destroy all the environment elements")]
    public bool destroyAll = true;

    Transform playerShipReference;

    public Transform environmentContainer;

    void Awake()
    {
        // If spawn center isn't specified, use this object's position
        if (spawnCenter == null)
            spawnCenter = transform;

        // Runs in Awake, so the elements exist before this object's Start.
        GenerateEnvironmentElements();
    }

    /// <summary>
    /// Uses the ship controller's player ship when the global control exists, otherwise this
    /// object's own transform.
    /// </summary>
    private void Start()
    {
        if (S_GeneralControl.instance != null)
            playerShipReference = S_GeneralControl.instance.s_ShipController.playerShip.transform;
        else
            playerShipReference = transform;
    }

    /// <summary>
    /// Re-applies the fallbacks every frame, so a container or ship reference that goes missing
    /// points back to this transform.
    /// </summary>
    private void Update()
    {
        if (environmentContainer == null)
            environmentContainer = transform;

        if (playerShipReference == null)
            playerShipReference = transform;
    }

    private void GenerateEnvironmentElements()
    {
        BRIDAVAN_Utils.DestroyAllMyChilds(environmentContainer);

        GenerateElements(spawnParameters_BigAsteroids);
        GenerateElements(spawnParameters_defaultAsteroids);
        GenerateElements(spawnParameters_energyAsteroids);
        GenerateElements(spawnParameters_oilAsteroids);
        GenerateElements(spawnParameters_spaceDebrisAsteroids);
        GenerateElements(spawnParameters_voidoliteAsteroids);
    }

    /// <summary>
    /// With no prefabs it logs an error and leaves the previous list untouched; otherwise it
    /// replaces the list, so only this run's instances are tracked.
    /// </summary>
    public void GenerateElements(SpawnParameters parameters)
    {
        if (parameters.prefabs.Length == 0)
        {
            Debug.LogError("No prefabs assigned for parameter!");
            return;
        }

        parameters.spawnedElements = new List<GameObject>();

        for (int i = 0; i < parameters.spawnAmount; i++)
        {
            parameters.spawnedElements.Add(SpawnElement(parameters));
        }

        // Measures from the world origin, not spawnCenter; e.g. with 30, an asteroid at (10, 0,
        // 20), about 22.4 away, is destroyed.
        parameters.CleanIfDistanceIsLessToPosition(Vector3.zero, parameters.maxDistanceToShip);
    }

    public GameObject SpawnElement(SpawnParameters parameters)
    {
        // The int overload of Random.Range excludes the upper bound, so any index from 0 to Length
        // - 1 can be picked.
        GameObject prefabToSpawn = parameters.prefabs[Random.Range(0, parameters.prefabs.Length)];

        Vector3 randomOffset = new Vector3(
            Random.Range(-spawnAreaSize.x / 2f, spawnAreaSize.x / 2f),
            Random.Range(-spawnAreaSize.y / 2f, spawnAreaSize.y / 2f),
            Random.Range(-spawnAreaSize.z / 2f, spawnAreaSize.z / 2f)
        );

        Vector3 spawnPosition = spawnCenter.position + randomOffset;

        GameObject spawnedObject = Instantiate(
            prefabToSpawn,
            spawnPosition,
            Quaternion.identity,
            environmentContainer
        );

        // Apply parameters to the spawned object
        if (parameters.randomRotation)
        {
            spawnedObject.transform.rotation = Random.rotation;
        }

        float randomScale = Random.Range(parameters.minScale, parameters.maxScale);
        spawnedObject.transform.localScale = new Vector3(randomScale, randomScale, randomScale);

        if (parameters.addRandomVelocity)
        {
            Rigidbody rb = spawnedObject.GetComponent<Rigidbody>();
            if (rb != null)
            {
                rb.useGravity = false;
                // Mass grows with scale: the default 10000 at scale 2 gives 20000.
                rb.mass = parameters.mass * randomScale;
                // Linear speed is exactly the chosen speed along a random direction, while angular
                // velocity uses an unnormalised vector, so its magnitude is at most that speed.
                Vector3 randomDirection = Random.insideUnitSphere.normalized;
                float randomSpeed = Random.Range(parameters.minVelocity, parameters.maxVelocity);
                rb.linearVelocity = randomDirection * randomSpeed;
                rb.angularVelocity = Random.insideUnitSphere * randomSpeed;
            }
        }

        return spawnedObject;
    }

    // Visualize the spawn area in the editor
    private void OnDrawGizmosSelected()
    {
        // A translucent filled box plus an opaque wire outline, at spawnCenter or this transform
        // when none is set.
        Gizmos.color = new Color(0.5f, 1f, 0.5f, 0.2f);
        if (spawnCenter != null)
            Gizmos.DrawCube(spawnCenter.position, spawnAreaSize);
        else
            Gizmos.DrawCube(transform.position, spawnAreaSize);

        Gizmos.color = new Color(0.5f, 1f, 0.5f, 1);
        Gizmos.DrawWireCube(spawnCenter != null ? spawnCenter.position : transform.position, spawnAreaSize);
    }
}

/// <summary>
/// Serialized settings for one spawn category, also holding the instances from its last run.
/// </summary>
[System.Serializable]
public class SpawnParameters
{
    [Header("Prefabs - add more perfabs to spawn")]
    public GameObject[] prefabs;

    public List<GameObject> spawnedElements;

    /// <summary>
    /// Calls Destroy on each element closer than distance to position; the entries stay in the
    /// list.
    /// </summary>
    public void CleanIfDistanceIsLessToPosition(Vector3 position, float distance)
    {
        for (int i = 0; i < spawnedElements.Count; i++)
        {
            if (Vector3.Distance(spawnedElements[i].transform.position, position) < distance)
                GameObject.Destroy(spawnedElements[i]);
        }
    }

    [Header("Adjust the following parameters")]
    public int spawnAmount = 100;
    public float maxDistanceToShip = 30;
    public float minScale = 0.5f;
    public float maxScale = 3f;

    public float mass = 10000;
    public float minVelocity = 0.1f;
    public float maxVelocity = 1f;

    /// <summary>
    /// Hidden from the Inspector, so these keep their serialized values, true unless set from code.
    /// </summary>
    [HideInInspector] public bool randomRotation = true;
    [HideInInspector] public bool addRandomVelocity = true;
}
