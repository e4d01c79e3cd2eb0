/*
 * Chooses the display description for a SharePoint object from its object type, whether it is a
 * root web, and, for lists, its list template type.
 */
using MivaVex.SecurityManager.Base.Enums.SPO;
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Utilities
{
    public static class SharePointObjectUtilities
    {
        public static string GetObjectTypeDescription(bool isRootWeb, SharePointObjectTypeEnum? sharePointObjectType, SharePointListTemplateTypeEnum? listTemplateType)
        {
            // A Site flagged as root web is described as Web; a Site that is not a root web falls
            // to the last branch and gets the Site description.
            if (sharePointObjectType == SharePointObjectTypeEnum.Site && isRootWeb)
            {
                return SharePointObjectTypeEnum.Web.GetDescription();
            }
            else if (sharePointObjectType == SharePointObjectTypeEnum.List)
            {
                if (listTemplateType != null)
                {
                    // Generic and custom grid lists return the literal "List"; Events and Tasks
                    // use their own template description.
                    switch (listTemplateType)
                    {
                        case SharePointListTemplateTypeEnum.GenericList:
                        case SharePointListTemplateTypeEnum.CustomGridList:
                            return "List";

                        case SharePointListTemplateTypeEnum.Events:
                        case SharePointListTemplateTypeEnum.Tasks:
                            return listTemplateType.GetDescription();
                    }
                }

                // Any list whose template is null or not matched above is described as a document
                // library.
                return SharePointListTemplateTypeEnum.DocumentLibrary.GetDescription();
            }
            else
            {
                // A null object type yields an empty string.
                return sharePointObjectType?.GetDescription() ?? string.Empty;
            }
        }
    }
}
