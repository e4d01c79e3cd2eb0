/*
 * Wraps a SharePoint client-side content type so callers can read its ID, name, group, description
 * and parent. The constructor copies ID and Name at once and keeps the client object, web and
 * context; Description and Group are read from the wrapped object on each get, and Parent may cost
 * a server round trip. GetIncludeExpression lists the properties a load must request for these
 * reads to work on a content type and its parent.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using Microsoft.SharePoint.Client;

namespace MivaVex.SecurityManager.SPO.Model
{
    public class ClientContentType
    {
        /// <summary>
        /// Maps content type ID strings to display names; with the default comparer, lookups match
        /// whole keys exactly and are case-sensitive.
        /// </summary>
        public Dictionary<string, string> _builtInContentTypes = new Dictionary<string, string>() {
        {"0x","System"},
        {"0x01","Item"},
        {"0x0101","Document"},
        {"0x010101","XMLDocument"},
        {"0x010100629D00608F814DD6AC8A86903AEE72AA","ODCDocument"},
        {"0x010100B4CBD48E029A4AD8B62CB0E41868F2B0","UDCDocument"},
        {"0x010102","Picture"},
        {"0x010104","UntypedDocument"},
        {"0x010105","MasterPage"},
        {"0x010108","WikiDocument"},
        {"0x010107","DocumentWorkflowItem"},
        {"0x0102","Event"},
        {"0x0103","Issue"},
        {"0x0104","Announcement"},
        {"0x0105","Link"},
        {"0x0106","Contact"},
        {"0x0107","Message"},
        {"0x012002","Discussion"},
        {"0x0108","Task"},
        {"0x010801","WorkflowTask"},
        {"0x010802", "AdminTask"},
        {"0x0109","WorkflowHistory"},
        {"0x0110","BlogPost"},
        {"0x0111","BlogComment"},
        {"0x0120","Folder"},
        {"0x012001","RootOfList"},
        {"0x010A","Person"},
        {"0x010B", "SharePointGroup"},
        {"0x010C", "DomainGroup"},
        {"0x010109","BasicPage"},
        {"0x01010901","WebPartPage"},
        {"0x01010A","LinkToDocument"},
        {"0x0116","FarEastContact"},
        {"0x01010B","DublinCoreName"},
        {"0x01003A8AA7A4F53046158C5ABD98036A01D5","HealthRuleDefinition"},
        {"0x0100F95DB3A97E8046B58C6A54FB31F2BD46","HealthReport"},
        {"0x012004","SummaryTask"},
        {"0x0120D5","DocumentSet"},
        {"0x0102007DBDC1392EAF4EBBBF99E41D8922B264","Schedule"},
        {"0x0102004F51EFDEA49C49668EF9C6744C8CF87D","ResourceReservation"},
        {"0x01020072BB2A38F0DB49C3A96CF4FA85529956","ScheduleAndResourceReservation"},
        {"0x01000F389E14C9CE4CE486270B9D4713A5D6","GbwCirculationCTName"},
        {"0x01007CE30DD1206047728BAFD1C39A850120","GbwOfficialNoticeCTName"},
        {"0x0100807FBAC5EB8A4653B8D24775195B5463","CallTracking"},
        {"0x01004C9F4486FBF54864A7B0A33D02AD19B1","Resource"},
        {"0x0100CA13F2F8D61541B180952DFB25E3E8E4","ResourceGroup"},
        {"0x01009BE2AB5291BF4C1A986910BD278E4F18","Holiday"},
        {"0x0100C30DDA8EDB2E434EA22D793D9EE42058","Timecard"},
        {"0x0100A2CA87FF01B442AD93F37CD7DD0943EB","WhatsNew"},
        {"0x0100FBEEE6F0C500489B99CDA6BB16C398F7","Whereabouts"},
        {"0x010018F21907ED4E401CB4F14422ABC65304","IMEDictionaryItem"},
        {"0x010100734778F2B7DF462491FC91844AE431CF","XSLStyle"},
        {"0x010106","MasterPagePreview"},
        {"0x0101002039C03B61C64EC4A04F5361F3851068","DisplayTemplateJS"},
        };

        // Fields
        private ContentType _spContentType;
        /// <summary>
        /// Handed unchanged to every Parent wrapper, so a chain of parents shares one web.
        /// </summary>
        private ClientWeb _parentWeb;
        /// <summary>
        /// Used only by the Parent getter to load and execute, and passed on to each new parent
        /// wrapper.
        /// </summary>
        private readonly ClientContext _context;

        // Constructors
        public ClientContentType(ContentType contentType, ClientWeb parentWeb, ClientContext context)
        {
            // Id and Name must already be loaded on contentType because they are read here at
            // construction; GetIncludeExpression requests both.
            ID = contentType.Id.ToString();
            Name = contentType.Name;
            _spContentType = contentType;
            _parentWeb = parentWeb;
            _context = context;
        }

        // Properties
        public string ID { get; private set; }
        public string Name { get; private set; }

        public ClientContentType Parent
        {
            get
            {
                // Queries the server only when the parent is not yet instantiated, so an earlier
                // load that already fetched Parent saves the round trip.
                if (!_spContentType.IsObjectPropertyInstantiated("Parent"))
                {
                    // The include expressions load the parent's ID, name, group and description,
                    // plus those of its own parent, so the wrapper built below can be constructed
                    // and read.
                    _context.Load(_spContentType.Parent, GetIncludeExpression());
                    // Runs synchronously at low priority; a server error is not caught here and
                    // propagates from the getter.
                    _context.ExecuteQueryCustomMivaVex(SPDOC_REQUEST_PRIORITY.LowPriority);
                }
                // A fresh wrapper is built on every get; nothing is kept on this instance.
                return new ClientContentType(_spContentType.Parent, _parentWeb, _context);
            }
        }

        public ClientWeb ParentWeb
        {
            get { return _parentWeb; }
        }

        /// <summary>
        /// Read straight from the wrapped object, so Description must have been loaded beforehand,
        /// as GetIncludeExpression does.
        /// </summary>
        public string Description
        {
            get { return _spContentType.Description; }
        }

        public string Group
        {
            get { return _spContentType.Group; }
        }

        /// <summary>
        /// Returns false regardless of the wrapped content type, as IsFromContentTypeHub does too.
        /// </summary>
        public bool IsCustom
        {
            get { return false; }
        }
        public bool IsFromContentTypeHub
        {
            get { return false; }
        }

        // Methods
        public static Expression<Func<Microsoft.SharePoint.Client.ContentType, object>>[] GetIncludeExpression()
        {
            // Eight expressions are returned: Id, Name, Group and Description of the content type,
            // then the same four on its parent, which is what the constructor and Parent getter
            // rely on.
            List<Expression<Func<Microsoft.SharePoint.Client.ContentType, object>>> includeExpressions = new List<Expression<Func<Microsoft.SharePoint.Client.ContentType, object>>>();
            includeExpressions.Add(type => type.Id);
            includeExpressions.Add(type => type.Name);
            includeExpressions.Add(type => type.Group);
            includeExpressions.Add(type => type.Description);
            includeExpressions.Add(type => type.Parent.Id);
            includeExpressions.Add(type => type.Parent.Name);
            includeExpressions.Add(type => type.Parent.Group);
            includeExpressions.Add(type => type.Parent.Description);
            return includeExpressions.ToArray();
        }
    }
}
