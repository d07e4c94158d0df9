/*
 * Keeps migration scenarios keyed by version and applies, oldest first, those newer than the data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class MigrationService : IMPTService {
    private readonly Dictionary<Version, IMigratable> _scenarios = new Dictionary<Version, IMigratable>();
    
    public void Add(Version version, IMigratable scenario) {
        _scenarios.Add(version, scenario);
    }

    public void Migrate<T>(Version dataVersion, ref T data) {
        foreach (var scenario in _scenarios.OrderBy(i => i.Key)) {
            // Only strictly newer scenarios run, so data at 1.4.0 skips the 1.4.0 scenario.
            if (dataVersion.CompareTo(scenario.Key) < 0) {
                scenario.Value.Migrate(ref data);
            }
        }
    }
}
