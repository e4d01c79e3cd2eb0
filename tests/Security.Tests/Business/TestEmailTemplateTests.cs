/*
 * Checks TestEmailTemplate rendering through a fake provider that records the requested template
 * name and returns a small page with a HIDEIF comment block around the logo. With a logo the
 * markers are stripped and {logoUrl} is filled in; with an empty LogoUrl the whole block is
 * removed. A preview also carries a pointer-events:none style.
 */
using MivaVex.SecurityManager.Base.Email;
using MivaVex.SecurityManager.Business.Email.Templates;
using Xunit;

namespace Security.Tests.Business
{
    public class TestEmailTemplateTests
    {
        private class TemplateProvider : IEmailTemplateProvider
        {
            public string RequestedName { get; private set; }

            public string GetEmailTemplate(string templateName)
            {
                // The name is recorded so the test can check which template file the template asks
                // for.
                RequestedName = templateName;
                return "<html><head></head><body><!-- HIDEIF {hideLogo} --><img src=\"{logoUrl}\"/><!-- END HIDEIF -->Test</body></html>";
            }
        }

        [Fact]
        public void LogoIsFilledInWhenSet()
        {
            var provider = new TemplateProvider();

            string body = new TestEmailTemplate { LogoUrl = "https://logo.example/a.png" }.GenerateEmailContent(provider);

            Assert.Equal("TestEmailTemplate.html", provider.RequestedName);
            Assert.Equal("<html><head></head><body><img src=\"https://logo.example/a.png\"/>Test</body></html>", body);
        }

        [Fact]
        public void LogoSectionIsDroppedWhenNoLogo()
        {
            string body = new TestEmailTemplate { LogoUrl = "" }.GenerateEmailContent(new TemplateProvider());

            Assert.Equal("<html><head></head><body>Test</body></html>", body);
        }

        [Fact]
        public void PreviewDisablesLinks()
        {
            string preview = new TestEmailTemplate { LogoUrl = "x" }.PreviewTemplate(new TemplateProvider());

            Assert.Contains("pointer-events:none;", preview);
            // Since the head and body end unchanged, the preview's style is added before </head>.
            Assert.EndsWith("</head><body><img src=\"x\"/>Test</body></html>", preview);
        }
    }
}
