/*
 * Mutable print outcome for one sheet, linking a title block id to its output path and a message.
 */
namespace Ixvero.RevitPrinter.Contracts
{
    public class PrintedSheet
    {

        public PrintedSheet(string message, string printedPath, bool? isSuccess, long titleBlockId)
        {
            Message = message;
            PrintedPath = printedPath;
            IsSuccess = isSuccess;
            TitleBlockId = titleBlockId;
        }

        public string Message { get; set; }
        public string PrintedPath { get; set; }
        /// <summary>
        /// Nullable, so a third state exists besides success and failure.
        /// </summary>
        public bool? IsSuccess { get; set; }
        public long TitleBlockId { get; set; }
    }
}
