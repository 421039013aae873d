/*
 * An Exception subclass for registry failures that adds nothing beyond passing its message to the
 * base class.
 */
using System;

namespace MvaAppShared.Exceptions
{
    public class RegistryException : Exception
    {
        public RegistryException(string message)
            : base(message)
        {
        }
    }
}
