/*
 * Marker attribute: CheckPaaSApplicationInitializedAttribute lets a marked action method run while
 * startup is still in progress.
 */
namespace MivaVex.SecurityManager.Application.ApiControllers.Attributes
{
  using System;

  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
  public class AllowWithoutInitializationAttribute : Attribute
  {
  }
}
