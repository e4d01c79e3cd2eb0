/*
 * Serves application options from a process-wide cache of the Options table. The cache is refilled
 * from the database at most once every 300 seconds. Hard-coded defaults are used when the database
 * is not configured or an option has no row. Every public getter except GetDefaultOption goes
 * through getOption, which checks the cache age, reloads under a lock, falls back to
 * getDefaultValue and can decrypt the cached text with the constants below. Typed wrappers convert
 * the raw object with Convert, or for classes deserialize JSON, using getDefaultValueForObjectType
 * when the stored text is blank.
 */
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.DataRetention;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.DataLayer;
using MivaVex.Standard.Security;
using System;
using System.Collections.Concurrent;
using System.IO;

namespace MivaVex.SecurityManager.Business.Data
{
    [Obsolete("Use GlobalOptionService instead.")]
    public class OptionsRepositoryObsolete
    {
        /// <summary>
        /// Vrijednost u sekundama koliko ce se koristiti cache umjesto citanje iz baze
        /// </summary>
        private static int _cachePeriod = 300;

        /// <summary>
        /// Cache i vrijeme zadnjeg kesiranja podataka
        /// </summary>
        private static ConcurrentDictionary<OptionIDEnum, object> _cacheOptionValues = new ConcurrentDictionary<OptionIDEnum, object>();
        /// <summary>
        /// This field starts as DateTime.MinValue, so the first read always triggers a load. It is
        /// set only after a successful load, so a failed load is retried on the next read. It uses
        /// local time, not UTC.
        /// </summary>
        private static DateTime _lastTimeCached;

        #region Encryption cons
        /// <summary>
        /// These six values are passed unchanged to SymmetricAlgorithms.DecryptAES whenever an
        /// option is read with shouldDecrypt. Option values stored with the current settings would
        /// no longer decrypt if any of them changed.
        /// </summary>
        private const string _rjindaelPassPhrase = "PASSPHRASE_PLACEHOLDER";
        private const string _rjindaelSalt = "SALT_PLACEHOLDER";
        private const string _rjindaelHash = "SHA1";
        private const int _rjindaelNumIterations = 1;
        private const string _rjindaelInitVector = "IV_PLACEHOLDER16"; // must be 16 bytes
        private const int _rjindaelKeySize = 256; // can be 192 or 128
        #endregion

        /// <summary>
        /// With NullValueHandling.Ignore, JSON nulls are skipped during deserialization, so the
        /// target property keeps the value its type initialized.
        /// </summary>
        private static readonly JsonSerializerSettings serializerSettings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

        /// <summary>
        /// Reloads every row of the Options table unless the last successful load is 300 seconds
        /// old or less. For example, after a load at 10:00:00, a call at 10:05:00 returns early and
        /// one at 10:05:01 reloads. Exceptions are logged and swallowed, and the old cache and
        /// timestamp stay in place.
        /// </summary>
        public static void LoadOptions()
        {
            // getOption calls this under _loadOptionLock. Repeating the age test here lets threads
            // that waited on the lock return at once after the first thread has refreshed the
            // cache.
            if (DateTime.Now <= _lastTimeCached.AddSeconds(_cachePeriod))
            {
                return;
            }

            try
            {
                using (var unitOfWork = new SSMEntities())
                {                    
                    foreach (var option in unitOfWork.Options)
                    {
                        // Entries are only added or overwritten; a key whose row has gone from the
                        // table keeps its last cached value.
                        _cacheOptionValues[(OptionIDEnum)option.OptionID] = option.OptionValue;
                    }

                    _lastTimeCached = DateTime.Now;                    
                }
            }
            catch (Exception exc)
            {
                LogManager.WriteException(exc);
            }            
        }

        /// <summary>
        /// Selects the kind of fallback getDefaultValue returns for options that have no specific
        /// case.
        /// </summary>
        private enum OptionFormat
        {
            Int,
            Bool,
            DateTime,
            String,
            Image,
            TimeSpan
        }

        private static readonly object _loadOptionLock = new object();
        
        /// <summary>
        /// Resolution order: a default when the database is not configured, then the cache
        /// (refreshed if stale), then a default when the option has no row. The cached value is
        /// decrypted only if requested.
        /// </summary>
        private static object getOption(OptionIDEnum optionID, bool shouldDecrypt = false)
        {
            if (!AppProperties.IsDbConfigured())
            {
                return getDefaultValue(optionID, OptionFormat.String);
            }

            // The age test outside the lock keeps most reads from taking the lock.
            if (DateTime.Now > _lastTimeCached.AddSeconds(_cachePeriod))
            {
                lock (_loadOptionLock)
                {
                    LoadOptions();
                }
            }
            
            // For options without a specific case, the default asked for here is the String kind,
            // which is an empty string.
            if (!_cacheOptionValues.ContainsKey(optionID))
            {
                return getDefaultValue(optionID, OptionFormat.String);
            }

            // The cache keeps the encrypted text, so decryption runs on every such call. The
            // cached object is turned into text with ToString before decrypting.
            if (shouldDecrypt)
            {
                return SymmetricAlgorithms.DecryptAES(_cacheOptionValues[optionID].ToString(), _rjindaelPassPhrase, _rjindaelSalt, _rjindaelHash, _rjindaelNumIterations, _rjindaelInitVector, _rjindaelKeySize);
            }

            return _cacheOptionValues[optionID];
        }

        /// <summary>
        /// Returns the raw object without decryption. It is whatever the Options column produced,
        /// or a boxed default such as 100, true or a string.
        /// </summary>
        public static object GetOption(OptionIDEnum optionID)
        {
            return getOption(optionID);
        }

        /// <summary>
        /// Parses the option's JSON text into T. Blank text selects the object default from
        /// getDefaultValueForObjectType, which is null for options that have no case there.
        /// </summary>
        public static T GetOption<T>(OptionIDEnum optionID, bool shouldDecrypt = false) where T : class
        {
            var value = getOption(optionID, shouldDecrypt);

            if (string.IsNullOrWhiteSpace((string)value)) //string.IsNullOrWhiteSpace((string)value) - nece raditi ako je var value = (object)int.MinVal
            {
                return (T)getDefaultValueForObjectType(optionID);
            }

            // Non-blank text is parsed as JSON; the "{}" default of AuditOperationSettings, for
            // example, yields an instance with every property left at its initial value.
            return JsonConvert.DeserializeObject<T>(Convert.ToString(value), serializerSettings);
        }

        /// <summary>
        /// Convert.ToString turns a null value into an empty string.
        /// </summary>
        public static string GetOption_String(OptionIDEnum optionID, bool shouldDecrypt = false)
        {
            return Convert.ToString(getOption(optionID, shouldDecrypt));
        }

        /// <summary>
        /// A boxed bool default passes straight through. Stored text must be a form
        /// Convert.ToBoolean accepts, such as True or False.
        /// </summary>
        public static bool GetOption_Bool(OptionIDEnum optionID)
        {
            return Convert.ToBoolean(getOption(optionID));
        }

        /// <summary>
        /// For example, MaxNumberOfRowsInReportUI with no row gives a boxed 200000 from
        /// getDefaultValue, and Convert.ToInt32 returns 200000.
        /// </summary>
        public static int GetOption_Integer(OptionIDEnum optionID)
        {
            return Convert.ToInt32(getOption(optionID));
        }

        /// <summary>
        /// Reads neither the cache nor the database.
        /// </summary>
        public static object GetDefaultOption(OptionIDEnum optionID)
        {
            return getDefaultValue(optionID, OptionFormat.String);
        }

        /// <summary>
        /// Hard-coded defaults for options. A Default option and its non-Default counterpart fall
        /// through to the same value. The values are boxed objects of mixed types (int, bool, enum,
        /// DateTime, string), so callers must convert them.
        /// </summary>
        private static object getDefaultValue(OptionIDEnum optionID, OptionFormat format)
        {
            switch (optionID)
            {
                //Reports
                case OptionIDEnum.DefaultMaxNumberOfPrincipalsInReport:
                case OptionIDEnum.MaxNumberOfPrincipalsInReport:
                    return 100;
                case OptionIDEnum.DefaultMaxNumberOfSiteCollectionsInReport:
                case OptionIDEnum.MaxNumberOfSiteCollectionsInReport:
                    return 100;
                case OptionIDEnum.DefaultMaxNumberOfRowsInReportUI:
                case OptionIDEnum.MaxNumberOfRowsInReportUI:
                    return 200000;
                case OptionIDEnum.DefaultMaxNumberOfAuditRowsInReportUI:
                case OptionIDEnum.MaxNumberOfAuditRowsInReportUI:
                    return 50000;
                case OptionIDEnum.DefaultMaxNumberOfRowsInReportExport:
                case OptionIDEnum.MaxNumberOfRowsInReportExport:
                    return 500000;
                case OptionIDEnum.UsePredefinedThrottlingLimits:
                    return true;
                case OptionIDEnum.MaxNumberOfRowsInReportExportPdf:
                    return 10000;
                case OptionIDEnum.CurrencyCode:
                    return CurrencyCodeEnum.USD;
                case OptionIDEnum.UserInactivityDays:
                    return 30;
                case OptionIDEnum.LargeListsItemCountThreshold:
                    return 4000;
                case OptionIDEnum.TimeOfDayToSendReports:
                    // A DateTime at 08:00 on a fixed date.
                    return new DateTime(2000, 1, 1, 8, 0, 0);
                case OptionIDEnum.InactiveContentDays:
                    return 90;
                case OptionIDEnum.FeatureUsageEnabled:
                    return true;
                case OptionIDEnum.FirstFeedbackPassed:
                    return false;
                case OptionIDEnum.AuditLogSaveBlobToDisk:
                    return false;
                case OptionIDEnum.AuditLogMaxDegreeOfParallelism:
                    return 16;
                case OptionIDEnum.AuditIndexLocation:
                    // The path is rebuilt from AppProperties.ApplicationDataFolder on every call.
                    return Path.Combine(AppProperties.ApplicationDataFolder, "AuditIndex");
                case OptionIDEnum.AuditNewFeatureTooltipShown:
                    return false;
                case OptionIDEnum.AuditFeedbackTooltipCounter:
                    return 0;
                case OptionIDEnum.SiteCollectionRefreshThresholdHours:
                    return 24;
                case OptionIDEnum.GroupRefreshThresholdHours:
                    return 24;
                case OptionIDEnum.UserRefreshThresholdHours:
                    return 24;
                case OptionIDEnum.AutodiscoverRefreshThresholdHours:
                    return 4;
                case OptionIDEnum.GlobalAccountRefreshTresholdHours:
                    return 24;
                case OptionIDEnum.UnusedContentRefreshTreshold:
                    return 24;
                case OptionIDEnum.AllowSiteAdmins:
                    return false;
                case OptionIDEnum.AllowFullControl:
                    return false;
                case OptionIDEnum.IsSharepointAdminSameAsGlobal:
                    return true;
                case OptionIDEnum.InactiveContentJobDelay:
                    return 10;
                case OptionIDEnum.InactiveContentDueDateReminderPeriod:
                    return 3;
                case OptionIDEnum.InactiveContentDueDatePeriod:
                    return 15;
                case OptionIDEnum.AuditOperationSettings:
                    return "{}"; // It's expected to be a JSON
                case OptionIDEnum.PolicyIgnorePeriodInDays:
                    return 180;
                case OptionIDEnum.DefaultSlowSqlThreshold:
                    return 500;
                default:
                    // The fallback by kind; TimeSpan yields the text "08:00:00".
                    switch (format)
                    {
                        case OptionFormat.Int:
                            return 0;
                        case OptionFormat.Bool:
                            return false;
                        case OptionFormat.DateTime:
                            return DateTimeUtils.NeverValue;
                        case OptionFormat.String:
                            return string.Empty;
                        case OptionFormat.Image:
                            return "";
                        case OptionFormat.TimeSpan:
                            return new TimeSpan(8, 00, 00).ToString();
                        default:
                            return null;
                    }
            }

        }

        /// <summary>
        /// Object defaults for GetOption&lt;T&gt;. A new instance is built on each call, so a
        /// caller can change what it receives without affecting other callers.
        /// </summary>
        private static object getDefaultValueForObjectType(OptionIDEnum optionID)
        {
            switch (optionID)
            {
                case OptionIDEnum.AuditLogDataRetentionConfiguration:
                    // The default is a retention period of one month, switched off.
                    return new AlertableDataRetentionPolicy
                    {
                        PeriodCount = 1,
                        Interval = TimeIntervalEnum.Month,
                        IsActive = false
                    };
                default:
                    return null;
            }
        }        
    }
}
