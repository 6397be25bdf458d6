/*
 * Pairs a scene object with a stack count. Unit.AddItem matches entries by reference and increases
 * quantity for repeats.
 */
using UnityEngine;

public class InventoryItem
{
    public GameObject item;
    public int quantity;

    public InventoryItem(GameObject item, int quantity)
    {
        this.item = item;
        this.quantity = quantity;
    }
}
