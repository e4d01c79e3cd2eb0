/*
 * Renders the sync failure email, with a warning for auto-discover and one for user sync, each
 * shown only when that process is marked broken. The last successful time is added when one is
 * known. Visibility is driven by HIDEIF flags set here and applied by the base class.
 */
using System;
using System.Text;
using MivaVex.SecurityManager.Base.Email;

namespace MivaVex.SecurityManager.Business.Email.Templates
{
  public class SyncNotWorkingTemplate : BaseEmailTemplate
  {
    public SyncNotWorkingTemplate()
    {
    }

    public override string TemplateName
    {
      get { return "SyncNotWorking.html"; }
    }

    public bool IsAutoDiscoverBroken { get; set; }
    public bool IsUserSyncBroken { get; set; }

    public DateTime? LastSuccessfulAutoDiscoverTime { get; set; }

    public DateTime? LastSuccessfulUserSyncTime { get; set; }

    public string LinkToMivaVexSupport { get; set; }
    protected override string templateToString(IEmailTemplateProvider templateProvider)
    {
      StringBuilder test = GetTemplateTextFromFile(templateProvider);
      test = test.Replace("{hideAutoDiscoverBrokenWarning}", (!IsAutoDiscoverBroken).ToString());
      test = test.Replace("{hideUserSyncBrokenWarning}", (!IsUserSyncBroken).ToString());
      test = test.Replace("{linkToMivaVexSupport}", LinkToMivaVexSupport);

      // The last-time line shows only when the process is broken and a time exists; broken with no
      // time, for example, gives True and hides it.
      test = test.Replace("{hideAutoDiscoverLastTime}", (!IsAutoDiscoverBroken || !LastSuccessfulAutoDiscoverTime.HasValue).ToString());
      if (LastSuccessfulAutoDiscoverTime.HasValue)
        test = test.Replace("{lastSuccessfulAutoDiscoverTime}", LastSuccessfulAutoDiscoverTime.Value.ToLocalTime().ToString("o"));


      test = test.Replace("{hideUserSyncLastTime}", (!IsUserSyncBroken || !LastSuccessfulUserSyncTime.HasValue).ToString());
      if (LastSuccessfulUserSyncTime.HasValue)
        test = test.Replace("{lastSuccessfulUserSyncTime}", LastSuccessfulUserSyncTime.Value.ToLocalTime().ToString("o"));

      return test.ToString();
    }
  }
}
