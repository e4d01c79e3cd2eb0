/*
 * Produces an alert's hash key by passing an input string to
 * CryptographyUtils.CalculateSha256Hash. Each subclass builds that string from the alert type,
 * scope and its own hash info, so subclasses decide only which identifiers go into it.
 */
using MivaVex.SecurityManager.Base.Enums.Alerts;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Alerts.Interfaces;

namespace MivaVex.SecurityManager.Business.Alerts.HashGenerator
{
    public abstract class AlertHashGeneratorBase<THashInfo> : IAlertHashGenerator where THashInfo : AlertHashInfo
    {
        protected THashInfo hashInfo { get; set; }
        protected AlertHashGeneratorBase(THashInfo info)
        {
            hashInfo = info;
        }

        public string GenerateHashKey(AlertTypeEnum alertType, AlertScopeEnum alertScope)
        {
            return CryptographyUtils.CalculateSha256Hash(generateHashInput(alertType, alertScope));
        }

        protected abstract string generateHashInput(AlertTypeEnum alertType, AlertScopeEnum alertScope);
    }
}
