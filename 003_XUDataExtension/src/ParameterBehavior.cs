/*
 * Ways a parameter can be handled: default, constant or parameterized.
 */
namespace XUDataExtension
{
    public enum ParameterBehavior
    {
        Default = 0,
        Constant = 1,
        Parameterized = 2,
    }
}
