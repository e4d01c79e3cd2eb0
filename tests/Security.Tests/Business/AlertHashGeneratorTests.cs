/*
 * Checks that alert hash keys behave as alert identities. Two generators built from the same ids
 * and alert type give the same key. Changing the second id, or switching from a site generator to
 * a user generator, gives a different key.
 */
using MivaVex.SecurityManager.Base.Enums.Alerts;
using MivaVex.SecurityManager.Business.Alerts.HashGenerator.Implementations;
using Xunit;

namespace Security.Tests.Business
{
    public class AlertHashGeneratorTests
    {
        [Fact]
        public void GenerateHashKey_IsEqualForEqualAlertsAndDiffersForAnotherSite()
        {
            var alertType = AlertTypeEnum.SiteAdminChanges;

            var first = new SiteAlertHashGenerator(new SiteAlertHashInfo(1, 2)).GenerateHashKey(alertType, AlertScopeEnum.Site);
            var same = new SiteAlertHashGenerator(new SiteAlertHashInfo(1, 2)).GenerateHashKey(alertType, AlertScopeEnum.Site);
            // Only the second id differs from the first generator (2 against 3), so the inequality
            // below shows that this id takes part in the key.
            var otherSite = new SiteAlertHashGenerator(new SiteAlertHashInfo(1, 3)).GenerateHashKey(alertType, AlertScopeEnum.Site);

            Assert.Equal(first, same);
            Assert.NotEqual(first, otherSite);
        }

        [Fact]
        public void GenerateHashKey_DiffersBetweenKindsWithTheSameIds()
        {
            var alertType = AlertTypeEnum.SiteAdminChanges;

            // The user and site generators get identical ids, type and scope, so any difference in
            // the key comes from the generator kind alone.
            var user = new UsersHashGenerator(new UserAlertHashInfo(1, 2)).GenerateHashKey(alertType, AlertScopeEnum.Site);
            var site = new SiteAlertHashGenerator(new SiteAlertHashInfo(1, 2)).GenerateHashKey(alertType, AlertScopeEnum.Site);

            Assert.NotEqual(user, site);
        }
    }
}
