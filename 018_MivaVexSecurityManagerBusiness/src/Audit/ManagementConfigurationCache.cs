/*
 * Loads audit configuration from embedded JSON resources into lookup dictionaries held by one
 * lazily created shared instance. The private constructor resolves the options service from the
 * Unity container, so RegisterUnityContainer must run before Instance is first read. Only the
 * operation settings are rebuilt later. RefreshOperationConfigurationDictionary re-reads the
 * operation resource, overlays per-operation Collect overrides stored as a JSON option (read only
 * on SaaS installations), then builds the placeholder set and the by-type grouping from the
 * result. UpdateOperationConfigurationScheme stores new overrides and then triggers that refresh.
 */
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.Audit.Enums;
using MivaVex.SecurityManager.Base.Audit.Model;
using MivaVex.SecurityManager.Business.Audit.Enum;
using MivaVex.SecurityManager.Business.Audit.Model;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Properties;
using MivaVex.SecurityManager.Business.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Unity;

namespace MivaVex.SecurityManager.Business.Audit
{
    /// <summary>
    /// Audit: Management Audit configuration options
    /// </summary>
    public class ManagementConfigurationCache
    {
        /// <summary>
        /// Private constructor to initialize and load necessary data. (Singleton class)
        /// </summary>
        private ManagementConfigurationCache()
        {
            _globalOptionsService = _unityContainer.Resolve<IGlobalOptionsService>();

            // Each resource list is keyed by name, or by report type for schemes; ToDictionary
            // throws on a duplicate key, so keys must be unique within each resource.
            var propSettings = (List<ManagementConfigurationPropSettings>)JsonConvert.DeserializeObject(Resources.ManagementConfigurationParameters, typeof(List<ManagementConfigurationPropSettings>));
            PropertyConfigurationDictionary = propSettings.ToDictionary(x => x.Name, x => x);

            var propSettingsNew = (List<ManagementConfigurationPropSettings>)JsonConvert.DeserializeObject(Resources.ManagementConfigurationParametersNew, typeof(List<ManagementConfigurationPropSettings>));
            PropertyConfigurationNewDictionary = propSettingsNew.ToDictionary(x => x.Name, x => x);

            var schemes = (List<ManagementConfigurationScheme>)JsonConvert.DeserializeObject(Resources.ManagementConfigurationSchemes, typeof(List<ManagementConfigurationScheme>));
            SchemeConfigurationDictionary = schemes.ToDictionary(x => x.ReportType, x => x);

            var UnwantedSchemes = (List<ManagementConfigurationOperation>)JsonConvert.DeserializeObject(Resources.ManagementConfigurationHiddenOperations, typeof(List<ManagementConfigurationOperation>));
            HiddenOperationConfigurationDictionary = UnwantedSchemes.ToDictionary(x => x.Name, x => x);

            RefreshOperationConfigurationDictionary();
        }

        /// <summary>
        /// Assigns new dictionaries instead of editing the old ones, so a reference taken earlier
        /// keeps the old values. The order matters: the placeholders and the grouping are built
        /// from OperationConfigurationDictionary, which must already hold the overridden Collect
        /// flags.
        /// </summary>
        public void RefreshOperationConfigurationDictionary()
        {
            var deserializedOperations = (List<ManagementConfigurationOperation>)JsonConvert.DeserializeObject(Resources.ManagementConfigurationOperations, typeof(List<ManagementConfigurationOperation>));

            OperationConfigurationDictionary = checkDifferencesInOperationsCollecting(deserializedOperations.ToDictionary(x => x.Name, x => x));

            DetailsPlaceholderParameters = extractDetailsPlaceholderParameters();

            OperationTypeConfigurationDictionary = OperationConfigurationDictionary.Values.GroupBy(x => x.OperationType).ToDictionary(x => x.Key, x => x.ToList());
        }

        private HashSet<string> extractDetailsPlaceholderParameters()
        {
            var dPlaceholderParameters = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // The lookbehind and lookahead keep the braces out of the match, and the lazy
            // quantifier stops at the first closing brace, so "{UserId} moved {Target}" yields
            // UserId and Target.
            string pattern = @"(?<=\{)(.*?)(?=\})";

            // Empty placeholders and the literal "-" are skipped; the set ignores case, so
            // {UserId} and {userid} are counted once.
            foreach (string placeholders in OperationConfigurationDictionary.Values.Where(x => !string.IsNullOrEmpty(x.DetailsPlaceHolder) && x.DetailsPlaceHolder != "-").Select(x => x.DetailsPlaceHolder))
            {
                MatchCollection matches = Regex.Matches(placeholders, pattern);

                if (matches.Count == 0)
                {
                    continue;
                }

                foreach (Match match in matches)
                {
                    dPlaceholderParameters.Add(match.Value);
                }
            }

            return dPlaceholderParameters;
        }

        /// <summary>
        /// Compares Operation.Collect settings from file with DB ones and overwrites them if they are different.
        /// </summary>
        /// <param name="deserializedOperations"></param>
        /// <returns></returns>
        private Dictionary<string, ManagementConfigurationOperation> checkDifferencesInOperationsCollecting(
            Dictionary<string, ManagementConfigurationOperation> deserializedOperations)
        {
            // Stored overrides map an operation name to its Collect flag. Names no longer in the
            // resource are ignored, and the matching deserialized objects are changed in place.
            var differences = getAuditOperationSettings();

            differences?.Keys?.ForEach(key =>
            {
                if (deserializedOperations.ContainsKey(key))
                {
                    deserializedOperations[key].Collect = differences[key];
                }
            });

            return deserializedOperations;
        }

        /// <summary>
        /// Merges data from parent schemes (if exists)
        /// </summary>
        /// <param name="reportType"></param>
        /// <returns></returns>
        public ManagementConfigurationScheme GetInheritedData(int reportType)
        {
            // Round-tripping through JSON gives an independent copy of the cached scheme; the
            // indexer throws KeyNotFoundException for an unknown reportType.
            var scheme = JsonConvert.DeserializeObject<ManagementConfigurationScheme>(JsonConvert.SerializeObject(SchemeConfigurationDictionary[reportType]));

            if (scheme == null)
            {
                return null;
            }

            foreach (int parentReportType in scheme.ParentIds)
            {
                // Recursion resolves the parent's own ancestors first. For example, scheme 3 with
                // parent 2, whose parent is 1, ends with its own entries, then those of 2, then
                // those of 1.
                var parentScheme = GetInheritedData(parentReportType);

                // AddRange changes only the copy of the cached scheme, so repeated calls start
                // from the original entries.
                scheme.Operations.AddRange(parentScheme.Operations);
                scheme.Parameters.AddRange(parentScheme.Parameters);
            }

            return scheme;
        }

        /// <summary>
        /// Creates PropertyDictionary for custom scheme.
        /// Custom scheme definition has to contain the same base schema reporttype as other scheme collection activities tables (AADAuditActivities, ExchangeMailBoxActivities...)
        /// </summary>
        /// <returns></returns>
        private List<ManagementConfigurationPropSettings> getBaseSchemeProperties()
        {
            // The base scheme is the first one enumerated without parent IDs. If there is none,
            // FirstOrDefault returns a default pair whose Key is 0, and only properties with that
            // report type are returned.
            int baseSchemeReportType = SchemeConfigurationDictionary.Where(x => x.Value.ParentIds.IsNullOrEmpty()).FirstOrDefault().Key;

            return PropertyConfigurationDictionary.Where(x => x.Value.ReportType == baseSchemeReportType).Select(x => x.Value).ToList();
        }

        public void UpdateOperationConfigurationScheme(Dictionary<string, bool> optionsToUpdate)
        {
            // Defaults come from the resource, not from the cached dictionary, so the comparison
            // is against unmodified Collect values. Every key in optionsToUpdate must exist there,
            // or the indexer throws.
            var deserializedOperations = JsonConvert.DeserializeObject<List<ManagementConfigurationOperation>>(Resources.ManagementConfigurationOperations)
               .ToDictionary(x => x.Name, x => x);

            var differences = getAuditOperationSettings();

            // Only deviations from the resource default are stored. Example: with default Collect
            // true, setting false adds name=false, and setting true later removes that entry. A
            // request that matches the current state changes nothing, and stored keys absent from
            // optionsToUpdate are kept.
            foreach (string key in optionsToUpdate.Keys)
            {
                bool isDifferenceInSettings = differences.ContainsKey(key);

                if (optionsToUpdate[key] != deserializedOperations[key].Collect && !isDifferenceInSettings)
                {
                    differences[key] = optionsToUpdate[key];
                }
                else if (optionsToUpdate[key] == deserializedOperations[key].Collect && isDifferenceInSettings)
                {
                    differences.Remove(key);
                }
            }

            setAuditOperationSettings(differences);

            // Instance is this same object, so the refresh rebuilds the dictionaries that every
            // caller reads.
            Instance.RefreshOperationConfigurationDictionary();
        }

        public bool IsCollectingExchangeActivities()
        {
            // Reads the current, override-applied flags, so the result can change after an update.
            return OperationConfigurationDictionary.Values.Any(x => x.Collect && x.OperationType == ManagementConfigurationOperationTypeEnum.Exchange);
        }

        private Dictionary<string, bool> getAuditOperationSettings()
        {
            // Outside SaaS installations no stored overrides are read, and the resource defaults
            // apply unchanged.
            if (!AppProperties.IsSaaSInstallation)
            {
                return new Dictionary<string, bool>();
            }

            // Blocks on the async option call. An empty value, or JSON that deserializes to null,
            // yields an empty map.
            var configurationValue = _globalOptionsService.GetOption_String(OptionIDEnum.AuditOperationSettings).GetAwaiter().GetResult();

            return string.IsNullOrEmpty(configurationValue) ? new Dictionary<string, bool>() : JsonConvert.DeserializeObject<Dictionary<string, bool>>(configurationValue) ?? new Dictionary<string, bool>();
        }

        private void setAuditOperationSettings(Dictionary<string, bool> auditOperationSettings)
        {
            _globalOptionsService.UpdateOption(OptionIDEnum.AuditOperationSettings, JsonConvert.SerializeObject(auditOperationSettings)).GetAwaiter().GetResult();
        }

        #region UNITY join

        public static void RegisterUnityContainer(IUnityContainer unityContainer)
        {
            _unityContainer = unityContainer;
        }

        /// <summary>
        /// Set by RegisterUnityContainer and read in the constructor.
        /// </summary>
        private static IUnityContainer _unityContainer;

        #endregion

        #region Singleton

        /// <summary>
        /// Lazy&lt;T&gt; in its default mode runs the constructor once, even when the first reads
        /// happen at the same time.
        /// </summary>
        private static readonly Lazy<ManagementConfigurationCache> _lazy = new Lazy<ManagementConfigurationCache>(() => new ManagementConfigurationCache());
        private readonly IGlobalOptionsService _globalOptionsService;

        public static ManagementConfigurationCache Instance => _lazy.Value;

        private List<ManagementConfigurationPropSettings> _baseSchemaProperties;
        /// <summary>
        /// Computed on first read and then kept. A refresh does not reset it, and its inputs are
        /// loaded only in the constructor.
        /// </summary>
        public List<ManagementConfigurationPropSettings> BaseSchemaProperties => _baseSchemaProperties ?? (_baseSchemaProperties = getBaseSchemeProperties());

        public Dictionary<string, ManagementConfigurationPropSettings> PropertyConfigurationDictionary;

        public Dictionary<string, ManagementConfigurationPropSettings> PropertyConfigurationNewDictionary;

        public Dictionary<int, ManagementConfigurationScheme> SchemeConfigurationDictionary;

        public Dictionary<string, ManagementConfigurationOperation> OperationConfigurationDictionary;
        /// <summary>
        /// Groups the current operations by type; a type with no operations has no key.
        /// </summary>
        public Dictionary<ManagementConfigurationOperationTypeEnum, List<ManagementConfigurationOperation>> OperationTypeConfigurationDictionary;

        public Dictionary<string, ManagementConfigurationOperation> HiddenOperationConfigurationDictionary;

        public HashSet<string> DetailsPlaceholderParameters;

        #endregion
    }
}
