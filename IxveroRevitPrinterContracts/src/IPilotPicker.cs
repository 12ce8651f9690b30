/*
 * Chooses one host entry from a list of candidate hosts.
 */
using System.Collections.Generic;

namespace Ixvero.RevitPrinter.Contracts
{
    public interface IPilotPicker
    {
        PilotHostInfoModel Select(List<PilotHostInfoModel> services);
    }
}
