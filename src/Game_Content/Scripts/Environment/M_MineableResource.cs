/*
 * Mineable resource that, when mined, credits the player with its type, plays that type's
 * destruction effect at its position and destroys itself. A child highlight object shows while it
 * is hovered, and the component stays disabled except while that highlight timer runs.
 */
using UnityEngine;

public class M_MineableResource : MonoBehaviour
{
    public enum MineableType { Oil, Energy, Voidolite }

    private float countdown = 0;
    private GameObject highlightObject;

    public MineableType myType;

    private void Start()
    {
        enabled = false;

        highlightObject = transform.GetChild(0).gameObject;
        highlightObject.SetActive(false);
    }

    /// <summary>
    /// Destroy comes after the switch, so the credit and the effect both use this object's position
    /// before it is removed.
    /// </summary>
    public void Mine()
    {
        switch (myType)
        {
            case MineableType.Oil:
                S_GeneralControl.instance.player.ObjectCollected(S_Player.CollectedObjectType.Oil);
                S_VFX.instance.AsteroidDestroyed_Oil(this.transform.position);
                break;
            case MineableType.Energy:
                S_GeneralControl.instance.player.ObjectCollected(S_Player.CollectedObjectType.Energy);
                S_VFX.instance.AsteroidDestroyed_Energy(this.transform.position);
                break;
            case MineableType.Voidolite:
                S_GeneralControl.instance.player.ObjectCollected(S_Player.CollectedObjectType.Voidolite);
                S_VFX.instance.AsteroidDestroyed_Voidolite(this.transform.position);
                break;
        }

        Destroy(gameObject);
    }

    private void Update()
    {
        if (countdown >= 0)
        {
            highlightObject.SetActive(true);
            countdown -= Time.deltaTime;
        }
        else
        {
            highlightObject.SetActive(false);
            enabled = false;
        }
    }

    /// <summary>
    /// Keeps the highlight on for about 0.1 s, so a caller must repeat this every frame to keep it
    /// visible.
    /// </summary>
    public void Highlight()
    {
        countdown = 0.1f;
        enabled = true;
    }
}
