/*
 * Base class for link columns. Subclasses set the protected targetType, and Target exposes it as
 * that enum value's description text.
 */
using System;
namespace MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes
{
    using MivaVex.SecurityManager.Base.Enums;

    public abstract class AbstractTargetColumnDefinition : ColumnDefinition
    {
        protected LinkTargetTypeEnum targetType { get; set; }

        public string Target => this.targetType.GetDescription();

        protected AbstractTargetColumnDefinition()
        {
        }
    }
}
