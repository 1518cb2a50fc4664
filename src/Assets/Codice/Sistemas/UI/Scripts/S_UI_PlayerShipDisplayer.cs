using UnityEngine;

public class S_UI_PlayerShipDisplayer : MonoBehaviour
{
    public GameObject playerResources;
    public GameObject shipSystems;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Both panels are forced every frame, so any other toggling is overridden.
        // S_GeneralControl.instance must exist before the first Update.
        if (S_GeneralControl.instance.currentControlMode == S_GeneralControl.CurrentControlMode.Ship)
        {
            playerResources.SetActive(false);
            shipSystems.SetActive(true);
        }
        else
        {
            playerResources.SetActive(true);
            shipSystems.SetActive(false);
        }
    }
}
