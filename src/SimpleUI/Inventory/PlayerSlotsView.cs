/*
 * Holds equipment slots assigned in the editor; Setup performs no work.
 */
using UnityEngine;

namespace SimpleUI.Inventory
{
    public class PlayerSlotsView : MonoBehaviour
    {
        [SerializeField] private EquipmentSlot[] _slots;
        

        public void Setup()
        {
        }

    }

}
