/*
 * Builds and creates the temporary DWG and XPS folders under a hidden folder in the user profile.
 * Each has a shared root and a per-run subfolder named after ScopeGuid. The path getters create
 * the folder on demand and throw InvalidOperationException when that fails. Cleanup removes the
 * scope subfolders under both roots, and it skips any that are still locked.
 */
namespace Ui.Tools {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;

    internal static class FilesManager {
        internal static string AppFolder { get; } =
            Environment.GetFolderPath(
                Environment.SpecialFolder.UserProfile,
                Environment.SpecialFolderOption.Create) + @"\.ixvero";

        /// <summary>
        /// Set once per process when the class is first used, so each run writes into its own
        /// subfolder unless it is reassigned.
        /// </summary>
        internal static Guid ScopeGuid { get; set; } = Guid.NewGuid();

        internal static string TempDwgFolderName { get; } = @"tempdwg";

        internal static string TempXpsFolderName { get; } = @"tempxps";

        /// <summary>
        /// The root getters create the roots when they are missing, so the enumeration does not
        /// fail on an absent folder. Only subdirectories are removed; loose files directly in a
        /// root stay.
        /// </summary>
        internal static void DeleteFilesAndFoldersFromTemp() {
            DeleteAllFromFolders(
                new[] { GetTempDwgFolderRootPath(), GetTempXpsFolderRootPath(), });
        }

        /// <summary>
        /// Deletes only the top-level files of each folder and leaves subfolders alone. A missing
        /// folder or a locked file throws, and that stops the remaining deletions.
        /// </summary>
        internal static void DeleteFilesFromFolders(IEnumerable<string> folders) {
            foreach (var folder in folders) {
                var files = Directory.EnumerateFiles(folder);

                foreach (var file in files) {
                    File.Delete(file);
                }
            }
        }

        internal static string GetTempDwgFolderRootPath() {
            // The trailing backslash lets callers append a file name directly.
            string tempFolderPath = $@"{AppFolder}\{TempDwgFolderName}\";

            if (CreateOrUpdateFolderIfPathIsValid(tempFolderPath)) {
                return tempFolderPath;
            }

            throw new InvalidOperationException(
                "Не удалось получить папку для временного хранения DWG. Путь: " + tempFolderPath);
        }

        internal static string GetTempDwgFolderScopePath() {
            string scopeTempFolderPath = $@"{AppFolder}\{TempDwgFolderName}\{ScopeGuid}\";

            if (CreateOrUpdateFolderIfPathIsValid(scopeTempFolderPath)) {
                return scopeTempFolderPath;
            }

            throw new InvalidOperationException(
                "Не удалось получить папку для временного хранения DWG. Путь: " + scopeTempFolderPath);
        }

        internal static string GetTempXpsFolderRootPath() {
            string tempFolderPath = $@"{AppFolder}\{TempXpsFolderName}\";

            if (CreateOrUpdateFolderIfPathIsValid(tempFolderPath)) {
                return tempFolderPath;
            }

            throw new InvalidOperationException(
                "Не удалось получить папку для временного хранения XPS. Путь: " + tempFolderPath);
        }

        internal static string GetTempXpsFolderScopePath() {
            string scopeTempFolderPath = $@"{AppFolder}\{TempXpsFolderName}\{ScopeGuid}\";

            if (CreateOrUpdateFolderIfPathIsValid(scopeTempFolderPath)) {
                return scopeTempFolderPath;
            }

            throw new InvalidOperationException(
                "Не удалось получить папку для временного хранения XPS. Путь: " + scopeTempFolderPath);
        }

        /// <summary>
        /// Each invalid character becomes one underscore, so "a/b:c" turns into "a_b_c" and two
        /// invalid characters in a row give two underscores. A null filename throws.
        /// </summary>
        internal static string ReplaceInvalidChars(string filename) {
            return string.Join("_", filename.Split(Path.GetInvalidFileNameChars()));
        }

        /// <summary>
        /// Each subdirectory is deleted recursively on its own, so one failure leaves the others
        /// unaffected.
        /// </summary>
        private static void DeleteAllFromFolders(IEnumerable<string> folders) {
            foreach (var folder in folders) {
                var directories = Directory.EnumerateDirectories(folder);

                foreach (var dir in directories) {
                    try {
                        Directory.Delete(dir, true);
                    }

                    // В случае если пользователь не закрыл файл (залочил его) нам нужно чтобы
                    // оставшиеся были на месте поэтому оставляем пустой catch
                    catch {
                        // ignored
                    }
                }
            }
        }

        /// <summary>
        /// Returns false without a dialog for null or whitespace. When creation fails, it shows a
        /// message box and returns false instead of throwing. CreateDirectory also succeeds when
        /// the folder already exists.
        /// </summary>
        public static bool CreateOrUpdateFolderIfPathIsValid(string path) {
            bool result;

            if (!string.IsNullOrWhiteSpace(path)) {
                try {
                    result = Directory.CreateDirectory(path).Exists;
                }
                catch {
                    MessageBox.Show(
                        @"Нет доступа к пути, который выбран пользователем!",
                        @"Возникла ошибка!");

                    result = false;
                }
            }
            else {
                return false;
            }

            return result;
        }
    }
}
