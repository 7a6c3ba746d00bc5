/*
 * Stand-in for the management server SDK (see ManagementGroup.cs): its connection cache setting
 * and the exceptions that its calls throw.
 */
using System;

namespace Microsoft.EnterpriseManagement.Common
{
    public enum CacheMode
    {
        Disabled
    }

    public class ObjectNotFoundException : Exception
    {
        public ObjectNotFoundException(string message) : base(message)
        {
        }
    }

    public class ServerDisconnectedException : Exception
    {
        public ServerDisconnectedException(string message) : base(message)
        {
        }
    }
}
