/*
 * Creates email senders for a tenant, chosen by its Guid or numeric id; the concrete sender
 * optionally takes email settings to test.
 */
using System;
using MivaVex.SecurityManager.Base.DTO.Settings.Email;
using MivaVex.SecurityManager.Base.Email;

namespace MivaVex.SecurityManager.Business.Email
{
    public interface IEmailSenderFactory
    {
        IEmailSender CreateDatabaseEmailSender(Guid tenantGuid);

        IEmailSender CreateDatabaseEmailSender(int tenantId);

        IEmailSender CreateConcreteEmailSender(Guid tenantGuid, EmailSettingsDto testEmailSettings = default);
    }
}
