using UnityEngine;

/// <summary>
/// Stores various UI fields
/// </summary>
public class UIPane : MonoBehaviour
{
    public InventoryUIManager inventoryUIManager;
    public ContainerUI containerUI;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public float GetUIWidth() {
        // A hidden pane takes up no width, whatever the container UI reports.
        if (!IsEnabled()) { return 0; }
        return containerUI.GetUIWidth();
    }
    // inventory-like UI related methods

    /// <summary>
    /// Enable current inventory UI
    /// </summary>
    public void Enable() {
        // Open current inventory
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Disable current inventory UI
    /// </summary>
    public void Disable() {
        // Close current inventory
        gameObject.SetActive(false);
    }

    public bool IsEnabled() {
        // Checks only this object's own active flag, so a pane under an inactive parent still
        // counts as enabled.
        return gameObject != null && gameObject.activeSelf;
    }

    public void OpenInventory(Inventory inventory) {
        // Activates the pane before handing over the inventory, so the container UI runs on an
        // active object.
        Enable();
        containerUI.OpenUI(inventory);
    }

    public void CloseInventory() {
        // Deactivates the pane before the container UI closes.
        Disable();
        containerUI.CloseUI();
    }
}
