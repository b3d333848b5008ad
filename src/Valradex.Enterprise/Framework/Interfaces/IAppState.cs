/*
 * Read-only access to the current auth token and client name.
 */
using System;

namespace Valradex.Enterprise.Framework.Interfaces
{
    public interface IAppState
    {
        String AuthToken { get; }

        String ClientName { get; }
    }
}
