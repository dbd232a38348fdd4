using System;

namespace Enterprise.Common
{
    /// <summary>
    /// Thrown when a collaborator breaks its contract, for example a factory returning null.
    /// </summary>
    [Serializable]
    public class ContractViolationException : Exception
    {
        public ContractViolationException(string message)
            : base(message)
        {
        }
    }
}
