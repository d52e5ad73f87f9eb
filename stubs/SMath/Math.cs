// Stand-in for the SMath Studio host's SMath.Math and SMath.Math.Numeric types, which can't be had here:
// only the members that this project calls, written from those calls.
namespace SMath.Math
{
    /// <summary>
    /// The worksheet's definitions.
    /// </summary>
    public class Store
    {
    }
}

namespace SMath.Math.Numeric
{
    /// <summary>
    /// A number the host computes with.
    /// </summary>
    public class TNumber
    {
    }
}
