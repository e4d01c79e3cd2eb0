using System.Data;
using Dapper;

namespace MivaVex.Standard.Core.Extensions
{
    /// <summary>
    /// Hands custom parameters (such as table-valued ones) to Dapper without names, so a stored
    /// procedure receives them by position, in the order given.
    /// </summary>
    public class WrappedParameters<T> : SqlMapper.IDynamicParameters where T : SqlMapper.ICustomQueryParameter
    {
        private readonly T[] _parameters;

        public WrappedParameters(params T[] parameters)
        {
            _parameters = parameters;
        }

        public void AddParameters(IDbCommand command, SqlMapper.Identity identity)
        {
            foreach (T parameter in _parameters)
            {
                parameter.AddParameter(command, "");
            }
        }
    }
}
