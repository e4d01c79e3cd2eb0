/*
 * Holds a user overview row. It covers display name, email, department, licenses, OneDrive size,
 * location, created and deleted dates, roles, sign-in, the external flag, sync status, last login
 * and last OneDrive sync. Several values are derived on every read rather than stored: HasLicenses
 * from Licenses, IsAdministrator from Roles, SignInStatus from SignInEnabled, and UserSyncStatus
 * from IsCloudUser. IsCloudUser carries Newtonsoft's JsonIgnore, so under that serializer only the
 * derived sync text goes out, not the raw flag. HasLicenses and IsAdministrator use null rather
 * than false for the negative case, so a caller testing them must treat null as "no".
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Model.BaseModels.BasePrincipalViewModels;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;


namespace MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels
{
      [TypeScript]
      public class UserOverviewGridViewModel : BaseUserViewModel
      {
            [DrillColumnDefinition(LinkTargetTypeEnum.Blade, HeaderText = "Display Name", HasIcon = true, MinWidth = 200)]
            public override string Name { get; set; }
            
            [EmailColumnDefinition(IsVisibleByDefault = false, MinWidth = 250)]
            public override string Email { get; set; }
            
            [TypeScriptIsNullable]
            [ColumnDefinition(Width = 200)]
            public string Department { get; set; }
            
            [TypeScriptIsNullable]
            [ColumnDefinition(Width = 250, IsVisibleByDefault = false, MinWidth = 250)]
            public string Licenses { get; set; }

            /// <summary>
            /// Never false. Licenses "E3" has length 2, so the result is true. An empty string
            /// fails the comparison, and null fails it too, because the lifted comparison with null
            /// is false. Both give null.
            /// </summary>
            [TypeScriptIsNullable]
            public bool? HasLicenses => Licenses?.Length > 0 ? true : (bool?)null;
            
            [TypeScriptIsNullable]
            [MegaByteSizeColumnDefinition(HeaderText = "OneDrive Size", IsVisibleByDefault = false, MinWidth = 150)]
            public long? OneDriveSizeInMegaBytes { get; set; }

            [TypeScriptIsNullable]
            [ColumnChooserColumnDefinition(MinWidth =  170)]
            public string City { get; set; }

            [TypeScriptIsNullable]
            [ColumnChooserColumnDefinition(HeaderText = "State or Province", MinWidth = 170)]
            public string StateOrProvince { get; set; }
            
            [TypeScriptIsNullable]
            [ColumnChooserColumnDefinition(HeaderText = "Country or Region", MinWidth = 170)]
            public string CountryOrRegion { get; set; }
            
            [TypeScriptIsNullable]
            [DateColumnDefinition(IsVisibleByDefault = false, MinWidth = 170)]
            public DateTime? CreatedOn { get; set; }
            
            [TypeScriptIsNullable]
            [DateColumnDefinition(IsVisibleByDefault = false, MinWidth = 170)]
            public DateTime? DeletedOn { get; set; }

            [ColumnChooserColumnDefinition(MinWidth = 200)]
            public string Roles { get; set; }

            /// <summary>
            /// ?? binds tighter than ?:, so this reads (Roles?.Contains(...) ?? false) ? true :
            /// null. Contains is an ordinal, case-sensitive substring test. "Global Administrator,
            /// Reader" gives true, while "administrator" in lower case, or a null Roles, gives
            /// null.
            /// </summary>
            [TypeScriptIsNullable]
            public bool? IsAdministrator => Roles?.Contains("Administrator") ?? false ? true : (bool?)null;

            /// <summary>
            /// Three outcomes from SignInEnabled: null gives "", false gives "Blocked", and true
            /// gives "Allowed".
            /// </summary>
            [ColumnDefinition(HeaderText = "Sign-in", Width = 120, MinWidth = 120)]
            public string SignInStatus
            {
                  get
                  {
                        if (!SignInEnabled.HasValue)
                        {
                              return "";
                        }

                        if (!SignInEnabled.Value)
                        {
                              return "Blocked";
                        }

                        return "Allowed";
                  }
            }

            /// <summary>
            /// Overrides the base member to add TypeScriptIsNullable.
            /// </summary>
            [TypeScriptIsNullable]
            public override bool? SignInEnabled { get; set; }
            
            /// <summary>
            /// Overridden with both getter and setter, and shown as a fixed-width External column.
            /// </summary>
            [BoolColumnDefinition(HeaderText = "External", Width = 125, MinWidth = 125)]
            public override bool IsExternalUser { get; set; }

            /// <summary>
            /// Kept out of JSON output; its value reaches output only through UserSyncStatus.
            /// </summary>
            [JsonIgnore]
            public bool? IsCloudUser { get; set; }
            
            /// <summary>
            /// Three outcomes from IsCloudUser: null gives "", false gives "Federated", and true
            /// gives "Cloud".
            /// </summary>
            [ColumnChooserColumnDefinition(MinWidth = 150)]
            public string UserSyncStatus  
            {
                  get
                  {
                        if (!IsCloudUser.HasValue)
                        {
                              return "";
                        }

                        if (!IsCloudUser.Value)
                        {
                              return "Federated";
                        }
                        return "Cloud";
                  }
            }

            [TypeScriptIsNullable]
            [DateColumnDefinition(HeaderText = "Last Logged In", Width = 170, MinWidth = 170)]
            public DateTime? LastLoggedIn { get; set; }

            [TypeScriptIsNullable]
            [DateColumnDefinition(HeaderText = "OneDrive Client Synced", Width = 170, MinWidth = 170, IsVisibleByDefault = false)]
            public DateTime? LastOneDriveSynced { get; set; }
      }
}
