/*
 * Marks an object with a resource type; it has no behaviour of its own.
 */
using UnityEngine;

public class S_Interactables_ResourceDeposit : MonoBehaviour
{
    public enum ResourceType { Oil, Energy, OilDrinking }

    public ResourceType myType;
}
