/*
 * Spawns particle effects at world positions for destroyed asteroids by resource type and for
 * killed voidmites, reached through a static instance. Each method clones its prefab, forces the
 * clone active and moves it to the given point.
 */
using UnityEngine;

public class S_VFX : MonoBehaviour
{
    public static S_VFX instance;
    public GameObject prefab_ParticlesOil;
    public GameObject prefab_ParticlesEnergy;
    public GameObject prefab_ParticlesVoidolite;
    public GameObject prefab_ParticlesVoidmite;

    private void Awake()
    {
        // Set in Awake, so callers must run after it; a later instance replaces an earlier one.
        instance = this;
    }

    public void AsteroidDestroyed_Oil(Vector3 position)
    {
        GameObject clone = Instantiate(prefab_ParticlesOil);
        // The clone copies the prefab's active state, so this shows it even when the prefab is
        // kept inactive.
        clone.SetActive(true);
        clone.transform.position = position;
    }

    public void VoidmiteKilled(Vector3 position)
    {
        GameObject clone = Instantiate(prefab_ParticlesVoidmite);
        clone.SetActive(true);
        clone.transform.position = position;
    }

    public void AsteroidDestroyed_Energy(Vector3 position)
    {
        GameObject clone = Instantiate(prefab_ParticlesEnergy);
        clone.SetActive(true);
        clone.transform.position = position;
    }

    public void AsteroidDestroyed_Voidolite(Vector3 position)
    {
        GameObject clone = Instantiate(prefab_ParticlesVoidolite);
        clone.SetActive(true);
        clone.transform.position = position;
    }
}
