/*
 * Builds one ProjectParseResponse for a Revit document. The constructor records the file path and
 * the project information parameters. ParseTitleBlocks then walks every placed title block
 * instance, wraps it, and fills one sheet entry keyed by the title block's element id. Each entry
 * gets browser folder names plus sheet and title block parameters. Repeated calls return the same
 * response object and refresh the existing entries instead of adding duplicates.
 */
using Ixvero.RevitPrinter.Contracts;
using Autodesk.Revit.DB;
using RevitCompat;

namespace Ixvero.RevitPrinter.PrintModel;

public class SheetsParser
{
    private readonly Document _document;
    private readonly ProjectParseResponse _projectResponse;
    public SheetsParser(Document document)
    {
        _document = document;
        _projectResponse = new ProjectParseResponse()
        {
            FilePath = _document.PathName,
            Parameters = ParametersExtractor.GetParameters(_document.ProjectInformation)
        };
    }

    public ProjectParseResponse ParseTitleBlocks()
    {
        var collector = new FilteredElementCollector(_document)
            .OfCategory(BuiltInCategory.OST_TitleBlocks)
            .WhereElementIsNotElementType();
        // The browser organization resolves the folder path of each sheet; it is disposed only
        // after the loop because every iteration queries it.
        var browser = BrowserOrganization.GetCurrentBrowserOrganizationForSheets(_document);
        
        foreach (var titleBlock in collector.Cast<FamilyInstance>())
        {
            var wrapper = TitleBlockWrapper.NewTitleBlock(titleBlock);
            ParseSheetParameters(wrapper, browser);
        }
        browser.Dispose();
        collector.Dispose();
        return _projectResponse;
    }
    
    private SheetParseResponse GetOrCreateSheetResponse(TitleBlockWrapper titleBlockWrapper)
    {
        // Entries are matched by title block id, not by sheet, so a sheet carrying two title
        // blocks yields two entries with the same sheet number.
        var sheetResponse = _projectResponse.Sheets.Find(s => s.TitleBlockId == titleBlockWrapper.TitleBlock.Id.GetValue());
        if (sheetResponse is not null)
        {
            return sheetResponse;
        }

        // SheetName joins the title block's name and element id, for example "A1 Metric 123456".
        sheetResponse = new()
        {
            SheetNumber = titleBlockWrapper.SheetNumber,
            TitleBlockId = titleBlockWrapper.TitleBlock.Id.GetValue(),
            SheetName = titleBlockWrapper.TitleBlock.Name + " " + titleBlockWrapper.TitleBlock.Id,
            Project = _projectResponse
        };

        _projectResponse.Sheets.Add(sheetResponse);
        return sheetResponse;
    }

    private void ParseSheetParameters(TitleBlockWrapper titleBlock, BrowserOrganization browser)
    {
        var sheetResponse = GetOrCreateSheetResponse(titleBlock);
        var folderItems = browser.GetFolderItems(titleBlock.ViewSheet.Id); 
        // Folders is rebuilt on every call, so a second parse replaces the folder list rather than
        // appending to it.
        sheetResponse.Folders = folderItems.Select(c => c.Name).ToList();
        // The sheet itself is appended as the last folder level, for example "A101 - Ground
        // Floor".
        sheetResponse.Folders.Add(titleBlock.ViewSheet.SheetNumber + " - " + titleBlock.ViewSheet.Name);
        sheetResponse.SheetParameters = ParametersExtractor.GetParameters(titleBlock.ViewSheet);
        sheetResponse.TitleBlockParameters = ParametersExtractor.GetParameters(titleBlock.TitleBlock);
    }
}
