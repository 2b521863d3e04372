using FenteVo.ExternalUserTexts;
using FenteVo.NanoEdit.Controls.AboutDialogs;
using FenteVo.NanoEdit.Shared;
using System;
using System.Reflection;

namespace FenteVo.NanoEdit.Shared
{
    public class AboutDialogExternalTexts : AboutDialog, IExternalTextsControl
    {
        public AboutDialogExternalTexts(Assembly assembly)
            : base(assembly)
        {
        }

        public void UpdateTexts(UserTextsXml userTexts)
        {
            // When assemblyAttributes is null, this call changes no caption.
            if (assemblyAttributes != null)
            {
                base.TextAbout = String.Format(userTexts.GetText("aboutTitle"), assemblyAttributes.AssemblyTitle);
                base.TextProductName = String.Format(userTexts.GetText("aboutProductName"), assemblyAttributes.AssemblyTitle);
                base.TextVersion = String.Format(userTexts.GetText("aboutVersion"), assemblyAttributes.AssemblyVersion, assemblyAttributes.AssemblyConfiguration);
                base.TextCopyRight = String.Format(userTexts.GetText("aboutCopyright"), assemblyAttributes.AssemblyCopyright);
                base.TextCompanyName = String.Format(userTexts.GetText("aboutCompanyName"), assemblyAttributes.AssemblyCompany);
                // The description goes through a bare "{0}" pattern rather than a user text, so it
                // is shown exactly as the assembly attribute holds it.
                base.TextProductDescription = String.Format("{0}", assemblyAttributes.AssemblyDescription);
                base.TextFenteVoLink = String.Format(userTexts.GetText("aboutFenteVoLink"), "www.fentevo.cz");
                // The button caption takes the user text as it is, with no format arguments.
                base.TextOkButton = userTexts.GetText("aboutOK");
            }
        }
    }
}
