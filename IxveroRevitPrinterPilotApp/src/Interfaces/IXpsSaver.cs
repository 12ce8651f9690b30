/*
 * Contract for saving the data carried by a ProjectParseResponse.
 */
using Ixvero.RevitPrinter.Contracts;

namespace Ixvero.RevitPrinter.PilotApp.Interfaces
{
    public interface IXpsSaver
    {
        void Save(ProjectParseResponse projectResponse);
    }
}
