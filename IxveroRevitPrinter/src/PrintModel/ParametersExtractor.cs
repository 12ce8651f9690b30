using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Ixvero.RevitPrinter.PrintModel;

/// <summary>
/// Предоставляет функциональность для извлечения параметров из элемента Revit.
/// </summary>
public static class ParametersExtractor
{
    /// <summary>
    /// Возвращает словарь параметров элемента.
    /// </summary>
    /// <param name="element">Элемент, из которого нужно извлечь параметры.</param>
    /// <returns>Словарь параметров элемента.</returns>
    public static Dictionary<string, string> GetParameters(this Element element)
    {
        var paramsDict = new Dictionary<string, string>();
        // ParametersMap is read first; a later entry replaces a name only when the stored value is
        // null or whitespace.
        ExtractParameters(element.ParametersMap.Cast<Parameter>(), paramsDict);
        ExtractParameters(element.Parameters.Cast<Parameter>(), paramsDict);

        return paramsDict;
    }

    /// <summary>
    /// Извлекает параметры из коллекции и добавляет их в словарь.
    /// </summary>
    /// <param name="parameters">Коллекция параметров.</param>
    /// <param name="dict">Словарь, в который нужно добавить параметры.</param>
    private static void ExtractParameters(IEnumerable<Parameter> parameters, Dictionary<string, string> dict)
    {
        foreach (Parameter param in parameters)
        {
            string name = param.Definition.Name;
            dict.TryGetValue(name, out string? dictParamValue);

            if (string.IsNullOrWhiteSpace(dictParamValue))
            {
                if (!param.HasValue)
                {
                    // A parameter with no value stores null, and a later same-named parameter with
                    // a value can still fill it.
                    dict[name] = null;
                    continue;
                }

                switch (param.StorageType)
                {
                    case StorageType.Integer:
                        dict[name] = param.AsInteger().ToString();
                        break;
                    case StorageType.Double:
                        // Uses the current culture and Revit internal units, with no conversion.
                        dict[name] = param.AsDouble().ToString();
                        break;
                    case StorageType.String:
                        dict[name] = param.AsString();
                        break;
                    case StorageType.ElementId:
                        dict[name] = param.AsElementId().ToString();
                        break;
                }
            }
        }
    }
}
