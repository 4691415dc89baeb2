using System;

namespace Vallavan.Basis
{
  /// An error of the product's own, as opposed to one of the runtime.
  public interface IPrismException
  {
  }

  /// Leaves a computation early; not a failure.
  [Serializable]
  public sealed class ReturnException : Exception
  {
    /// <summary>
    /// Caught to end a computation early; it is not to be reported as an error.
    /// </summary>
    public ReturnException() : base("Early return")
    {
    }
  }
}
