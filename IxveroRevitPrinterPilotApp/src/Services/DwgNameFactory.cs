/*
 * Builds output file names from a name with an extension. It can truncate the base name to a
 * maximum length and can append today's date, formatted as dd.MM.yyyy, before the extension.
 */
namespace Ixvero.RevitPrinter.PilotApp.Services
{
    using System;
    using System.IO;

    internal class DwgNameFactory
    {
        public DwgNameFactory(bool addDate, int maxNameLength)
        {
            AddDate = addDate;
            MaxNameLength = maxNameLength;
        }

        public bool AddDate { get; set; }
        public int MaxNameLength { get; set; }

        public string CreateShortName(string nameWithExt)
        {
            var name = Path.GetFileNameWithoutExtension(nameWithExt);
            var ext = Path.GetExtension(nameWithExt);
            if (name.Length > MaxNameLength)
            {
                // Keeps MaxNameLength - 1 characters and adds a tilde, so the base name ends up
                // exactly MaxNameLength long; with a limit of 4, "Sheet01.dwg" becomes "She~.dwg".
                name = name.Substring(0, MaxNameLength - 1) + "~";
            }

            if (AddDate)
            {
                // Запись в формате revit
                var today = DateTime.Today.ToString("dd.MM.yyyy");
                return $"{name} {today}{ext}";
            }
            else
            {
                return $"{name}{ext}";
            }
        }

        /// <summary>
        /// Unlike CreateShortName, this never truncates, and with AddDate off it returns the input
        /// unchanged.
        /// </summary>
        public string CreateName(string nameWithExt)
        {
            if (AddDate)
            {
                var name = Path.GetFileNameWithoutExtension(nameWithExt);
                var ext = Path.GetExtension(nameWithExt);
                var today = DateTime.Today.ToString("dd.MM.yyyy");
                // Запись в формате revit
                return $"{name} {today}{ext}";
            }

            return nameWithExt;
        }
    }
}
