/*
 * Holds one user's details as a grid row. It has name, username, sign-in status, department, job
 * title, email, creation date, manager, the users they manage, roles and last login, each
 * attribute giving an explicit Position. Status is derived from the nullable AccountEnabled.
 * Manager links through ManagerId, and ManagerTo holds UserBasicViewModel rows. DeletedOn and
 * IsDeleted carry no column attributes.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels
{
    [TypeScript]
    public class UserDetailsGridViewModel : BaseUserViewModel
    {
        [ColumnDefinition(HeaderText = "Display name", Position = 1)]
        public override string Name { get; set; }

        [ColumnDefinition(Position = 2)] 
        public override string Username { get; set; }

        [TypeScriptIsNullable] public bool? AccountEnabled { get; set; }

        [SignInStatusColumnDefinition(Position = 3)]
        public string Status
        {
            get
            {
                // Three outcomes: AccountEnabled null gives "", false gives "Sign-in blocked", and
                // true gives "Sign-in allowed". This wording is longer than the
                // "Blocked"/"Allowed" text the other user grids use.
                if (AccountEnabled.HasValue)
                {
                    if (!AccountEnabled.Value)
                    {
                        return "Sign-in blocked";
                    }

                    return "Sign-in allowed";
                }

                return "";
            }
        }
        
        [EmailColumnDefinition(Position = 6)] 
        public override string Email { get; set; }

        [ColumnDefinition(Position = 4)] 
        public string Department { get; set; }
        
        [ColumnDefinition(HeaderText = "Job title", Position = 5)]
        public string JobTitle { get; set; }

        [DateColumnDefinition(HeaderText = "Created On", Position = 7)]
        public DateTime? CreatedOn { get; set; }
        public DateTime? DeletedOn { get; set; }
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Refers to ManagerId through nameof, so renaming that property also updates this
        /// attribute argument.
        /// </summary>
        [DrillToLinkedColumnDefinition(nameof(ManagerId), entityType: EntityTypeEnum.User, linkTargetType: LinkTargetTypeEnum.Blade, Position = 9, HasIcon = false)]
        public string Manager { get; set; }
        
        public int? ManagerId { get; set; }
        
        /// <summary>
        /// Has no initializer, so it is null until a caller assigns a list.
        /// </summary>
        [DrillColumnDefinition(LinkTargetTypeEnum.Blade, HeaderText = "Manager to", Position = 10, HasIcon = false)]
        public List<UserBasicViewModel> ManagerTo { get; set; }
        
        [ColumnDefinition(Position = 7)] 
        public List<string> Roles { get; set; }
        
        [DateColumnDefinition(HeaderText = "Last Logged In", Position = 8)]
        [TypeScriptIsNullable]
        public DateTime? LastLoggedIn { get; set; }
    }
}
