/*
 * Builds a Lucene query string from a queryable-properties object by walking its public properties
 * through reflection. CreateLuceneQuery loops over the properties and getQueriesFromProperty
 * formats each one. Plain and nullable values go to handleStandardProperty, while the generic
 * wrappers MultiFieldQuery, QueryableCollection and QueryableRange go through
 * handleCustomPropertyType. A property is skipped when it is null, holds its type's default value,
 * or is not both stored and indexed in the shared management configuration cache. Each step
 * overwrites the instance fields that hold the current property, so nested filter objects are
 * built by separate instances flagged as sub-queries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using MivaVex.SecurityManager.Base.Audit.Model;
using MivaVex.SecurityManager.Business.Audit.Query.Enum;
using MivaVex.SecurityManager.Business.Audit.Query.Model;

namespace MivaVex.SecurityManager.Business.Audit.Query
{
    /// <summary>
    /// Objekat ce kao ulaz u metodu za pretragu imati jedan od navedenih QueryableProperties objekata.
    /// U okviru metode za pretragu, ovaj objekat ce biti izmapiran u Lucene Query
    /// Defaultno se prave exact query-ovi. Da bi se prebacio mod u wildcard potrebno je koristiti `WildcardEnabled` property.
    /// Da bi se radila negacija vrednosti potrebno je koristiti `NotOperator` property. `NotOperator` radi samo za vrednosti, ne i za ceo query: not (OrganizationId = "org_id" && {Field = "Value"}).
    /// U slucajevima gde je `ListQueryOperatorEnum` dostupan, moguce je koristiti `OR` i `AND` logicke operatore.
    /// </summary>
    public class QueryCreator<T> where T : BaseQueryableProperties
    {
        /// <summary>
        /// Property settings from the shared configuration cache, keyed by property or field name.
        /// validateProperty reads it to decide which fields may appear in the query.
        /// </summary>
        private readonly Dictionary<string, ManagementConfigurationPropSettings> _propertyConfigurationDictionary;
        /// <summary>
        /// Cursor state for the property being processed. Each loop step overwrites it, so the
        /// helper methods read it instead of taking parameters.
        /// </summary>
        private PropertyInfo _currentPropertyInfo;
        private Type _currentPropertyType;
        private Type _genericPropertyType;
        private object _currentPropertyValue;
        private string _propertyName;
        private T _schemeData;
        /// <summary>
        /// Set only on instances created by handleComplexQuery, so nested filters skip the
        /// OrganizationId and CreationTime check that the top-level query must pass.
        /// </summary>
        private bool _isSubQuery;
        
        public QueryCreator()
        {
            _propertyConfigurationDictionary = ManagementConfigurationCache.Instance.PropertyConfigurationDictionary;
        }

        /// <summary>
        /// Metoda koja pravi Lucene Query string na osnovu prosledjenog objekta.
        /// </summary>
        public string CreateLuceneQuery(T schemeData)
        {
            // Stored so the custom-type branches can pass the whole object to validateProperty.
            this._schemeData = schemeData;

            if (!_isSubQuery && !isQueryValid(schemeData))
            {
                throw new Exception("Invalid query. Make sure that you define OrganizationId and CreationTime properties.");
            }

            List<string> queries = new List<string>();
            // Uses the runtime type, so properties of a derived class passed as T or
            // BaseQueryableProperties are included.
            foreach (PropertyInfo property in schemeData.GetType().GetProperties())
            {
                this._currentPropertyInfo = property;
                string currentQuery = getQueriesFromProperty(property, schemeData);
                if (!String.IsNullOrEmpty(currentQuery))
                {
                    queries.Add(currentQuery);
                }
            }

            // Clauses are joined by a single space with no explicit operator between them. Null or
            // empty clauses were already dropped.
            return String.Join(" ", queries);
        }

        private bool isQueryValid(T queryProperties)
        {
            if (queryProperties.OrganizationId == Guid.Empty)
            {
                return false;
            }

            // A default (non-null) CreationTime still passes this check.
            if (queryProperties.CreationTime == null)
            {
                return false;
            }

            return true;
        }

        private string getQueriesFromProperty(PropertyInfo property, T schemaData)
        {
            _currentPropertyType = property.PropertyType;
            _currentPropertyValue = property.GetValue(schemaData);
            _propertyName = property.Name;

            // An unset property contributes nothing, so optional filters can be left null.
            if (_currentPropertyValue == null)
            {
                return String.Empty;
            }

            // Generic types other than Nullable<> are treated as the custom wrapper types.
            // Nullable values fall through to the standard path.
            if (_currentPropertyType.IsGenericType && Nullable.GetUnderlyingType(_currentPropertyType) == null)
            {
                _genericPropertyType = _currentPropertyType.GetGenericTypeDefinition();
                return handleCustomPropertyType();
            }
            else
            {
                if (!validateProperty(_propertyName, _currentPropertyValue))
                {
                    return String.Empty;
                }

                // Nullable is unwrapped so that, for example, a DateTime? is formatted as a UTC
                // timestamp rather than through ToString. A stored value of 5 gives a clause like
                // Name : "5".
                return _propertyName + " : " + handleStandardProperty(Nullable.GetUnderlyingType(_currentPropertyType) ?? _currentPropertyType, _currentPropertyValue);
            }
        }

        private string handleCustomPropertyType()
        {
            _propertyName = _currentPropertyInfo.Name;

            if (_genericPropertyType == typeof(MultiFieldQuery<>))
            {
                // This local shadows the field of the same name, so the field keeps the wrapper's
                // declared type.
                Type _currentPropertyType = _currentPropertyValue.GetType();
                PropertyInfo valueProperty = _currentPropertyType.GetProperty("Value");
                List<Object> fieldNames = ((IEnumerable)_currentPropertyType.GetProperty("FieldNameList").GetValue(_currentPropertyValue)).Cast<Object>().ToList();
                ListQueryOperatorEnum query = (ListQueryOperatorEnum)_currentPropertyType.GetProperty("Operator").GetValue(_currentPropertyValue);
                PropertyInfo wildcardProperty = _currentPropertyType.GetProperty("WildcardEnabled");
                PropertyInfo notOperatorProperty = _currentPropertyType.GetProperty("NotOperator");

                string currentPropertyValue = handleStandardProperty(valueProperty.PropertyType, valueProperty.GetValue(_currentPropertyValue), (bool)wildcardProperty.GetValue(_currentPropertyValue), (bool)notOperatorProperty.GetValue(_currentPropertyValue));
                if (String.IsNullOrEmpty(currentPropertyValue))
                {
                    return String.Empty;
                }

                List<string> multiFieldQueries = new List<string>();
                // Field names are checked only against the configuration, because the value passed
                // is a string, not a value type.
                fieldNames.Where(x => validateProperty(x.ToString(), currentPropertyValue)).ForEach(x =>
                {
                    multiFieldQueries.Add($" {x}:{currentPropertyValue} ");
                });

                // The operator name is the separator, and the spaces come from each entry. Fields
                // A and B with value x and operator OR give ( A:"x" OR B:"x" ).
                return $"({String.Join(query.ToString(), multiFieldQueries)})";
            }
            else if (_genericPropertyType == typeof(QueryableCollection<>))
            {
                // Only a list declared with exactly BaseQueryableProperties as its element type is
                // treated as nested filters. Any other element type is formatted as values.
                if (_currentPropertyValue.GetType().GetProperty("List").PropertyType.GetGenericArguments()[0] == typeof(BaseQueryableProperties))
                {
                    return handleComplexQuery();
                }

                // _schemeData is a reference type, so only the configuration check on the property
                // name applies here.
                if (!validateProperty(_propertyName, _schemeData))
                {
                    return String.Empty;
                }

                // The list is formatted once to test for an empty result and again to build the
                // returned clause.
                if (String.IsNullOrEmpty(handleCustomListProperty()))
                {
                    return String.Empty;
                }

                return _propertyName + " : " + handleCustomListProperty();

            }
            else
            {
                if (!validateProperty(_propertyName, _schemeData))
                {
                    return String.Empty;
                }

                string query = String.Empty;
                // QueryableRange is the only wrapper handled in this branch.
                if (_genericPropertyType == typeof(QueryableRange<>))
                {
                    query = handleCustomRangeProperty();
                }

                return _propertyName + " : " + query;
            }

        }

        private string handleComplexQuery()
        {
            Type genericType = _currentPropertyValue.GetType();
            List<BaseQueryableProperties> filterList = (genericType.GetProperty("List").GetValue(_currentPropertyValue) as IEnumerable)
                .Cast<BaseQueryableProperties>().ToList();
            if (filterList.Count == 0)
            {
                return String.Empty;
            }

            ListQueryOperatorEnum logicalOperator =
                (ListQueryOperatorEnum)genericType.GetProperty("Operator").GetValue(_currentPropertyValue);
            List<string> queries = new List<string>();
            foreach (BaseQueryableProperties filterItem in filterList)
            {
                // A fresh instance keeps its own cursor fields, so the recursion does not
                // overwrite this instance's current property.
                QueryCreator<BaseQueryableProperties> queryCreator = new QueryCreator<BaseQueryableProperties>();
                queryCreator._isSubQuery = true;
                queries.Add($"({queryCreator.CreateLuceneQuery(filterItem)})");
            }
            
            // Two filters joined with AND give ((clauses1) AND (clauses2)).
            return $"({String.Join($" {logicalOperator.ToString()} ", queries)})";
        }

        private string handleCustomListProperty()
        {
            Type genericType = _currentPropertyValue.GetType();
            PropertyInfo listProperty = genericType.GetProperty("List");
            List<Object> list = (listProperty?.GetValue(_currentPropertyValue) as IEnumerable)?.Cast<Object>().ToList();
            if (list == null || list.Count == 0)
            {
                return String.Empty;
            }

            PropertyInfo wildcardProperty = genericType.GetProperty("WildcardEnabled");
            PropertyInfo notOperatorProperty = genericType.GetProperty("NotOperator");
            PropertyInfo operatorProperty = genericType.GetProperty("Operator");
            // The same operator, wildcard flag and negation flag apply to every item in the list.
            ListQueryOperatorEnum logicalOperator = (ListQueryOperatorEnum)operatorProperty.GetValue(_currentPropertyValue);
            
            List<string> queries = new List<string>();
            foreach (Object item in list)
            {
                queries.Add(handleStandardProperty(item.GetType(), item, (bool)wildcardProperty.GetValue(_currentPropertyValue), (bool)notOperatorProperty.GetValue(_currentPropertyValue)));
            }

            // The element type comes from the declared List property, not from the runtime items.
            Type baseType = listProperty.PropertyType.GetGenericArguments()[0];

            if (baseType == typeof(string))
            {
                if (queries.Count == 0)
                {
                    return String.Empty;
                }

                return $"({String.Join($" {logicalOperator.ToString()} ", queries)})";
            }
            else if (baseType == typeof(int) || baseType == typeof(long))
            {
                // Each number becomes a single-value range. An item 5 formats as "5", which gives
                // ["5" TO "5"].
                return $"({String.Join($" {logicalOperator.ToString()} ", queries.Select(x => $"[{x} TO {x}]"))})";
            } 
            else
            {
                // Only string, int and long element types are accepted for value lists.
                throw new Exception($"Unsupported QueryableCollection type: {baseType}");
            }
        }

        private string handleCustomRangeProperty()
        {
            List<string> queries = new List<string>();

            // Each property of the range object becomes one bound, in the order reflection returns
            // them. An int range of 3 and 9 gives ["3" TO "9"].
            foreach (PropertyInfo property in _currentPropertyValue.GetType().GetProperties())
            {
                queries.Add(handleStandardProperty(property.PropertyType, property.GetValue(_currentPropertyValue)));
            }

            return $"[{String.Join(" TO ", queries)}]";
        }

        private string handleStandardProperty(Type propertyType, Object propertyValue, bool wildcardEnabled = false, bool notOperator = false)
        {
            // DateTime is tested first and returned as a UTC yyyyMMddHHmmss number, with no
            // quoting or escaping.
            if (propertyType == typeof(DateTime))
            {
                DateTime dateTime = (DateTime)propertyValue;
                dateTime = dateTime.ToUniversalTime();
                return dateTime.ToString("yyyyMMddHHmmss");
            }
            else if (propertyType == typeof(String))
            {
                return escapeValue(propertyValue as String, wildcardEnabled, notOperator);
            }
            else if (typeof(IEnumerable).IsAssignableFrom(propertyType)
                     || typeof(IEnumerable<>).IsAssignableFrom(propertyType))
            {
                List<Object> list = (propertyValue as IEnumerable)?.Cast<Object>().ToList();
                if (list == null || list.Count == 0)
                {
                    return String.Empty;
                }

                List<string> queries = new List<string>();
                foreach (Object item in list)
                {
                    queries.Add(handleStandardProperty(item.GetType(), item, wildcardEnabled, notOperator));
                }

                // Items in a plain enumerable are always ORed. A null or empty enumerable yields
                // an empty string.
                return $"({String.Join(" OR ", queries)})";
            }
            else
            {
                // Other types, such as numbers, Guids and enums, are formatted with ToString and
                // then escaped and quoted like strings.
                return escapeValue(propertyValue?.ToString(), wildcardEnabled, notOperator);
            }
        }

        private string escapeValue(string value, bool wildcardEnabled, bool notOperator)
        {
            // Null or empty input is returned unchanged, so callers test the result with
            // IsNullOrEmpty to drop the clause.
            if (String.IsNullOrEmpty(value))
            {
                return value;
            }
            
            HashSet<char> specialChars = new HashSet<char>
            {
                '+', '-', '!', '(', ')', '{', '}', '[', ']', '^', '"', '~', ':', '\\', '/'
            };
            // With wildcards disabled, * and ? are escaped as literal characters.
            if (!wildcardEnabled)
            {
                specialChars.AddRange(new[] { '*', '?' });
            }

            StringBuilder queryValue = new StringBuilder(value);

            for (int i = 0; i < queryValue.Length; i++)
            {
                if (specialChars.Contains(queryValue[i]))
                {
                    queryValue.Insert(i, '\\');
                    // This skips the character that was just shifted right. Without it, the loop
                    // would find that character at i + 1 again and keep inserting backslashes. For
                    // example, a:b becomes a\:b.
                    i++;
                }
            }
            
            string strValue = queryValue.ToString();
            
            // The value stays unquoted when wildcards are enabled and it contains '*' or '?'.
            // Any other value is wrapped in double quotes as an exact phrase.
            if (!wildcardEnabled
                || (!value.Contains('*') && !value.Contains('?')))
            {
                strValue = $"\"{strValue}\"";
            }

            // The minus prefix negates only this value. With NotOperator set, x becomes -"x".
            if (notOperator)
            {
                strValue = $"-{strValue}";
            }
            
            return strValue;
        }

        private bool validateProperty(string propertyName, object value)
        {
            if (!_propertyConfigurationDictionary.ContainsKey(propertyName))
            {
                return false;
            }

            ManagementConfigurationPropSettings propertyConfiguration = _propertyConfigurationDictionary[propertyName];
            // Both conditions must hold: a field that is not stored, or has Index 0, is never
            // queried.
            if (!propertyConfiguration.Store || propertyConfiguration.Index == 0)
            {
                return false;
            }

            // Value types equal to their default, such as 0, false, Guid.Empty or an enum's zero
            // value, count as unset and are excluded. A boxed nullable reports its underlying type
            // here.
            var type = value.GetType();
            if (type.IsValueType)
            {
                Object defaultValue = Activator.CreateInstance(type);
                if (value.Equals(defaultValue))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
