using UnityEngine;

namespace Unwilling.Inventory
{
    /// <summary>
    /// An element of the coat (an item box, the watch) that shows whether it is the selected one.
    /// </summary>
    public abstract class InventoryElement : MonoBehaviour
    {
        public abstract void SetActive();

        public abstract void SetInactive();
    }
}
