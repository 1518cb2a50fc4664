/*
 * Tells the global control, every frame, that the player is inside a trigger volume of a given
 * kind. OnTriggerStay refreshes a 0.2-second cooldown, and while it is positive Update sets
 * insideCollider and reports myType. So the report keeps going for up to 0.2 seconds after the
 * last stay event.
 */
using UnityEngine;

public class S_PlayerShip_ColliderDetector : MonoBehaviour
{
    public ColliderType myType;
    public enum ColliderType
    {
        InsideShip,
        VoidChamber,
        Cockpit
    }
    public float cooldown;
    public bool insideCollider;

    public MeshCollider myCollider;

    void Start()
    {
        // Needs a MeshCollider on the same object, which is turned into a trigger here.
        this.gameObject.layer = LayerMask.NameToLayer("CollideWithPlayer");
        myCollider = GetComponent<MeshCollider>();
        myCollider.isTrigger = true;

    }

    // Update is called once per frame
    void Update()
    {
        if(cooldown > 0)
        {
            cooldown -= Time.deltaTime;
            insideCollider = true;
            S_GeneralControl.instance.ColliderPlayerDetector(myType);
        }
        else
        {
            insideCollider = false;
        }
    }

    private void OnTriggerStay(Collider other)
    {
        // Any collider staying in the trigger refreshes the window; this method does no tag check.
        cooldown = 0.2f;
        
    }

}
