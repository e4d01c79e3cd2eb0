/*
 * Holds the custom subject and message of inactive content review emails and gives them value
 * equality, so two instances with the same texts compare equal and hash alike.
 */
using System;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Settings.InactiveContent
{
    /// <summary>
    /// Custom subject and message of inactive content review emails.
    /// </summary>
    [TypeScript]
    public class InactiveContentEmailSettingsDTO : IEquatable<InactiveContentEmailSettingsDTO>
    {
        [TypeScriptIsNullable]
        public string CustomSubject { get; set; }
        [TypeScriptIsNullable]
        public string CustomMessage { get; set; }

        /// <summary>
        /// Ordinal comparison of both texts; null equals only null.
        /// </summary>
        public bool Equals(InactiveContentEmailSettingsDTO other)
        {
            if (other == null)
            {
                return false;
            }
            return CustomSubject == other.CustomSubject && CustomMessage == other.CustomMessage;
        }

        public override bool Equals(object obj)
        {
            // An object of another type, or null, becomes null through the as cast, so the typed
            // Equals returns false.
            return Equals(obj as InactiveContentEmailSettingsDTO);
        }

        public override int GetHashCode()
        {
            // Multiplying the subject hash by 397 before the XOR makes the order of the two texts
            // matter, and a null text contributes 0.
            return ((CustomSubject?.GetHashCode() ?? 0) * 397) ^ (CustomMessage?.GetHashCode() ?? 0);
        }
    }
}
