using UnityEngine;

/// <summary>
/// Shows the contents of an inventory
/// </summary>
public class ContainerUI : MonoBehaviour
{
    public Inventory inventory;

    public void OpenUI(Inventory inventory)
    {
        this.inventory = inventory;
    }

    public void CloseUI()
    {
        inventory = null;
    }

    public float GetUIWidth()
    {
        return GetComponent<RectTransform>().rect.width;
    }
}
