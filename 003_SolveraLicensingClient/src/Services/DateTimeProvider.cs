/*
 * Supplies the current UTC time for IDateTimeProvider by reading the system clock.
 */
using System;

namespace Solvera.Licensing.Client.Services
{
    internal sealed class DateTimeProvider : IDateTimeProvider
    {
        public DateTimeOffset UtcNow => DateTimeOffset.UtcNow;
    }
}
