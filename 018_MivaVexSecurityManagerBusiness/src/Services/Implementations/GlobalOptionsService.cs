/*
 * Serves global option values from an in-memory cache that is reloaded from the options repository
 * when it is more than 300 seconds old, and turns them into typed results with per-option defaults
 * as a fallback. Every typed getter goes through getOption, which reloads the cache if it is stale
 * and then returns the cached value or a default chosen by option and format. Every update writes
 * a string form to the repository and then stores that same string in the cache, so later reads
 * see it before the next reload. ForceRefresh only resets the load timestamp, so the next read
 * reloads.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DataRetention;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Services.Contracts;

namespace MivaVex.SecurityManager.Business.Services.Implementations
{
    public class GlobalOptionsService : IGlobalOptionsService
    {
        private readonly IGlobalOptionsRepository _globalOptionsRepository;
        private readonly IDateTimeProvider _dateTimeProvider;
        /// <summary>
        /// Holds raw values keyed by option id: repository values after a load, or the strings
        /// written by updateOption; a reload overwrites entries but removes none.
        /// </summary>
        private readonly ConcurrentDictionary<OptionIDEnum, object> _cacheOptionValues = new ConcurrentDictionary<OptionIDEnum, object>();
        /// <summary>
        /// Starts at DateTime.MinValue, so the first read always triggers a load.
        /// </summary>
        private DateTime _lastTimeCached;
        /// <summary>
        /// Cache lifetime in seconds.
        /// </summary>
        private readonly int _cachePeriod = 300;
        /// <summary>
        /// Ignores nulls both when updates serialize objects and when GetOption&lt;T&gt;
        /// deserializes them.
        /// </summary>
        private readonly JsonSerializerSettings _serializerSettings;

        public GlobalOptionsService(IGlobalOptionsRepository globalOptionsRepository, IDateTimeProvider dateTimeProvider)
        {
            _globalOptionsRepository = globalOptionsRepository;
            _dateTimeProvider = dateTimeProvider;
            _serializerSettings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
            };
        }


        #region Get and load options

        /// <summary>
        /// Resolves in order: a null value gives the Object-format default, a blank string gives
        /// the same default, any other string is read as JSON into T, and a non-string value is
        /// cast as is. For example, AuditOperationSettings with nothing stored yields the default
        /// "{}", which is deserialized into T.
        /// </summary>
        public async Task<T> GetOption<T>(OptionIDEnum optionID) where T:class
        {
            object opValue = await getOption(optionID, OptionFormat.Object);
            
            // Null comes from a stored null or from the Object-format fallback for an option with
            // no specific default.
            if (opValue == null)
            {
                return (T) getDefaultValue(optionID, OptionFormat.Object);
            }

            var stringValue = opValue as string;
            if (stringValue != null)
            {
                var jsonString = stringValue;
                if (String.IsNullOrWhiteSpace(jsonString))
                {
                    return (T) getDefaultValue(optionID, OptionFormat.Object);
                }

                return JsonConvert.DeserializeObject<T>(Convert.ToString(jsonString), _serializerSettings);
            }

            // A non-string value, such as the AlertableDataRetentionPolicy default, is cast
            // directly, and a type mismatch throws InvalidCastException.
            return (T) opValue;
        }

        public async Task<string> GetOption_String(OptionIDEnum optionID)
        {
            // An option with no stored value and no specific default yields String.Empty here.
            return Convert.ToString(await getOption(optionID, OptionFormat.String));
        }

        public async Task<bool> GetOption_Bool(OptionIDEnum optionID)
        {
            // Parses the "True"/"False" strings written by UpdateOption(bool); without a value or
            // specific default the result is false.
            return Convert.ToBoolean(await getOption(optionID, OptionFormat.Bool));
        }

        public async Task<int> GetOption_Integer(OptionIDEnum optionID)
        {
            // Boxed int defaults pass through unchanged, while stored strings are parsed; without
            // a value or specific default the result is 0.
            return Convert.ToInt32(await getOption(optionID, OptionFormat.Int));
        }

        public async Task<DateTime> GetOption_DateTime(OptionIDEnum optionID)
        {
            // Stored strings are in the round-trip "o" form written by UpdateOption(DateTime); the
            // TimeOfDayToSendReports default is already a DateTime.
            return Convert.ToDateTime(await getOption(optionID, OptionFormat.DateTime));
        }

        public async Task<TimeSpan> GetOption_TimeSpan(OptionIDEnum optionID)
        {
            // The cast requires the cached value or default to be a string: a stored "g" string or
            // the Format default "08:00:00".
            return TimeSpan.Parse((string) await getOption(optionID, OptionFormat.TimeSpan));
        }

        public async Task<Image> GetOption_Image(OptionIDEnum optionID)
        {
            // With nothing stored this gets "" and so returns null.
            return convertBase64StringToImage(Convert.ToString(await getOption(optionID, OptionFormat.Image)));
        }

        /// <summary>
        /// Shared read path for all getters: reload if stale, then return the cached entry or a
        /// default.
        /// </summary>
        private async Task<object> getOption(OptionIDEnum optionID, OptionFormat optionFormat)
        {
            // Example: after a load at 10:00:00, reads until 10:05:00 use the cache, and the first
            // read after that reloads.
            if (_dateTimeProvider.Now > _lastTimeCached.AddSeconds(_cachePeriod))
            {
                await loadAndCachedOptions();
            }

            // Entries are never removed, so a key found here is still present when the indexer
            // reads it.
            if (!_cacheOptionValues.ContainsKey(optionID))
            {
                return getDefaultValue(optionID, optionFormat);
            }

            return _cacheOptionValues[optionID];
        }

        /// <summary>
        /// Repeats the staleness test, so a caller that arrives after another load has already
        /// updated _lastTimeCached skips a second repository read.
        /// </summary>
        private async Task loadAndCachedOptions()
        {
            if (_dateTimeProvider.Now > _lastTimeCached.AddSeconds(_cachePeriod))
            {
                foreach (var opValue in await _globalOptionsRepository.GetAllOptionValues())
                {
                    // The repository's integer id is cast to the enum, and an existing entry is
                    // overwritten.
                    _cacheOptionValues[(OptionIDEnum) opValue.OptionID] = opValue.OptionValue;
                }

                // The timestamp is set only after all values are copied, so if the repository call
                // throws, the next read tries the load again.
                _lastTimeCached = _dateTimeProvider.Now;
            }
        }

        /// <summary>
        /// Picks the fallback value when an option has no specific default.
        /// </summary>
        private enum OptionFormat
        {
            Int,
            Bool,
            DateTime,
            String,
            Image,
            TimeSpan,
            Object,
        }

        #endregion

        /// <summary>
        /// Uses the String format, so an option with no specific default yields String.Empty rather
        /// than null.
        /// </summary>
        public object GetDefaultOption(OptionIDEnum optionID)
        {
            return getDefaultValue(optionID, OptionFormat.String);
        }

        private object getDefaultValue(OptionIDEnum optionID, OptionFormat format)
        {
            switch (optionID)
            {
                case OptionIDEnum.DefaultMaxNumberOfPrincipalsInReport:
                case OptionIDEnum.MaxNumberOfPrincipalsInReport:
                    return 100;
                case OptionIDEnum.DefaultMaxNumberOfSiteCollectionsInReport:
                case OptionIDEnum.MaxNumberOfSiteCollectionsInReport:
                    return 100;
                case OptionIDEnum.DefaultMaxNumberOfRowsInReportUI: 
                case OptionIDEnum.MaxNumberOfRowsInReportUI:
                    return 200_000;
                case OptionIDEnum.DefaultMaxNumberOfAuditRowsInReportUI:
                case OptionIDEnum.MaxNumberOfAuditRowsInReportUI:
                    return 50_000;
                case OptionIDEnum.DefaultMaxNumberOfRowsInReportExport:
                case OptionIDEnum.MaxNumberOfRowsInReportExport:
                    return 500_000;
                case OptionIDEnum.UsePredefinedThrottlingLimits:
                    return true;
                case OptionIDEnum.MaxNumberOfRowsInReportExportPdf:
                    return 10_000;
                case OptionIDEnum.CurrencyCode:
                    return CurrencyCodeEnum.USD;
                case OptionIDEnum.UserInactivityDays:
                    return 30;
                case OptionIDEnum.LargeListsItemCountThreshold:
                    return 4000;
                case OptionIDEnum.TimeOfDayToSendReports:
                    // PersistedSystemJobService reads only the hour and minute of this value.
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
                case OptionIDEnum.AuditLogBlobDirectory:
                    return Path.Combine(AppProperties.LogFilesDirectory, "Audit_blob");
                case OptionIDEnum.AuditIndexLocation:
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
                case OptionIDEnum.PolicyIgnorePeriodInDays:
                    return 180;
                case OptionIDEnum.DefaultSlowSqlThreshold:
                    return 500;
                case OptionIDEnum.AuditLogDataRetentionConfiguration:
                    return new AlertableDataRetentionPolicy()
                    {
                        PeriodCount = 1,
                        Interval = TimeIntervalEnum.Month, 
                        IsActive = false
                    };
                case OptionIDEnum.AuditOperationSettings:
                    return "{}";
                case OptionIDEnum.VerboseLoggingEnabled:
                    return false;
                case OptionIDEnum.SqlCommandTimeout:
                    return 300;
                case OptionIDEnum.WebAppPort:
                    return 443;
                case OptionIDEnum.WebAppUseHttps:
                    return true;
                case OptionIDEnum.CrawlerDepth:
                    return 4;
                case OptionIDEnum.MaxConcurrentSharePointWorkersOffWorkingHours:
                    return 8;
                case OptionIDEnum.MaxConcurrentSharePointWorkersDuringWorkingHours:
                    return 4;
                case OptionIDEnum.MaxDataTransferSizeInBytes:
                    // 700 × 1,048,576 = 734,003,200 bytes, which fits in int.
                    return 700 * (int) Math.Pow(1024, 2); //700mb
                case OptionIDEnum.ApprovalsAndProvisioningInitialized:
                    return false;
                case OptionIDEnum.ValidAudiences:
                    // Builds a new list on each call, so callers never share one instance.
                    return new List<string>();
            }
            
            switch (format)
            {
                case OptionFormat.Int:
                    return 0;
                case OptionFormat.Bool:
                    return false;
                case OptionFormat.DateTime:
                    return DateTimeUtils.NeverValue;
                case OptionFormat.String:
                    return String.Empty;
                case OptionFormat.Image:
                    return "";
                case OptionFormat.TimeSpan:
                    // Returned as the string "08:00:00" so that GetOption_TimeSpan's string cast
                    // and parse succeed.
                    return (new TimeSpan(8, 0, 0)).ToString();
                case OptionFormat.Object:
                    return null;
                default:
                    return null;
            }
        }

        #region Update service methods

        /// <summary>
        /// Stores the value as JSON, which GetOption&lt;T&gt; later deserializes with the same
        /// settings.
        /// </summary>
        public async Task UpdateOption(OptionIDEnum optionID, object value)
        {
            await updateOption(optionID, JsonConvert.SerializeObject(value, _serializerSettings));
        }

        public async Task UpdateOption(OptionIDEnum optionID, string value)
        {
            await updateOption(optionID, value);
        }

        public async Task UpdateOption(OptionIDEnum optionID, bool value)
        {
            await updateOption(optionID, value.ToString());
        }

        public async Task UpdateOption(OptionIDEnum optionID, TimeSpan value)
        {
            // The "g" format gives text that TimeSpan.Parse in GetOption_TimeSpan reads back.
            await updateOption(optionID, value.ToString("g"));
        }

        public async Task UpdateOption(OptionIDEnum optionID, DateTime value)
        {
            // The "o" round-trip format keeps the full precision and the DateTimeKind information.
            await updateOption(optionID, value.ToString("o"));
        }

        public async Task UpdateOption(OptionIDEnum optionID, int value)
        {
            await updateOption(optionID, value.ToString());
        }

        public async Task UpdateOption(OptionIDEnum optionID, Image value)
        {
            // A null image is stored as "", which convertBase64StringToImage turns back into null.
            if (value == null)
            {
                await updateOption(optionID, "");
                return;
            }
            
            using (var ms = new MemoryStream())
            {
                // Saves in the image's own raw format, and the bytes are then stored as Base64.
                value.Save(ms, value.RawFormat);
                ms.Position = 0;
                await updateOption(optionID, Convert.ToBase64String(ms.ToArray()));
            }
        }

        /// <summary>
        /// Writes to the repository first, so if that call throws, the cache keeps its old value;
        /// _lastTimeCached is not touched.
        /// </summary>
        private async Task updateOption(OptionIDEnum optionID, string value)
        {
            await _globalOptionsRepository.UpdateOptionValue((int) optionID, value);
            _cacheOptionValues[optionID] = value;
        }

        /// <summary>
        /// Turns Base64 text back into an image; any failure, such as invalid Base64 or unreadable
        /// image data, is logged and gives null.
        /// </summary>
        private static Image convertBase64StringToImage(object image)
        {
            try
            {
                if ((string) image == "")
                {
                    return null;
                }

                // The stream is not disposed, because an Image made with FromStream needs its
                // stream to stay open while the image is in use.
                var ms = new MemoryStream();
                var bytes = Convert.FromBase64String((string) image);
                ms.Write(bytes, 0, bytes.Length);
                ms.Position = 0;
                return Image.FromStream(ms);
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, "", false);
                return null;
            }
        }

        public void ForceRefresh()
        {
            // Makes the next getOption reload from the repository; cached entries remain until
            // then and are only overwritten.
            _lastTimeCached = DateTime.MinValue;
        }

        #endregion
    }
}
