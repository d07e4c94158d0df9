/*
 * Static file helpers built like DirRing. Each call runs in a catch-all wrapper that logs failures
 * and stores an IOOperationStatus, taken from the low 16 bits of the exception's HResult, in one
 * static slot read by GetLatestStatus. Read returns the file's text, or an empty string on
 * failure. Write creates the parent directory first, and Move is done as a copy followed by a
 * delete.
 */
using System;
using System.IO;
using FileInfo = System.IO.FileInfo;


namespace Amulet.IO {
    public static class FileRing {
        private static IOOperationStatus _latestOperationStatus;

        public static IOOperationStatus GetLatestStatus() => _latestOperationStatus;

        public static bool Exists(string path) => File.Exists(path);

        public static string Read(string path) {
            // An empty file and a failed read both return an empty string; only GetLatestStatus
            // tells them apart.
            _latestOperationStatus = InvokeIOMethod(() => File.ReadAllText(path), out string output);
            return output;
        }

        public static void Write(string path, string data) {
            _latestOperationStatus = InvokeIOMethod(
                () => {
                    // The path is resolved to a full path first, so a bare relative file name
                    // still has a parent directory. DirRing.Create records its result in DirRing's
                    // own status, not in this class's status.
                    DirRing.Create(Path.GetDirectoryName(Path.GetFullPath(path)));
                    File.WriteAllText(path, data);
                }
            );
        }

        public static void Delete(string path) {
            _latestOperationStatus = InvokeIOMethod(
                () => {
                    // Deleting a file that does not exist is skipped, and the call reports OK.
                    if (File.Exists(path)) File.Delete(path);
                }
            );
        }

        public static void Copy(string src, string dst, bool isOverwrite = false, bool isSetTimeToNow = false) {
            _latestOperationStatus = InvokeIOMethod(
                () => {
                    // With isOverwrite false, an existing dst makes File.Copy throw, and the
                    // status records that failure.
                    File.Copy(src, dst, isOverwrite);
                    if (isSetTimeToNow) {
                        var info = new FileInfo(dst);
                        DateTime now = DateTime.Now;
                        // All three timestamps get the same local DateTime.Now value.
                        info.CreationTime = info.LastWriteTime = info.LastAccessTime = now;
                    }
                }
            );
        }

        public static void Move(string src, string dst, bool isOverwrite = false, bool isSetTimeToNow = false) {
            _latestOperationStatus = InvokeIOMethod(
                () => {
                    // If the delete fails after the copy succeeds, both files remain and the
                    // status shows the failure.
                    File.Copy(src, dst, isOverwrite);
                    File.Delete(src);
                    if (isSetTimeToNow) {
                        var info = new FileInfo(dst);
                        DateTime now = DateTime.Now;
                        info.CreationTime = info.LastWriteTime = info.LastAccessTime = now;
                    }
                }
            );
        }

        private static IOOperationStatus InvokeIOMethod(Action method) {
            try {
                method?.Invoke();
                return IOOperationStatus.OK;
            }
            catch (Exception ex) {
                IOOperationStatus status = (IOOperationStatus)(ex.HResult & 0xFFFF); // convert to 4-digit code
                Logger.LogError("[Amulet.IO] Failed with error: " + status.ToString());
                return status;
            }
        }

        private static IOOperationStatus InvokeIOMethod(Func<string> method, out string output) {
            try {
                // A null delegate leaves output null while still reporting OK.
                output = method != null ? method.Invoke() : null;
                return IOOperationStatus.OK;
            }
            catch (Exception ex) {
                // On failure, callers get an empty string rather than null.
                output = string.Empty;
                IOOperationStatus status = (IOOperationStatus)(ex.HResult & 0xFFFF); // convert to 4-digit code
                Logger.LogError("[Amulet.IO] Failed with error: " + status.ToString());
                return status;
            }
        }
    }
}
