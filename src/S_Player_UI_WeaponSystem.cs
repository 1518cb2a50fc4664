using UnityEngine;
using UnityEngine.UI;

public class S_Player_UI_WeaponSystem : MonoBehaviour
{
    public Image[] selectionImageOfTools;
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        // The event is static, so it is removed in OnDestroy; the call below shows the current
        // tool at once.
        S_Player_WeaponSystem.OnToolHasChanged += ToolHasChanged;
        ToolHasChanged(S_GeneralControl.instance.player.weaponSystem.currentWeaponToolIndex);
    }
    void OnDestroy() => S_Player_WeaponSystem.OnToolHasChanged -= ToolHasChanged;

    void ToolHasChanged(int currentTool)
    {        
        foreach (var i in selectionImageOfTools)
        {
            i.enabled = false;
        }
        // currentTool must be a valid index into selectionImageOfTools.
        selectionImageOfTools[currentTool].enabled = true;
    }
}
