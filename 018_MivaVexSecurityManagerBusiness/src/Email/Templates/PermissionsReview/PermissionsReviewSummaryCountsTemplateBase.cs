/*
 * Fills the summary-count placeholders of a permissions review email. A subclass supplies the
 * template text as a StringBuilder, plus the count data and the hide setting. templateToString
 * then replaces each count, a per-tile hide flag and a shared tile width in one chained pass.
 */
using System;
using System.Linq;
using System.Text;
using MivaVex.SecurityManager.Base.Email;

namespace MivaVex.SecurityManager.Business.Email.Templates.PermissionsReview
{
    public abstract class PermissionsReviewSummaryCountsTemplateBase : BaseEmailTemplate
    {
        protected abstract PermissionsReviewSummaryCountsTemplateData _data { get; }
        protected abstract bool _shouldHideTiles { get; }
        protected abstract StringBuilder templateToStringBuilder(IEmailTemplateProvider templateProvider);

        protected override string templateToString(IEmailTemplateProvider templateProvider)
        {
            var builder = templateToStringBuilder(templateProvider);

            return builder
                .Replace("{teamsCount}", _data.TeamsCount.ToString())
                .Replace("{groupsCount}", _data.GroupsCount.ToString())
                .Replace("{sitesCount}", _data.SitesCount.ToString())
                .Replace("{oneDriveCount}", _data.OneDrivesCount.ToString())
                .Replace("{hideTeams}", (_data.TeamsCount <= 0 && _shouldHideTiles).ToString())
                .Replace("{hideGroups}", (_data.GroupsCount <= 0 && _shouldHideTiles).ToString())
                .Replace("{hideSites}", (_data.SitesCount <= 0 && _shouldHideTiles).ToString())
                .Replace("{hideOneDrive}", (_data.OneDrivesCount <= 0 && _shouldHideTiles).ToString())
                .Replace("{summaryTileWidth}", getTileWidth(_data.TeamsCount, _data.GroupsCount, _data.SitesCount, _data.OneDrivesCount))
                .ToString();
        }

        private string getTileWidth(params int[] counts)
        {
            // With hiding off, the width splits over all four tiles (100/4 = 25%). With hiding on,
            // it splits only over nonzero counts, so 3,0,5,0 gives 100/2 = 50%.
            var width = !_shouldHideTiles ? Math.Round(100.0 / counts.Length, 0) : Math.Round(100.0 / counts.Count(x => x > 0), 0);


            // With hiding on and every count zero, 100.0/0 is positive infinity, which is written
            // as 0%.
            return !double.IsPositiveInfinity(width) ? $"{width}%" : "0%";
        }
    }

    public class PermissionsReviewSummaryCountsTemplateData
    {
        public int TeamsCount { get; set; }

        public int SitesCount { get; set; }

        public int GroupsCount { get; set; }

        public int OneDrivesCount { get; set; }
    }
}
