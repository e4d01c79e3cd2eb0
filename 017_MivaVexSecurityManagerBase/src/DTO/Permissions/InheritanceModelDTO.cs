using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Base.DTO.Permissions
{
    /// <summary>
    /// Breaks or restores permission inheritance on the listed items. IsBreak picks the direction,
    /// and InheritanceRecursiveRestore is only described for restore.
    /// </summary>
    [TypeScript]
    public class InheritanceModelDTO : BaseActionDTO
    {
        #region Properties

        /// <summary>
        /// Database Ids of items that should be changed
        /// </summary>
        public List<int> DatabaseIds { get; set; }

        /// <summary>
        /// If the operation is break, or restore
        /// </summary>
        public bool IsBreak { get; set; }

        /// <summary>
        /// Should sub objects inherit permissions from this object
        /// </summary>
        [TypeScriptIsNullable]
        public bool InheritanceRecursiveRestore { get; set; }

        /// <summary>
        /// Simple flag to signalise the backend logic that this is one drive object
        /// Added in order to extend permissions calculation to support one drive
        /// </summary>
        public bool IsOneDriveObject { get; set; }

        #endregion
    }
}
