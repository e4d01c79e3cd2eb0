/*
 * Parses a string into ChannelPrivacyEnum.
 */
using System;

namespace MivaVex.SecurityManager.Base.Enums.SPO
{
    public static class ChannelPrivacyEnumHelpers
    {
        public static ChannelPrivacyEnum? ToChannelPrivacy(string privacyString)
        {
            // Parsing ignores case; null or unparsable text gives null instead of throwing, while
            // a numeric string parses even if no member has that value.
            return Enum.TryParse(privacyString, true, out ChannelPrivacyEnum resultEnum) ? resultEnum : (ChannelPrivacyEnum?) null;
        }
    }
}
