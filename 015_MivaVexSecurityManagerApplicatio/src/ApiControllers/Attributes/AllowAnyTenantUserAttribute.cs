/*
 * Marker attribute: DynamicPolicyActionFilter skips its base-permission check when an action or
 * its controller carries this.
 */
using System;

namespace MivaVex.SecurityManager.Application.ApiControllers.Attributes
{
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
  public sealed class AllowAnyTenantUserAttribute : Attribute
  {
  }
}
