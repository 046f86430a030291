/*
 * Static table of the bundle revision numbers the client accepts and whether each carries scenario
 * data. Each known revision maps to a RevisionRelations holding an optional list of scenario
 * versions. A null list means no scenario support, and the current scenario version is the literal
 * 1. Revisions not in the table are neither supported nor scenario-capable.
 */
using System.Collections.Generic;

namespace RENNOVIA.Services.CrossPromotion {
    public static class PromoBundleRevisions {
        private struct RevisionRelations {
            private readonly List<int> _supportedScenarioVersions;

            public RevisionRelations(List<int> supportedScenarioVersions) {
                _supportedScenarioVersions = supportedScenarioVersions;
            }

            /// <summary>
            /// True whenever a list was given, even an empty one; only the default struct has a
            /// null list.
            /// </summary>
            public bool providesScenarioSupport {
                get {
                    return _supportedScenarioVersions != null;
                }
            }

            public bool supportsCurrentScenario {
                get {
                    return _supportedScenarioVersions != null && _supportedScenarioVersions.Contains(1);
                }
            }
        }

        private static Dictionary<int, RevisionRelations> _supportedBundleRevisions;

        public static bool IsRevisionSupported(int bundleRevision) {
            var supported = false;
            if (_supportedBundleRevisions.ContainsKey(bundleRevision)) {
                var rvnRels = _supportedBundleRevisions[bundleRevision];
                // A revision without scenario data is accepted as is, while one with scenario data
                // must list version 1. Revision 1 gives true because its list is null, revision 2
                // gives true because its list is {1}, and revision 3 gives false because it is
                // missing from the table.
                supported = rvnRels.providesScenarioSupport ? _supportedBundleRevisions[bundleRevision].supportsCurrentScenario : true;
            }
            return supported;
        }


        public static bool DoesRevisionSupportScenario(int bundleRevision) {
            var scenarioSup = false;
            if (_supportedBundleRevisions.ContainsKey(bundleRevision)) {
                var rvnRels = _supportedBundleRevisions[bundleRevision];
                // Unlike IsRevisionSupported, a missing list means false here: revision 1 gives
                // false and revision 2 gives true.
                scenarioSup = rvnRels.providesScenarioSupport ? _supportedBundleRevisions[bundleRevision].supportsCurrentScenario : false;
            }
            return scenarioSup;
        }

        static PromoBundleRevisions() {
            // The parameterless struct constructor yields the default value with a null list,
            // which marks revision 1 as having no scenario support.
            _supportedBundleRevisions = new Dictionary<int, RevisionRelations>() {
                {1, new RevisionRelations()},
                {2, new RevisionRelations(new List<int>() {1})},
            };
        }
    }
}
