/*
 * Replaces literal text with a case rule fixed at construction: ordinal when case-sensitive,
 * ordinal ignoring case otherwise.
 */
using System;

namespace Scada.WebEngine.Data
{
    /// <summary>
    /// Replaces every occurrence of a source text by a destination text.
    /// </summary>
    public class Substitution
    {
        private readonly StringComparison _comparison;

        public Substitution(bool caseSensitive)
        {
            _comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
        }

        public string Substitute(string value, string source, string destination)
        {
            // Null or empty input comes back unchanged, and an empty source is skipped because
            // string.Replace rejects it. A null destination removes each match.
            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(source))
                return value;
            return value.Replace(source, destination ?? string.Empty, _comparison);
        }
    }
}
