/*
 * Builds the cities page. Each overload creates a CitySelects and sets its Action to
 * "Build-Cities-FormHoemPage". The second overload also passes BuildMode on. Initialize is called
 * last in both, so it sees every setting made before it.
 */
using System;
using PrilaRio.Module.Wizard;

namespace NorlaVia.Components
{
    /// <summary>
    /// Summary description for PageWriter.
    /// </summary>
    public class PageWriter
    {
        public static void BuildCitiesPage()
        {
            CitySelects citySelects = new CitySelects();
            citySelects.Action = "Build-Cities-FormHoemPage";
            citySelects.Initialize();
		}

		public static void BuildCitiesPage(string buildMode)
		{
            CitySelects citySelects = new CitySelects();
			citySelects.Action = "Build-Cities-FormHoemPage";
            citySelects.BuildMode = buildMode;
			citySelects.Initialize();
        }
    }
}
