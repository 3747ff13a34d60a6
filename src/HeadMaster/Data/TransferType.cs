/*
 * Transfer kinds, where None is 0, the default, and the others run 1 to 4.
 */
namespace HeadMaster.Data
{
    public enum TransferType
    {
        None = 0,
        Level = 1,
        Charge = 2,
        Repute = 3,
        Hardware = 4,
    }
}
