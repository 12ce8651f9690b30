/*
 * Abstracts sheet creation from a parsed project for the HTTP controller.
 */
using Ixvero.RevitPrinter.Contracts;

namespace HttpServer;
public interface IAppModel
{
    void CreateSheets(ProjectParseResponse request);
}
