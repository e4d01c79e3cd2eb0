// Stand-in for Microsoft.Graph.Core 2.x (not served here; the README names it): the request
// builder bases of Microsoft.Graph 4 (plain, OData function and OData action builders) and the
// helper that turns a select/expand expression into member names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;

namespace Microsoft.Graph
{
    public interface IBaseRequestBuilder
    {
        IBaseClient Client { get; }

        string RequestUrl { get; }

        string AppendSegmentToRequestUrl(string urlSegment);
    }

    public class BaseRequestBuilder : IBaseRequestBuilder
    {
        public BaseRequestBuilder(string requestUrl, IBaseClient client)
        {
            Client = client;
            RequestUrl = requestUrl;
        }

        public IBaseClient Client { get; }

        public string RequestUrl { get; internal set; }

        public string AppendSegmentToRequestUrl(string urlSegment)
        {
            return RequestUrl + "/" + urlSegment;
        }
    }

    /// <summary>
    /// Builds a request for an OData function: the parameters are written into the URL, as in
    /// getOffice365ActiveUserDetail(period='D7').
    /// </summary>
    public abstract class BaseFunctionMethodRequestBuilder<T> : BaseRequestBuilder where T : IBaseRequest
    {
        private readonly List<string> _parameters = new List<string>();

        protected BaseFunctionMethodRequestBuilder(string requestUrl, IBaseClient client) : base(requestUrl, client)
        {
        }

        protected abstract T CreateRequest(string functionUrl, IEnumerable<Option> options);

        public T Request(IEnumerable<Option> options = null)
        {
            return CreateRequest(RequestUrl, options);
        }

        protected void SetParameter(string parameterName, object parameterValue, bool isNullable)
        {
            if (parameterValue == null && !isNullable)
                throw RequiredParameter(parameterName);
            _parameters.Add(parameterName + "=" + FormatParameter(parameterValue));
        }

        protected void SetFunctionParameters()
        {
            RequestUrl = RequestUrl + "(" + string.Join(",", _parameters) + ")";
        }

        private static string FormatParameter(object value)
        {
            switch (value)
            {
                case null:
                    return "null";
                case string text:
                    return "'" + text.Replace("'", "''") + "'";
                case bool flag:
                    return flag ? "true" : "false";
                case DateTimeOffset dateTimeOffset:
                    return dateTimeOffset.ToString("o", CultureInfo.InvariantCulture);
                case DateTime dateTime:
                    return dateTime.ToString("o", CultureInfo.InvariantCulture);
                case Enum enumValue:
                    string name = enumValue.ToString();
                    return "'" + char.ToLowerInvariant(name[0]) + name.Substring(1) + "'";
                case IFormattable formattable:
                    return formattable.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return "'" + value + "'";
            }
        }

        internal static ServiceException RequiredParameter(string parameterName)
        {
            return new ServiceException(new Error
            {
                Code = "invalidRequest",
                Message = parameterName + " is a required parameter for this method request."
            });
        }
    }

    /// <summary>Builds a request for an OData action: the parameters go into the request body.</summary>
    public abstract class BaseActionMethodRequestBuilder<T> : BaseRequestBuilder where T : IBaseRequest
    {
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

        protected BaseActionMethodRequestBuilder(string requestUrl, IBaseClient client) : base(requestUrl, client)
        {
        }

        protected abstract T CreateRequest(string functionUrl, IEnumerable<Option> options);

        public T Request(IEnumerable<Option> options = null)
        {
            return CreateRequest(RequestUrl, options);
        }

        protected void SetParameter<TParam>(string parameterName, TParam parameterValue, bool isNullable)
        {
            if (parameterValue == null && !isNullable)
                throw BaseFunctionMethodRequestBuilder<T>.RequiredParameter(parameterName);
            _parameters[parameterName] = parameterValue;
        }

        protected bool HasParameter(string parameterName)
        {
            return _parameters.ContainsKey(parameterName);
        }

        protected TParam GetParameter<TParam>(string parameterName)
        {
            return _parameters.TryGetValue(parameterName, out object value) ? (TParam)value : default(TParam);
        }
    }

    public static class ExpressionExtractHelper
    {
        /// <summary>
        /// Returns the lower-camel-cased member names that the expression selects, comma-separated
        /// (x => x.Id gives "id"; x => new { x.Id, x.DisplayName } gives "id,displayName"), or null
        /// with the reason in error when it selects anything else.
        /// </summary>
        public static string ExtractMembers<T>(Expression<Func<T, object>> expression, out string error)
        {
            error = null;
            Expression body = expression.Body;
            if (body.NodeType == ExpressionType.Convert)
                body = ((UnaryExpression)body).Operand;

            IEnumerable<Expression> members = body is NewExpression newExpression
                ? newExpression.Arguments
                : (IEnumerable<Expression>)new[] { body };

            var names = new List<string>();
            foreach (Expression member in members)
            {
                if (!(member is MemberExpression memberExpression) || memberExpression.Expression != expression.Parameters[0])
                {
                    error = "Anonymous type in lambda expression may only be initialized with direct members of type " + typeof(T).Name;
                    return null;
                }

                string name = memberExpression.Member.Name;
                names.Add(char.ToLowerInvariant(name[0]) + name.Substring(1));
            }

            return string.Join(",", names);
        }
    }
}
