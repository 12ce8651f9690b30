/*
 * Client kinds have explicit values from 1 to 5, so zero has no name.
 */
namespace Ixvero.RevitPrinter.Contracts
{
    public enum ClientType
    {
        Ice = 1,
        IceEnterprise = 2,
        ThreeDStorage = 3,
        Ecm = 4,
        Bim = 5
    }
}
