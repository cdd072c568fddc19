using System;
using Default = PrilaRio.Module.Wizard.CitySelects;

namespace NorlaVia.Components
{
    /// <summary>
    /// Summary description for PageWriter.
    /// </summary>
    public class PageWriter
    {
        public static void BuildCitiesPage()
        {
            Default defaultObj = new Default();
            defaultObj.Action = "Build-Cities-FormHoemPage";
            defaultObj.Initialize();
		}

		public static void BuildCitiesPage(string buildMode)
		{
            Default defaultObj = new Default();
			defaultObj.Action = "Build-Cities-FormHoemPage";
            defaultObj.BuildMode = buildMode;
			defaultObj.Initialize();
        }
    }
}
