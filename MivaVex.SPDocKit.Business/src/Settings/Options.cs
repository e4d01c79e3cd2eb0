/*
 * Reads option values from the database as text and converts them to a bool or an int, falling
 * back when a value is missing or cannot be read.
 */
using System;
using MivaVex.SPCommon;
using MivaVex.SPCommon.DataLayer;

namespace MivaVex.SPDocKit.Business.Settings
{
    /// <summary>
    /// The application's options kept in the database ([dbo].[Options], one row an option).
    /// </summary>
    public static class Options
    {
        public enum OptionIDEnum
        {
            LogMemoryUsageInServiceStatus = 1,
            DataRetentionDays = 2
        }

        /// <summary>
        /// The option's value; false where the row is missing or not "1"/"true".
        /// </summary>
        public static bool GetOption_Bool(OptionIDEnum optionId)
        {
            string value = getValue(optionId);
            // "1" or "TRUE" gives true; "0", "yes" or null gives false.
            return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }

        public static int GetOption_Int(OptionIDEnum optionId, int defaultValue)
        {
            // A missing row or text such as "abc" gives defaultValue.
            return int.TryParse(getValue(optionId), out int value) ? value : defaultValue;
        }

        private static string getValue(OptionIDEnum optionId)
        {
            // Without a configured and available database, every option reads as missing.
            if (!ApplicationProperties.IsDbConfiguredAndAvailable())
            {
                return null;
            }

            string value = null;
            DatabaseManagerBase.ExecuteCommand(30, "SELECT [Value] FROM [dbo].[Options] WHERE [ID] = @ID", sqlManager =>
            {
                var command = sqlManager.Create();
                command.Parameters.AddWithValue("@ID", (int)optionId);
                // No row or a NULL value both become null here, so callers fall back.
                value = command.ExecuteScalar() as string;
            });
            return value;
        }
    }
}
