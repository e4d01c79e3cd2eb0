using Newtonsoft.Json;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Services.Contracts;
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Services.Implementations
{
    namespace MivaVex.SecurityManager.Business.Data
    {

        /// <summary>
        /// Caches every tenant's option values in one dictionary, reloaded from the repository at
        /// most once per cache period, and returns a format default when a tenant has no stored
        /// value.
        /// </summary>
        public class TenantOptionsService : ITenantOptionsService
        {

            private enum OptionFormat
            {
                Int,
                Bool,
                DateTime,
                String,
                Image,
                TimeSpan
            }

            private readonly ITenantOptionsRepository _tenantOptionsRepository;
            private readonly IDateTimeProvider _dateTimeProvider;

            private DateTime _lastTimeCached;

            /// <summary>
            /// Keyed by option and tenant; values are the stored strings, so typed getters convert
            /// on every read.
            /// </summary>
            private readonly ConcurrentDictionary<TenantOptionIdentifier, object> _cacheOptionValues = new ConcurrentDictionary<TenantOptionIdentifier, object>();
            /// <summary>
            /// Cache lifetime in seconds; 300 means a full reload at most every five minutes.
            /// </summary>
            private readonly int _cachePeriod = 300;

            /// <summary>
            /// Null properties are left out when serializing and ignored when deserializing object
            /// options.
            /// </summary>
            private readonly JsonSerializerSettings _serializerSettings = new JsonSerializerSettings {  NullValueHandling = NullValueHandling.Ignore};

            /// <summary>
            /// Tenant options service constructor
            /// </summary>
            /// <param name="tenantOptionsRepository"></param>
            /// <param name="dateTimeProvider"></param>
            public TenantOptionsService(ITenantOptionsRepository tenantOptionsRepository, IDateTimeProvider dateTimeProvider)
            {
                _tenantOptionsRepository = tenantOptionsRepository;
                _dateTimeProvider = dateTimeProvider;
            }

            /// <summary>
            /// Get object value that wasnt loaded yet
            /// if tenant has not set this option, then return default value
            /// </summary>
            /// <param name="optionID"></param>
            /// <param name="tenantID"></param>
            /// <returns></returns>
            public async Task<object> GetOption(TenantOptionIDEnum optionID, int tenantID)
            {
                return await getOption(optionID, tenantID);
            }


            /// <summary>
            /// Get object from tenant option, when tenant option has wrong format throws error
            /// </summary>
            /// <typeparam name="T"></typeparam>
            /// <param name="optionID"></param>
            /// <param name="tenantID"></param>
            /// <returns></returns>
            public async Task<T> GetOption<T>(TenantOptionIDEnum optionID, int tenantID) where T : class
            {
                object value = await getOption(optionID, tenantID);
                // The cast needs the cached value to be a string or null; a missing option yields
                // string.Empty from the default, so it takes this branch.
                if (string.IsNullOrWhiteSpace((string)value))
                {
                    // getDefaultValueForObjectType returns null for every option, so this gives
                    // null for an unset object option.
                    return (T)getDefaultValueForObjectType(optionID);
                }
                return JsonConvert.DeserializeObject<T>(Convert.ToString(value), _serializerSettings);
            }


            /// <summary>
            /// Get string value, if cache is too old, update cache
            /// </summary>
            /// <param name="optionID"></param>
            /// <param name="tenantID"></param>
            /// <returns></returns>
            public async Task<string> GetOption_String(TenantOptionIDEnum optionID, int tenantID)
            {
                return Convert.ToString(await getOption(optionID, tenantID));
            }

            /// <summary>
            /// Get Boolean value, if cache is too old, update cache
            /// </summary>
            /// <param name="optionID"></param>
            /// <param name="tenantID"></param>
            /// <returns></returns>
            public async Task<bool> GetOption_Bool(TenantOptionIDEnum optionID, int tenantID)
            {
                object value = await getOption(optionID, tenantID);
                return Convert.ToBoolean(string.Empty.Equals(value) ? getDefaultValue(optionID, OptionFormat.Bool) : value);
            }

            /// <summary>
            /// Get integer value, if cache is too old, update cache
            /// </summary>
            /// <param name="optionID"></param>
            /// <param name="tenantID"></param>
            /// <returns></returns>
            public async Task<int> GetOption_Integer(TenantOptionIDEnum optionID, int tenantID)
            {
                // A missing option yields string.Empty, which is replaced by the Int default
                // before conversion.
                object value = await getOption(optionID, tenantID);
                return Convert.ToInt32(string.Empty.Equals(value) ? getDefaultValue(optionID, OptionFormat.Int) : value);
            }

            /// <summary>
            /// Get datetime value, if cache is too old, update cache
            /// </summary>
            /// <param name="optionID"></param>
            /// <param name="tenantID"></param>
            /// <returns></returns>
            public async Task<DateTime> GetOption_DateTime(TenantOptionIDEnum optionID, int tenantID)
            {
                // A missing option yields string.Empty, which is replaced by the DateTime default.
                object value = await getOption(optionID, tenantID);
                return Convert.ToDateTime(string.Empty.Equals(value) ? getDefaultValue(optionID, OptionFormat.DateTime) : value);
            }

            /// <summary>
            /// Get timespan value, if cache is too old, update cache
            /// </summary>
            /// <param name="optionID"></param>
            /// <param name="tenantID"></param>
            /// <returns></returns>
            public async Task<TimeSpan> GetOption_TimeSpan(TenantOptionIDEnum optionID, int tenantID)
            {
                // The cast needs a string value; a missing option gives string.Empty, which is
                // replaced by the TimeSpan default.
                object value = await getOption(optionID, tenantID);
                return TimeSpan.Parse((string)(string.Empty.Equals(value) ? getDefaultValue(optionID, OptionFormat.TimeSpan) : value));
            }

            public async Task<Image> GetOption_Image(TenantOptionIDEnum optionID, int tenantID)
            {
                // An empty or undecodable stored value yields null rather than an exception.
                return convertBase64StringToImage(Convert.ToString(await getOption(optionID, tenantID))) ;
            }

            /// <summary>
            /// Returns object by tenant option, if cache is too old, update cache
            /// </summary>
            /// <param name="optionID"></param>
            /// <param name="tenantID"></param>
            /// <returns></returns>
            private async Task<object> getOption(TenantOptionIDEnum optionID,int tenantID)
            {
                //cache has expired, load new one
                if (_dateTimeProvider.Now > _lastTimeCached.AddSeconds(_cachePeriod))
                {
                    // The read checks expiry without a lock, so concurrent callers can all reach
                    // the reload; loadAndCachedOptions checks again.
                    await loadAndCachedOptions();
                }
                var tenantOptionIdentifier = new TenantOptionIdentifier(optionID, tenantID);
                //if tenant option value result is not returned because of any error
                //get default value for that option
                if (!_cacheOptionValues.ContainsKey(tenantOptionIdentifier))
                {
                    // Always asks for the String default, so a missing option reads as
                    // string.Empty whatever its real type, except LastSyncNotWorkingEmailSentTime.
                    return getDefaultValue(optionID, OptionFormat.String);
                }

                // The reload writes keys but never removes them, so an option deleted from the
                // store keeps its last cached value.
                return _cacheOptionValues[tenantOptionIdentifier];
            }

            /// <summary>
            /// Loads every tenant's options in one call and overwrites matching cache entries.
            /// </summary>
            private async Task loadAndCachedOptions()
            {
                //check again if cache is not expired, because multiple task is running from one place
                //each task can wait on the line above until cache was updated
                if (_dateTimeProvider.Now <= _lastTimeCached.AddSeconds(_cachePeriod))
                {
                    return;
                }
                var tenantOptionsValues = await _tenantOptionsRepository.GetAllTenantOptionValues();
                foreach (var optionValue in tenantOptionsValues)
                {
                    var tonantOptionIdentifier = new TenantOptionIdentifier((TenantOptionIDEnum)optionValue.TenantOptionID,optionValue.TenantID);
                    _cacheOptionValues[tonantOptionIdentifier] = optionValue.OptionValue;
                }

                // The timestamp is set only after the whole load succeeds, so a failed load leaves
                // the cache expired and the next read retries.
                _lastTimeCached = _dateTimeProvider.Now;
            }

            public object GetDefaultOption(TenantOptionIDEnum optionID)
            {
                return getDefaultValue(optionID, OptionFormat.String);
            }

            /// <summary>
            /// Based of format returns default user option value for all Options
            /// </summary>
            /// <param name="optionID"></param>
            /// <param name="format"></param>
            /// <returns></returns>
            private object getDefaultValue(TenantOptionIDEnum optionID, OptionFormat format)
            {

                // This option defaults to the "never" date whatever format is requested.
                if (optionID == TenantOptionIDEnum.LastSyncNotWorkingEmailSentTime)
                {
                    return DateTimeUtils.NeverValue;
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
                        return string.Empty;

                    case OptionFormat.Image:
                        return "";
                    case OptionFormat.TimeSpan:
                        // Eight hours, stored as text to match how TimeSpan values are saved.
                        return new TimeSpan(8, 0, 0).ToString();
                    default:
                        return null;
                }
            }

            private object getDefaultValueForObjectType(TenantOptionIDEnum optionID)
            {
                switch (optionID)
                {
                    default:
                        return null;
                }
            }

            public async Task UpdateOption(TenantOptionIDEnum optionID, int tenantID, object value)
            {
                // Object options are stored as JSON, which GetOption<T> deserializes.
                await updateOption(optionID, tenantID, JsonConvert.SerializeObject(value, _serializerSettings));
            }

            public async Task UpdateOption(TenantOptionIDEnum optionID, int tenantID, bool value)
            {
                await updateOption(optionID, tenantID, value.ToString());
            }

            public async Task UpdateOption(TenantOptionIDEnum optionID, int tenantID, TimeSpan value)
            {
                // The "g" format gives text that TimeSpan.Parse reads back.
                await updateOption(optionID, tenantID, value.ToString("g"));
            }

            public async Task UpdateOption(TenantOptionIDEnum optionID, int tenantID, DateTime value)
            {
                // Round-trip "o" format keeps the Kind and fractional seconds.
                await updateOption(optionID, tenantID, value.ToString("o"));
            }

            public async Task UpdateOption(TenantOptionIDEnum optionID, int tenantID, int value)
            {
                await updateOption(optionID, tenantID, value.ToString());
            }

            public async Task UpdateOption(TenantOptionIDEnum optionID, int tenantID, Image value)
            {
                // A null image is stored as an empty string, which reads back as null.
                if (value == null)
                {
                    await updateOption(optionID, tenantID, "");
                    return;
                }
                using (MemoryStream ms = new MemoryStream())
                {
                    // Saves in the image's original encoding so the bytes round-trip.
                    value.Save(ms, value.RawFormat);
                    ms.Position = 0;
                    await updateOption(optionID, tenantID, Convert.ToBase64String(ms.ToArray()));
                }
            }
            private async Task updateOption(TenantOptionIDEnum optionID, int tenantID, string value)
            {
                // The store is written first; the cache is updated only if that write does not
                // throw.
                await _tenantOptionsRepository.UpdateTenantOptionValue((int)optionID, tenantID, value);
                var key=new TenantOptionIdentifier(optionID, tenantID);
                // The cache holds the same string that was saved, so readers in this instance see
                // the change without waiting for a reload.
                _cacheOptionValues[key] = value;
            }

            private static Image convertBase64StringToImage( object image) {
                try
                {
                    // An empty string marks "no image".
                    if ((string)image == "")
                        return null;

                    // The stream is not disposed, because Image.FromStream needs the stream to
                    // stay open for the image's lifetime.
                    MemoryStream ms = new MemoryStream();
                    var bytes = Convert.FromBase64String((string)image);
                    ms.Write(bytes, 0, bytes.Length);
                    ms.Position = 0;
                    return Image.FromStream(ms);
                }
                catch (Exception ex)
                {

                    // Any decode failure is logged and returns null instead of throwing to the
                    // caller.
                    LogManager.WriteException(ex, "", false);
                    return null;
                }
            }

            /// <summary>
            /// Value key for the cache; two instances with the same option and tenant are equal and
            /// hash alike.
            /// </summary>
            private class TenantOptionIdentifier : IEquatable<TenantOptionIdentifier>
            {
                public TenantOptionIdentifier(TenantOptionIDEnum tenantOption, int tenantId)
                {
                    this.tenantOption = tenantOption;
                    this.tenantId = tenantId;
                }

                TenantOptionIDEnum tenantOption { get; }
                int tenantId { get; }

                public override bool Equals(object obj)
                {
                    return Equals(obj as TenantOptionIdentifier);
                }

                public bool Equals(TenantOptionIdentifier other)
                {
                    return other != null &&
                           tenantOption == other.tenantOption &&
                           tenantId == other.tenantId;
                }

                public override int GetHashCode()
                {
                    var hashCode = -1735057500;
                    // Combines both fields so the same tenant with different options hashes
                    // differently.
                    hashCode = hashCode * -1521134295 + tenantOption.GetHashCode();
                    hashCode = hashCode * -1521134295 + tenantId.GetHashCode();
                    return hashCode;
                }
            }


        }
    }

}
