/*
 * Supplies the current UTC time, so time-dependent logic can be substituted.
 */
using System;

namespace Solvera.Licensing.Client.Services
{
    public interface IDateTimeProvider
    {
        DateTimeOffset UtcNow { get; }
    }
}
