using System.Collections.Generic;
using Ixvero.RevitPrinter.Contracts;
using Ixvero.RevitPrinter.Ui.RpcView;

namespace Ixvero.RevitPrinter.App;

/// <summary>
/// Shows a dialog to the user to select a Pilot instance to connect to.
/// </summary>
public class PilotPicker : IPilotPicker
{
    /// <summary>
    /// Returns null when the dialog is dismissed or the picked port matches no service; if several
    /// share a port, the first is used.
    /// </summary>
    public PilotHostInfoModel Select(List<PilotHostInfoModel> services)
    {
        var dialog = new Dialog(services.Select(x => new DialogModel(x.Port)));
        DialogModel? pick = dialog.Show();
        return services.FirstOrDefault(x => x.Port == pick?.Port);
    }
}
