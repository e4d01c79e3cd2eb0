using System;

namespace MivaVex.SecurityManager.Base.TableTypes
{
    /// <summary>
    /// Single-column row for passing a list of GUIDs.
    /// </summary>
    public class GuidValueType
    {
        public Guid Value { get; }

        public GuidValueType(Guid value)
        {
            Value = value;
        }
    }
}
