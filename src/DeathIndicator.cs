/*
 * On every frame the indicator asks IslandObjectsModule for a die record with corpse time left and
 * keeps one shared map pointer in step with it. The pointer is made on the island whose config
 * scene matches the record and removed once the corpse is gone. Pointer is static, so all
 * instances share one, and OnDestroy clears it.
 */
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;

/// <summary>
/// Points the map at the island where the player's corpse lies, while the corpse is there.
/// </summary>
public class DeathIndicator : MonoBehaviour
{
    public static GlobalMapObjectPointer Pointer;

    [SerializeField] private Sprite _icon;

    private IslandObjectsModule IslandObjects => UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsModule>();

    private void Update()
    {
        var dieInfo = IslandObjects.GetDieInfo();
        var corpseAlive = dieInfo != null && IslandObjects.GetSecondsForCorpAlive() > 0;
        // A pointer is made only when none exists; if no island matches the scene, nothing is made
        // and the search runs again on the next frame.
        if (corpseAlive && Pointer == null)
        {
            var island = TravelManager.instance.AllIslands.Find(x =>
                TravelManager.instance.GetIslandConfig(x.nameKey).SceneName == dieInfo.IslandName);
            if (island != null)
            {
                Pointer = GlobalMapObjectPointer.Get();
                Pointer.SetPointer(island.transform, _icon, Vector3.zero);
            }
        }
        else if (!corpseAlive && Pointer != null)
        {
            Pointer.Remove();
            Pointer = null;
        }
    }

    private void OnDestroy()
    {
        // Dropping the static reference lets the next indicator to run make a fresh pointer.
        Pointer = null;
    }
}
