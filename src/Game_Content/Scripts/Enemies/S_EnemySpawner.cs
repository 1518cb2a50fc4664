using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Spawns enemies around the player on a random timer, never letting more than maxEnemiesAlive
/// tracked enemies exist at once.
/// </summary>
public class S_EnemySpawner : MonoBehaviour
{
    [Header("Enemy Settings")]
    [SerializeField] GameObject enemyPrefab;
    [SerializeField] int maxEnemiesAlive = 10;
    [SerializeField] LayerMask groundLayer;

    [Header("Spawn Timing")]
    [SerializeField] float minSpawnInterval = 2f;
    [SerializeField] float maxSpawnInterval = 5f;
    /// <summary>
    /// Compared with Random.value, which can return exactly 0 or 1, so a value of 1 spawns on every
    /// cycle.
    /// </summary>
    [SerializeField] float spawnChance = 0.7f; // 70% chance to spawn each cycle

    [Header("Spawn Area")]
    [SerializeField] float minSpawnDistanceFromPlayer = 8f;
    [SerializeField] float maxSpawnDistanceFromPlayer = 25f;
    [SerializeField] bool spawnOffScreen = true;

    Transform playerTransform;
    Camera mainCamera;
    List<GameObject> spawnedEnemies = new List<GameObject>();

    void Start()
    {
        // Find player
        playerTransform = GameObject.FindGameObjectWithTag("Player")?.transform;
        if (playerTransform == null)
        {
            Debug.LogError("Player not found! Make sure your player has the 'Player' tag.");
            // Returning before StartCoroutine means neither loop ever runs, so later code can
            // assume both references are set.
            enabled = false;
            return;
        }

        mainCamera = Camera.main;
        if (mainCamera == null)
        {
            Debug.LogError("Main camera not found!");
            enabled = false;
            return;
        }

        // Start spawning routine
        StartCoroutine(SpawnCycle());

        // Start cleanup routine
        StartCoroutine(CleanupDeadEnemies());
    }

    IEnumerator SpawnCycle()
    {
        while (true)
        {
            // Wait random time
            float waitTime = Random.Range(minSpawnInterval, maxSpawnInterval);
            yield return new WaitForSeconds(waitTime);

            // Check if we should spawn (based on spawn chance)
            if (Random.value <= spawnChance)
            {
                TrySpawnEnemy();
            }
        }
    }

    void TrySpawnEnemy()
    {
        // Clean up any null references first
        CleanupNullReferences();

        // Check if we've reached max enemies
        if (spawnedEnemies.Count >= maxEnemiesAlive)
            return;

        // Find valid spawn position
        Vector3? spawnPosition = FindValidSpawnPosition();

        // Spawn the enemy, anywhere in range if no off-screen position was found
        float randomDistance = Random.Range(minSpawnDistanceFromPlayer, maxSpawnDistanceFromPlayer);
        // This fallback direction is fully 3D and is not checked against the camera, so the enemy
        // can appear above or below the player and on screen.
        if (spawnPosition == null)
            spawnPosition = playerTransform.position + Random.insideUnitSphere.normalized * randomDistance;

        // Parented to the spawner, so destroying the spawner also destroys its enemies.
        GameObject newEnemy = Instantiate(enemyPrefab, spawnPosition.Value, Quaternion.identity, transform);
        spawnedEnemies.Add(newEnemy);
    }

    /// <summary>
    /// Samples up to 10 points on a flat ring between the min and max distance. With spawnOffScreen
    /// off, the first sample is always returned.
    /// </summary>
    Vector3? FindValidSpawnPosition()
    {
        // Try multiple times to find a good spawn position
        for (int attempts = 0; attempts < 10; attempts++)
        {
            // Get random position in a circle around player
            float randomAngle = Random.Range(0f, 360f) * Mathf.Deg2Rad;
            float randomDistance = Random.Range(minSpawnDistanceFromPlayer, maxSpawnDistanceFromPlayer);

            Vector3 randomOffset = new Vector3(
                Mathf.Cos(randomAngle),
                0f,
                Mathf.Sin(randomAngle)
            ) * randomDistance;

            // On that circle, at the spawn distance
            Vector3 randomPosition = playerTransform.position + randomOffset;
            randomPosition.y = playerTransform.position.y; // Keep on same horizontal plane as player

            // Check if position is off-screen (if option enabled)
            if (spawnOffScreen)
            {
                Vector3 viewportPoint = mainCamera.WorldToViewportPoint(randomPosition);
                // Only the centre point is tested. A point behind the camera (negative z) counts
                // as off-screen even if it falls inside 0..1.
                if (viewportPoint.x >= 0f && viewportPoint.x <= 1f &&
                    viewportPoint.y >= 0f && viewportPoint.y <= 1f &&
                    viewportPoint.z >= 0f) // Positive z means it's in front of camera
                {
                    continue; // Position is on-screen, try again
                }
            }

            return randomPosition;
        }

        // Returned when all 10 samples were on screen, so the caller uses its unrestricted
        // fallback.
        return null;
    }

    void CleanupNullReferences()
    {
        // Unity's == null is true for destroyed objects, so killed enemies drop out here and free
        // slots under the cap.
        spawnedEnemies.RemoveAll(enemy => enemy == null);
    }

    IEnumerator CleanupDeadEnemies()
    {
        // Cleanup every 2 seconds
        var wait = new WaitForSeconds(2f);

        while (true)
        {
            CleanupNullReferences();
            yield return wait;
        }
    }

    // Optional: Public method to force spawn (useful for debugging)
    public void ForceSpawn()
    {
        TrySpawnEnemy();
    }

    // Optional: Public method to clear all enemies (useful for game resets)
    public void ClearAllEnemies()
    {
        foreach (GameObject enemy in spawnedEnemies)
        {
            if (enemy != null)
            {
                Destroy(enemy);
            }
        }
        // Destroy only takes effect at the end of the frame. Clearing the list now frees the cap
        // immediately.
        spawnedEnemies.Clear();
    }

    // Gizmos for debugging (visible in editor)
    void OnDrawGizmosSelected()
    {
        // In the editor Start has not run, so the player is looked up here.
        if (playerTransform == null)
        {
            playerTransform = GameObject.FindGameObjectWithTag("Player")?.transform;
            if (playerTransform == null) return;
        }

        // Draw spawn range circles in editor
        Gizmos.color = new Color(1, 0, 0, 0.2f);
        Gizmos.DrawWireSphere(playerTransform.position, minSpawnDistanceFromPlayer);

        Gizmos.color = new Color(0, 1, 0, 0.2f);
        Gizmos.DrawWireSphere(playerTransform.position, maxSpawnDistanceFromPlayer);
    }
}
