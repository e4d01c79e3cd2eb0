/*
 * Declares OnlyGAPolicyAttribute, an action filter attribute with no members of its own. Applying
 * it adds only the default ActionFilterAttribute behaviour, whose virtual hooks leave requests and
 * responses unchanged.
 */
using System.Web.Http;
using System.Web.Http.Filters;
using System.Net.Http;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Exceptions;
using MivaVex.SecurityManager.Business.FeatureUsage;
using System.Web.Http.Results;
using System.Web.Http.Controllers;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using System.Security.Principal;
using MivaVex.SecurityManager.Base.DTO.RbsConfiguration;
using MediatR;
using System.Security.Claims;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Base.DTO.AuthPolicies;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Exceptions;
using System.Security.Authentication;

namespace MivaVex.SecurityManager.Application.ApiControllers.Attributes
{
    public class OnlyGAPolicyAttribute : ActionFilterAttribute
    {
    }
}
