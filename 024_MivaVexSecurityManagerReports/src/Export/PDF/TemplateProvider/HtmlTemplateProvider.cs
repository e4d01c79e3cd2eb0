/*
 * Builds the export HTML by filling placeholders in template.html with the header, the content,
 * the SVG icon definitions and the stylesheet. All three files are read from
 * Export/PDF/HtmlTemplate under the host bin folder on every call.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Text;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business;

namespace MivaVex.SecurityManager.Reports.Export.PDF.TemplateProvider
{
	public class HtmlTemplateProvider : ITemplateProvider
	{
		#region ITemplateProviderImplementation

		public string ApplyTemplate(string header, string content)
		{
			// When the template is missing or unreadable, getTemplate returns null, the builder
			// starts empty and the method returns an empty string.
			var template = new StringBuilder(getTemplate());
			template.Replace("[HEADER]", header);
			template.Replace("[CONTENT]", content);
			// These two reads have no try/catch, so a missing icon or CSS file throws, whereas a
			// missing template does not.
			template.Replace("[ICONS]", File.ReadAllText(Path.Combine(templateFolderLoaction, "symbol-defs.svg")));
			template.Replace("[STYLE]", File.ReadAllText(Path.Combine(templateFolderLoaction, "template.css")));
			// The [HEAD] placeholder is cleared so the marker does not appear in the output.
			template.Replace("[HEAD]", "");

			return template.ToString();
		}

		private string getTemplate()
		{
			string result = null;
			try
			{
				if (File.Exists(this.templateFileLocation))
				{
					result = File.ReadAllText(this.templateFileLocation);
				}
			}
			catch (Exception e)
			{
				LogManager.WriteException(e, "Error while reading export template", false);
			}

			return result;
		}
		private string templateFileLocation => Path.Combine(templateFolderLoaction, "template.html");
		private string templateFolderLoaction => Path.Combine(AppProperties.HostBinFolder, "Export", "PDF", "HtmlTemplate");

		#endregion
	}
}
