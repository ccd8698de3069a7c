/*
 * Checks a token payload's data annotations, such as Required and MaxLength, when a token is
 * constructed. No token object is created when any check fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Solvera.Licensing.Client.Models
{
    /// <summary>
    /// Base class for classes used to validate offline activation tokens
    /// </summary>
    internal abstract class OfflineTokenBase<TTokenPayload> where TTokenPayload : class, new()
    {
        protected OfflineTokenBase(TTokenPayload payload)
        {
            ValidatePayload(nameof(payload), payload);

            Payload = payload;
        }

        public TTokenPayload Payload { get; }

        private static void ValidatePayload(string argName, TTokenPayload tokenPayload)
        {
            var results = new List<ValidationResult>();
            // validateAllProperties true makes attributes beyond Required, such as MaxLength, be
            // checked too. All failures are joined with commas into one exception message.
            Validator.TryValidateObject(tokenPayload, new ValidationContext(tokenPayload), results, validateAllProperties: true);

            if (results.Any())
            {
                throw new ArgumentException(
                    $"Invalid {tokenPayload.GetType().Name} payload found inside the token. Encountered errors: {string.Join(",", results)}", argName);
            }
        }
    }
}
