/*
 * Loads and saves the user settings object through one storage contract.
 */
namespace Ixvero.RevitPrinter.Contracts
{
    public interface IUserSettingsStore
    {
        UserSettings Load();
        void Save(UserSettings settings);
    }
}
