/*
 * Holds the details of one access request as a plain settable data object: who asked for what, the
 * request status, its approver and a client object identity.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Model;



namespace MivaVex.SecurityManager.SPO.Model
{
    public class AccessRequestInfo
    {
        public string RequestId { get; set; }

        public string RequestedResource { set; get; }

        public string RequestedFor { set; get; }
       
        public DateTime? RequestDate { set; get; }
       
        public string RequestedForIdentifier { set; get; }
       
        public int RequestedForUserId { set; get; }
       
        public string RequestedResourceUrl { set; get; }
       
        public AccessRequestStatusEnum RequestStatus { set; get; }
       
        public List<string> ActionCommands { set; get; }
       
        public ClientObjectIdentity ObjectIdentity { set; get; }
       
        public string Approver { set; get; }

        public AccessRequestInfo()
        {
            // Each new instance starts with two commands in this order, decline then accept;
            // callers can add to the list or replace it through the setter.
            ActionCommands = new List<string>();

            string[] commands = { "decline-access-request", "accept-access-request" };

            ActionCommands.AddRange(commands);
        }

    }
}
