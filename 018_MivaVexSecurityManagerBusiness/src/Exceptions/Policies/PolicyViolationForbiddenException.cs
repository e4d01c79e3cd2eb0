using System.Net;
using MivaVex.SecurityManager.Base.Exceptions;

namespace MivaVex.SecurityManager.Business.Exceptions.Policies
{
    /// <summary>
    /// Occurs when the user does not have a task defined for the policy violation.
    /// </summary>
    public class PolicyViolationForbiddenException:ApiException{
        /// <summary>
        /// Reports HTTP 403 instead of the ApiException default.
        /// </summary>
        public override HttpStatusCode StatusCode => HttpStatusCode.Forbidden;

        /// <summary>
        /// Both the user name and the violation id are put into the message.
        /// </summary>
        public PolicyViolationForbiddenException(int policyViolationId,string userName) : base($@"User {userName} doesn't have a task defined for policy violation {policyViolationId}")
        {
            
        }
    }
}
