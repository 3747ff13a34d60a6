/*
 * Employment kinds start at one, so zero is not a defined member.
 */
namespace HeadMaster.Data
{
    public enum EmployType
    {
        Train = 1,
        Self = 2,
        Head = 3,
        Inti = 4,
    }
}
