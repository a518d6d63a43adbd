/*
 * Builds a Unit either from an integer code or from a description string.
 */
namespace RalleLin
{
    public interface IUnitFactory
    {
        Unit Create(int integerValue);

        Unit Create(string description);
    }
}
