/*
 * Finds the plugin's Assets folder by building an ordered list of candidate directories and
 * returning the first one that exists and contains a marker file. The candidates are Assets beside
 * the loaded plugin assembly, then Assets one level above it, then Assets inside each installed
 * package version under the user's roaming ApplicationData Rhino packages tree. Blank entries and
 * case-insensitive duplicates are dropped before probing. If no candidate passes, the first
 * candidate is returned anyway, so callers can get a path that does not exist. Most path and
 * filesystem errors met while probing are caught and turned into empty results.
 */
using System.Reflection;

namespace PlanFinderGH
{
    internal static class AssetPaths
    {
        internal static string GetAssetsPath()
        {
            // Remembers the first candidate as the fallback; it stays "" when there are no
            // candidates at all, and then "" is returned.
            string firstCandidate = "";
            foreach (string candidate in GetAssetsPathCandidates())
            {
                if (string.IsNullOrWhiteSpace(firstCandidate))
                {
                    firstCandidate = candidate;
                }

                if (IsUsableAssetsPath(candidate))
                {
                    return candidate;
                }
            }

            return firstCandidate;
        }

        internal static string GetModelsPath()
        {
            // For example, an assets path of C:\X\Assets gives C:\X\Assets\Models\ on Windows; the
            // trailing separator lets callers append file names directly.
            return EnsureTrailingDirectorySeparator(Path.Combine(GetAssetsPath(), "Models"));
        }

        private static string EnsureTrailingDirectorySeparator(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            // Either separator counts, so a path already ending in '/' does not get a second
            // separator.
            if (path[path.Length - 1] == Path.DirectorySeparatorChar || path[path.Length - 1] == Path.AltDirectorySeparatorChar)
            {
                return path;
            }

            return path + Path.DirectorySeparatorChar;
        }

        private static IEnumerable<string> GetAssetsPathCandidates()
        {
            List<string> candidates = new List<string>();
            AddAssemblyAssetsPathCandidates(candidates);
            AddPackageManagerAssetsPathCandidates(candidates);

            // Assembly-based candidates were added first, so they are checked before any package
            // folder.
            return candidates
                .Where(path => !string.IsNullOrWhiteSpace(path))
                .Distinct(StringComparer.OrdinalIgnoreCase);
        }

        private static void AddAssemblyAssetsPathCandidates(List<string> candidates)
        {
            string assemblyDirectory = GetAssemblyDirectory();
            if (string.IsNullOrWhiteSpace(assemblyDirectory))
            {
                return;
            }

            candidates.Add(Path.Combine(assemblyDirectory, "Assets"));

            string parentDirectory = TryGetParentDirectory(assemblyDirectory);
            if (!string.IsNullOrWhiteSpace(parentDirectory))
            {
                // One level above the assembly directory is also tried, for an assembly that sits
                // in a subfolder beside Assets.
                candidates.Add(Path.Combine(parentDirectory, "Assets"));
            }
        }

        private static void AddPackageManagerAssetsPathCandidates(List<string> candidates)
        {
            AddPackageManagerAssetsPathCandidates(
                candidates,
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
        }

        private static void AddPackageManagerAssetsPathCandidates(List<string> candidates, string appDataRoot)
        {
            if (string.IsNullOrWhiteSpace(appDataRoot))
            {
                return;
            }

            // Expected layout is packages\<rhino version dir>\PlanFinderGH\<package version
            // dir>\Assets.
            string rhinoPackagesRoot = Path.Combine(appDataRoot, "McNeel", "Rhinoceros", "packages");
            IEnumerable<string> rhinoVersions = SafeGetDirectories(rhinoPackagesRoot);

            foreach (string rhinoVersionDirectory in rhinoVersions)
            {
                string packageDirectory = Path.Combine(rhinoVersionDirectory, "PlanFinderGH");
                // Sorting by parsed Version puts the newest install first within each Rhino
                // version directory: "1.10.0" ranks above "1.9.2", where a string sort would not.
                IEnumerable<string> packageVersions = SafeGetDirectories(packageDirectory)
                    .OrderByDescending(GetPackageVersion);

                foreach (string packageVersionDirectory in packageVersions)
                {
                    candidates.Add(Path.Combine(packageVersionDirectory, "Assets"));
                }
            }
        }

        private static Version GetPackageVersion(string packageVersionDirectory)
        {
            // TryParse needs two to four numeric parts, so names like "latest" or "1" fail and get
            // 0.0, which puts them last in the descending sort.
            if (!Version.TryParse(Path.GetFileName(packageVersionDirectory), out Version version))
            {
                return new Version(0, 0);
            }

            return version;
        }

        private static bool IsUsableAssetsPath(string assetsPath)
        {
            // The marker file is required, so an Assets folder that is empty or only partly
            // installed is skipped.
            return Directory.Exists(assetsPath)
                && File.Exists(Path.Combine(assetsPath, "doNotRemove.txt"));
        }

        private static IEnumerable<string> SafeGetDirectories(string path)
        {
            // Checking existence first avoids exceptions in the common missing-folder case; the
            // catches below still cover permission errors and races.
            if (string.IsNullOrWhiteSpace(path) || !Directory.Exists(path))
            {
                return Enumerable.Empty<string>();
            }

            try
            {
                return Directory.GetDirectories(path);
            }
            catch (UnauthorizedAccessException)
            {
                return Enumerable.Empty<string>();
            }
            catch (IOException)
            {
                return Enumerable.Empty<string>();
            }
            catch (ArgumentException)
            {
                return Enumerable.Empty<string>();
            }
            catch (NotSupportedException)
            {
                return Enumerable.Empty<string>();
            }
        }

        private static string GetAssemblyDirectory()
        {
            // Location can be empty when an assembly is loaded without a file path; in that case
            // CodeBase is tried next.
            Assembly assembly = typeof(PlanFinderGHInfo).Assembly;
            string directory;
            if (TryGetDirectoryFromPath(assembly.Location, out directory))
            {
                return directory;
            }

            if (TryGetDirectoryFromCodeBase(assembly, out directory))
            {
                return directory;
            }

            return "";
        }

        private static bool TryGetDirectoryFromCodeBase(Assembly assembly, out string directory)
        {
            directory = "";

            try
            {
#pragma warning disable SYSLIB0012
                // CodeBase is obsolete (hence the suppressed warning) and can throw on some
                // runtimes, so every exception is caught; it usually yields a file: URI that
                // ToLocalPath converts.
                return TryGetDirectoryFromPath(assembly.CodeBase, out directory);
#pragma warning restore SYSLIB0012
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool TryGetDirectoryFromPath(string assemblyPath, out string directory)
        {
            directory = "";
            if (string.IsNullOrWhiteSpace(assemblyPath))
            {
                return false;
            }

            try
            {
                string localPath = ToLocalPath(assemblyPath);
                // GetDirectoryName returns null for a root path, and the whitespace check then
                // reports failure.
                directory = Path.GetDirectoryName(localPath);
                return !string.IsNullOrWhiteSpace(directory);
            }
            catch (ArgumentException)
            {
                directory = "";
                return false;
            }
            catch (NotSupportedException)
            {
                directory = "";
                return false;
            }
            catch (PathTooLongException)
            {
                directory = "";
                return false;
            }
            catch (UriFormatException)
            {
                directory = "";
                return false;
            }
        }

        private static string ToLocalPath(string path)
        {
            if (!path.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                return path;
            }

            Uri uri = new Uri(path, UriKind.Absolute);
            return uri.LocalPath;
        }

        private static string TryGetParentDirectory(string directory)
        {
            if (string.IsNullOrWhiteSpace(directory))
            {
                return "";
            }

            try
            {
                // GetParent returns null at a filesystem root, which becomes "" so no parent
                // candidate is added.
                return Directory.GetParent(directory)?.FullName ?? "";
            }
            catch (ArgumentException)
            {
                return "";
            }
            catch (NotSupportedException)
            {
                return "";
            }
            catch (PathTooLongException)
            {
                return "";
            }
        }
    }
}
