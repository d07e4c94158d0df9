/*
 * Static directory helpers that run each operation inside a catch-all wrapper. An exception is
 * logged and turned into an IOOperationStatus taken from the low 16 bits of its HResult. That
 * status goes into one static slot, which each Create or GetFiles call overwrites and
 * GetLatestStatus reads; Exists does not touch it.
 */
using System;


namespace Amulet.IO {
    public static class DirRing {
        private static IOOperationStatus _latestOperationStatus;

        public static IOOperationStatus GetLatestStatus() => _latestOperationStatus;

        public static bool Exists(string path) => System.IO.Directory.Exists(path);

        public static void Create(string path) {
            _latestOperationStatus = InvokeIOMethod(
                () => {
                    // An existing directory is left alone, so repeated calls report OK.
                    if (!Exists(path)) System.IO.Directory.CreateDirectory(path);
                }
            );
        }

        public static System.IO.FileInfo[] GetFiles(string path) {
            // A missing directory yields an empty array with status OK, not an error.
            _latestOperationStatus = InvokeIOMethod(() => (!System.IO.Directory.Exists(path)) ? Array.Empty<System.IO.FileInfo>() : new System.IO.DirectoryInfo(path).GetFiles(), out System.IO.FileInfo[] output);

            return output;
        }

        private static IOOperationStatus InvokeIOMethod(Action method) {
            try {
                method?.Invoke();
                return IOOperationStatus.OK;
            }
            catch (Exception ex) {
                // Only the low 16 bits survive, so an HResult of 0x80070020 keeps 0x0020.
                IOOperationStatus status = (IOOperationStatus)(ex.HResult & 0xFFFF); // convert to 4-digit code
                Logger.LogError("[Amulet.IO] Failed with error: " + status.ToString());
                return status;
            }
        }

        private static IOOperationStatus InvokeIOMethod(Func<System.IO.FileInfo[]> method, out System.IO.FileInfo[] output) {
            try {
                // A null delegate leaves output null while still reporting OK.
                output = method != null ? method.Invoke() : null;
                return IOOperationStatus.OK;
            }
            catch (Exception ex) {
                // On failure, callers get an empty array rather than null.
                output = Array.Empty<System.IO.FileInfo>();
                IOOperationStatus status = (IOOperationStatus)(ex.HResult & 0xFFFF); // convert to 4-digit code
                Logger.LogError("[Amulet.IO] Failed with error: " + status.ToString());
                return status;
            }
        }
    }
}
