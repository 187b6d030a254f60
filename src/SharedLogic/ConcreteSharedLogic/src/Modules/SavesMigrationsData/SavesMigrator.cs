/*
 * Upgrades saved byte blobs, keyed by integer, by running each newer version's migrator in
 * ascending order on the same dictionary, then forcing a garbage collection.
 */
using System.Collections.Concurrent;

namespace SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData {

    public class SavesMigrator {

        public static void Migrate(ConcurrentDictionary<int, byte[]> saves, ushort savedVersion) {
            // Separate ifs, not else-if, so the steps chain: a version 2 save runs the four and
            // five migrators, in that order.
            if (savedVersion < 1) {
                VersionOneMigrator.Migrate(saves);
            }
            if (savedVersion < 2) {
                VersionTwoMigrator.Migrate(saves);
            }
            if (savedVersion < 4) {
                VersionFourMigrator.Migrate(saves);
            }
            if (savedVersion < 5) {
                VersionFiveMigrator.Migrate(saves);
            }
            //3 - no need migration
            System.GC.Collect();
        }
    }
}
