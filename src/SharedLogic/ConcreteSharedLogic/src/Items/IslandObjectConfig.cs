/*
 * Placement data for one island object. Its hash is ObjectID plus the ComputeHash extension
 * applied to ConfigID, and IslandMap adds these hashes together.
 */
using SharedLogic.Extensions;
using SharedLogic.ConcreteSharedLogic.src.Modules;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    public class IslandObjectConfig
    {
        public int ObjectID;
        public SharedVector3 SpawnPosition;
        public SharedVector3 SpawnRotation;
        public string ConfigID;
        public string DropID;
        public bool IsActive;
        public bool IsRenewable;
        public long TimeToRenew;

        public int ComputeHash()
        {
            return ObjectID + ConfigID.ComputeHash();
        }
    }
}
