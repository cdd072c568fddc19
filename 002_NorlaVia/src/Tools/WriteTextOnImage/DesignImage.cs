/*
 * Sets up an image-design page from query parameters. On a first request, Initialize maps src to a
 * file on disk and takes the size from w and h or from the image itself. It then builds CSS that
 * centres the image in a fixed 535×400 scene, plus hidden fields that carry src, w and h into
 * later posts. FontFamilyDropDownList writes an option for each installed font and preselects
 * Tahoma.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Security.AntiXss;
using System.Drawing;
using System.Web.UI;
using WebUti;
using System.Drawing.Text;

namespace NorlaVia.Tools.WriteTextOnImage
{
	public class DesignImage : System.Web.UI.Page
	{
		public const int IMAGE_MAX_W = 535;
		public const int IMAGE_MAX_H = 400;

		protected string ImageSrc ;

		protected int    ImageWidth;
		protected int    ImageHeight;

		protected string DynamicCssText;
		protected string InputHiddenFields;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			if ( !this.Page.IsPostBack )
			{
				Initialize();
			}
		}
		protected
		void Initialize()
		{
			// 表激提交時不允許初始化操作
			if ( Request.Form.Count > 0 ) return;
			//-------------------------------------------------
			ImageSrc = Request.QueryString["src"];

			// MapPath receives the parameter decoded once more, while ImageSrc keeps the value as
			// read and is reused in the CSS and hidden fields below.
			string RealPath = Server.MapPath( Server.UrlDecode(ImageSrc) );

			if ( !File.Exists(RealPath) )
			{
				MessageUtil.Terminator("path is not exists:<br />" + HttpUtility.HtmlEncode(ImageSrc) + "<br />" + HttpUtility.HtmlEncode(RealPath));
			}

			// A w below 1 means no size was sent, so both dimensions are read from the file. A
			// positive w keeps the given h, even if h is 0.
			ImageWidth  = int.Parse(Request.QueryString["w"].Trim());
			ImageHeight = int.Parse(Request.QueryString["h"].Trim());
			// 圖片不具備大小信息
			if ( ImageWidth < 1 )
			{
				using ( Image img = Image.FromFile(RealPath) )
				{
					ImageWidth  = img.Width ;
					ImageHeight = img.Height;
					img.Dispose();
				}
			}

			// Centring example: a 300×200 image gets left 535/2-300/2 = 267-150 = 117px and top
			// 400/2-200/2 = 200-100 = 100px. Integer division truncates, and images larger than
			// the scene get negative offsets.
			DynamicCssText =
			"#sceneDiv{overflow:hidden;border:1px solid scrollbar;"
			+ "background:url(/ig/skin/bg/grid.gif) no-repeat;"
			+ "width:" + IMAGE_MAX_W + "px;"
			+ "height:" + IMAGE_MAX_H + "px;}"

			+ "#imageBox{position:absolute;border:1px solid scrollbar;"
			+ "background:url('" + AntiXssEncoder.CssEncode(ImageSrc) + "') no-repeat center;"

			+ "width:" + ImageWidth + "px;"
			+ "height:" + ImageHeight + "px;"

			+ "left:"+( IMAGE_MAX_W/2-ImageWidth/2 )+"px;"
			+ "top:"+( IMAGE_MAX_H/2-ImageHeight/2 )+"px;}" ;

			
			InputHiddenFields = 
			"<input type=\"hidden\" name=\"w\" id=\"w\" value=\"" + ImageWidth + "\" />"
			+ "<input type=\"hidden\" name=\"h\" id=\"h\" value=\"" + ImageHeight + "\" />"
			+ "<input type=\"hidden\" name=\"src\" id=\"src\" value=\"" + HttpUtility.HtmlAttributeEncode(ImageSrc) + "\" />";
		}

		protected
		void FontFamilyDropDownList()
		{
			string FontName = null;
			string SelectedString = null;

			InstalledFontCollection col = new InstalledFontCollection();
			
			foreach ( FontFamily ff in col.Families )
			{
				FontName = ff.Name;
				SelectedString = ( FontName == "Tahoma" ? " selected" : null );
				Response.Write( "<option" + SelectedString + ">" + ff.Name + "</option>" );
			}
		}	
	}
}
