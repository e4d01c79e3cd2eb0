using System;

namespace MivaVex.SecurityManager.Business.Exceptions
{
    /// <summary>
    /// Raised when a report needs a global administrator and the current user is not one; report
    /// generation passes it on unchanged.
    /// </summary>
    public class NotGlobalAdministratorException : Exception
    {
    }
}
