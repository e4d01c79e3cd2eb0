/*
 * List item read from JSON: identity, paths and URLs, dates, two custom fields and its role
 * assignments.
 */
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.SPO.Model.MivaVex.SecurityManager.Model.JSon
{
    public interface IDeserializedListItem
    {
        bool HasUniqueRoleAssignments { get; }
        string DisplayName { get; }
        /// <summary>
        /// FileSystemObjectType stays the raw integer from the JSON, not an enum.
        /// </summary>
        int FileSystemObjectType { get; }
        int ID { get; }
        string Title { get; }
        string FileRef { get; }
        string FileLeafRef { get; }
        string EncodedAbsUrl { get; }
        Guid UniqueId { get; }
        DateTime Created { get; }
        DateTime Modified { get; }



        string Field_TabName { get; }
        string Field_BaseName { get; }

        IEnumerable<IDeserializedRoleAssignment> RoleAssignments { get; }


    }
}
