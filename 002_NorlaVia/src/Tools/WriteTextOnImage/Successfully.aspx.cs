/*
 * Stamps user-chosen text onto an image that was already uploaded and saves the result as a new
 * file with a random name. Page_Load runs AppendWriteTextOnImage, which reads the text, font,
 * colour, position and box size from the posted form. It builds a FontStyle and a Brush from those
 * values and hands everything to WriteTextOnImage. That method loads the source image and draws
 * the text. For formats listed in IndexedPixelFormats it draws rotated text on a 32-bit copy; for
 * other formats it draws straight onto the image and saves it as JPEG. The protected fields then
 * carry the img markup, the file size and the dimensions back to the page.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing;
using System.IO;
using System.Text;
using System.Data;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using WebUti;


namespace NorlaVia.Tools.WriteTextOnImage
{
    public class Successfully : System.Web.UI.Page
    {
        public const int IMAGE_MAX_W = 535;//原图缩小后图片的最大宽度/高度，前台UI中的值受它限制。
        public const int IMAGE_MAX_H = 400;
        /// <summary>
        /// These defaults stay in place when the post has fewer than eight form fields, because
        /// AppendWriteTextOnImage returns before assigning them.
        /// </summary>
        protected int ImageWidth = 100;
        protected int ImageHeight = 100;
        protected int FontPositionX = 50;
        protected int FontPositionY = 50;
        /// <summary>
        /// Holds either the generated img tag or, after any exception, the full exception text.
        /// </summary>
        protected String ResultString;
        private String m_FontText;
        private String m_FontFamily;
        private String m_FontSize;
        private String m_ForeColor;
        private String m_Bold;
        private String m_Italic;
        private String m_Underline;

        protected String ImageAttributes;
        protected String OldImageSrc;
        protected String NewImageSrc;
        protected double ImageSize = 0;


        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                AppendWriteTextOnImage();
            }
            catch (Exception ex)
            {
                // Any exception thrown during processing, including parse failures, ends up as
                // text in ResultString instead of failing the request.
                this.ResultString = ex.ToString();
            }
        }

        protected void AppendWriteTextOnImage()
        {
            // Only the number of fields is checked. A field that is absent by name still gives
            // null, so Trim throws, and Page_Load catches that exception.
            if (Request.Form.Count < 8) { return; }
            this.m_FontText = Request.Form["textBox"].Trim();
            this.m_FontFamily = Request.Form["fontFamily"].Trim();
            this.m_ForeColor = Request.Form["foreColor"].Trim();
            this.m_FontSize = Request.Form["fontSize"].Trim();
            this.m_Bold = Request.Form["Bold"].Trim();
            this.m_Italic = Request.Form["Italic"].Trim();
            this.m_Underline = Request.Form["Underline"].Trim();

            this.OldImageSrc = Request.Form["src"].Trim();
            // Keeps the part after the last slash, e.g. "up/pics/photo.png" gives "photo.png".
            String strOldImageFileName = this.OldImageSrc.Substring(this.OldImageSrc.LastIndexOf("/") + 1);
            //生成的新图片文件名。
            String strNewImageFileName = Guid.NewGuid() + strOldImageFileName.Substring(strOldImageFileName.LastIndexOf("."));
            // The new name is a fresh GUID plus the original extension, so "photo.png" becomes
            // "ig/lanberen-" + guid + ".png" and each post writes its own file. A name without a
            // dot makes LastIndexOf return -1, and Substring then throws.
            this.NewImageSrc = "ig/lanberen-" + strNewImageFileName;

            // Position and box size arrive as integer strings. A non-numeric value throws
            // FormatException, which Page_Load reports.
            this.FontPositionX = int.Parse(Request.Form["x"].Trim());
            this.FontPositionY = int.Parse(Request.Form["y"].Trim());
            this.ImageWidth = int.Parse(Request.Form["w"].Trim());
            this.ImageHeight = int.Parse(Request.Form["h"].Trim());

            FontFamily fontFamily = new FontFamily(m_FontFamily);
            float fontSize = float.Parse(m_FontSize);
            FontStyle fontStyle = FontStyle.Regular;
            // Any non-empty value switches a flag on. Bold replaces Regular, and the later flags
            // are OR-ed in, so Bold plus Italic gives Bold|Italic.
            if (m_Bold != "")
            {
                fontStyle = FontStyle.Bold;
            }
            if (m_Italic != "")
            {
                fontStyle |= FontStyle.Italic;
            }
            if (m_Underline != "")
            {
                fontStyle |= FontStyle.Underline;
            }

            System.Drawing.Brush foreColor = null;
            System.Drawing.SolidBrush sbr = null;
            try
            {
                // Three colour forms are accepted: "#rrggbb" through ColorTranslator, "rgb(r,g,b)"
                // split on commas, or a Brushes property name such as "Red" looked up by
                // reflection.
                if (this.m_ForeColor.StartsWith("#"))
                {
                    sbr = new SolidBrush(ColorTranslator.FromHtml(this.m_ForeColor));
                    foreColor = sbr;
                }
                else if (this.m_ForeColor.ToLower().StartsWith("rgb("))
                {
                    // "rgb(255, 0, 10)" becomes ["255", " 0", " 10"]; int.Parse accepts the
                    // leading spaces.
                    String[] rgb = m_ForeColor.Replace("rgb(", "").Replace(")", "").Split(',');
                    int rr = int.Parse(rgb[0]);
                    int gg = int.Parse(rgb[1]);
                    int bb = int.Parse(rgb[2]);
                    sbr = new SolidBrush(System.Drawing.Color.FromArgb(rr, gg, bb));
                    foreColor = sbr;
                }
                else
                {
                    Type type = typeof(Brushes);
                    // An unknown name makes GetProperty return null, so GetValue throws
                    // NullReferenceException, which the catch below handles.
                    foreColor = (Brush)(type.GetProperty(this.m_ForeColor).GetValue(null, null));
                }
            }
            catch (NullReferenceException)
            {
                try
                {
                    // Retries the value as hex without its '#', e.g. "ff0000". If this also fails,
                    // the error text goes into ResultString and foreColor stays null for the
                    // drawing call.
                    sbr = new SolidBrush(ColorTranslator.FromHtml("#" + this.m_ForeColor));
                    foreColor = sbr;
                }
                catch (Exception ex)
                {
                    this.ResultString = ex.ToString();
                }
            }


            // Both relative paths are mapped against the current request's folder, so "ig/..."
            // resolves beside this page.
            String originalImagePath = Server.MapPath(OldImageSrc);
            String thumbnailPath = Server.MapPath(NewImageSrc);
            WriteTextOnImage(m_FontText, fontFamily, fontSize, fontStyle, foreColor, this.FontPositionX, this.FontPositionY, this.ImageWidth, this.ImageHeight, originalImagePath, thumbnailPath);

            FileInfo newFile = new FileInfo(thumbnailPath);
            // Size in KB rounded to two places, e.g. 52736 bytes / 1024 = 51.5.
            this.ImageSize = Math.Round(newFile.Length / 1024f, 2);

            this.ResultString = "<img id=\"img\" src=\"" + this.NewImageSrc + "\" onload=\"image_load(this);\" onclick=\"saveImageAs();\" alt=\"请在图片上点击右键，选择：图片另存为\" />";
            // The format is the text after the last dot of the new name. The dimensions reported
            // are the posted w and h.
            this.ImageAttributes = "图片格式：" + this.NewImageSrc.Substring(this.NewImageSrc.LastIndexOf(".") + 1) + "，大小 " + this.ImageSize + " KB，图片规格： " + this.ImageWidth + " x " + this.ImageHeight + " (单位：像素)";
        }

        //////////////////////以下是加载图片文字引用的方法////////////////////////////////
        /// <summary>
        /// 在图片上打文字
        /// </summary>
        /// <param name="text">要打印的文字</param>
        /// <param name="fontFamily">文字字体</param>
        /// <param name="fontSize">文字大小</param>
        /// <param name="fontStyle">粗体，斜体等格式</param>
        /// <param name="foreColor">文字颜色</param>
        /// <param name="x">文字输出顺时针横坐标位置</param>
        /// <param name="y">文字输出顺时针纵坐标位置</param>
        /// <param name="w">文字输出容器宽度</param>
        /// <param name="h">文字输出容器高度</param>
        /// <param name="originalImagePath">原图图片路径</param>
        /// <param name="thumbnailPath">缩略图路径</param>
        public void WriteTextOnImage(String text,
            FontFamily fontFamily, float fontSize, FontStyle fontStyle,
            Brush foreColor,
            float x, float y, float w, float h,
            String originalImagePath, String thumbnailPath)
        {
            // Declared outside the try so that the finally block can dispose them even when
            // loading, drawing or saving throws.
            System.Drawing.Image imgPhoto = null;
            Graphics g = null;
            EncoderParameters ep = null;
            try
            {
                //设定文字的属性
                Font font = new Font(fontFamily, fontSize, fontStyle, GraphicsUnit.Pixel);
                RectangleF drawRect = new RectangleF(x, y, w, h); //画笔刷矩形对象大小要大于画的文字，打印时才不会出现省略号。打印文字方向垂直
                StringFormat format = new StringFormat();
                format.LineAlignment = StringAlignment.Far;  //垂直打印文字：Mono 排不了 DirectionVertical，下面把画布转 90° 横排，文字靠 x 一侧

                //载入原图图片
                imgPhoto = System.Drawing.Image.FromFile(originalImagePath); //实际图片是上个控件上传处理的原图图片
                // Graphics.FromImage cannot draw on indexed-pixel images, so images in the listed
                // formats are first copied onto a 32bpp ARGB bitmap of the same size.
                if (IsPixelFormatIndexed(imgPhoto.PixelFormat)) //检验原图文件的格式，GIF图片转IMG会遇到问题
                {
                    Bitmap b = new Bitmap(imgPhoto.Width, imgPhoto.Height, PixelFormat.Format32bppArgb);
                    using (g = Graphics.FromImage(b))
                    {
                        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        g.SmoothingMode = SmoothingMode.HighQuality;
                        g.CompositingQuality = CompositingQuality.HighQuality;
                        g.DrawImage(imgPhoto, 0, 0, imgPhoto.Width, imgPhoto.Height);
                        // The origin moves to (x, y) and the axes turn 90° clockwise, so local (a,
                        // b) lands at screen (x - b, y + a). The rectangle (0, -w, h, w) therefore
                        // covers the screen box x..x+w, y..y+h, with text running downward. Far
                        // line alignment pushes the text to local y = 0, which is the box's x
                        // edge. For example, x=50, y=50, w=100, h=100 gives the box 50..150 on
                        // both axes.
                        g.TranslateTransform(x, y); g.RotateTransform(90);
                        g.DrawString(text, font, foreColor, new RectangleF(0, -w, h, w), format); //在原始图片上打印文字
                        // Saved in the source's RawFormat, so a GIF stays a GIF and matches the
                        // extension kept in the new name.
                        b.Save(thumbnailPath, imgPhoto.RawFormat);
                    }
                }
                else
                {
                    // Other formats get unrotated text inside drawRect and are always saved as
                    // JPEG at quality 100, whatever extension the new name carries.
                    ep = new EncoderParameters(1);
                    ep.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);
                    using (g = Graphics.FromImage(imgPhoto))
                    {
                        g.DrawString(text, font, foreColor, drawRect); //在原始图片上打印文字
                        imgPhoto.Save(thumbnailPath, WebUti.GraphicsUtil.GetEncoder(ImageFormat.Jpeg), ep);
                    }
                }
            }
            finally
            {
                // Runs on both success and failure, so the loaded image is released in every case.
                if (imgPhoto != null) { imgPhoto.Dispose(); }
                if (g != null) { g.Dispose(); }
            }
        }

        /// <summary>
        /// Maps a single style name, compared case-insensitively, to one FontStyle. Null, empty,
        /// unknown or combined names such as "bold,italic" all give Regular.
        /// </summary>
        public static FontStyle ParseFontStyle(string s)
        {
            if (string.IsNullOrEmpty(s))
                return FontStyle.Regular;

            switch (s.ToLower())
            {
                case "bold": return FontStyle.Bold;
                case "italic": return FontStyle.Italic;
                case "strikeout": return FontStyle.Strikeout;
                case "underline": return FontStyle.Underline;
                default: return FontStyle.Regular;
            }
        }

        /// <summary>
        /// Writes font metrics as text lines. Design units are converted to pixels as font.Size *
        /// units / EmHeight, so at size 16, 1024 units of a 2048 em give 8 pixels.
        /// </summary>
        public void FontTester()
        {
            String text = "enough space for one line of output";
            int ascent, descent, lineSpacing;
            float ascentPixel, descentPixel, lineSpacingPixel;
            Graphics graphics = null;


            // Create the font.
            FontFamily fontFamily = new FontFamily("Arial");
            Font font = new Font(
               fontFamily,
               16,
               FontStyle.Regular,
               GraphicsUnit.Pixel);

            PointF pointF = new PointF(10, 10);
            SolidBrush solidBrush = new SolidBrush(Color.Black);

            text = "font.Size returns " + font.Size + ".";
            graphics.DrawString(text, font, solidBrush, pointF);
            pointF.Y += font.Height;

            text = "fontFamily.GetEmHeight() returns "
               + fontFamily.GetEmHeight(FontStyle.Regular) + ".";
            graphics.DrawString(text, font, solidBrush, pointF);
            // Each line moves down by font.Height; this step skips one extra line as a gap.
            pointF.Y += 2 * font.Height;

            ascent = fontFamily.GetCellAscent(FontStyle.Regular);
            ascentPixel = font.Size * ascent /
               fontFamily.GetEmHeight(FontStyle.Regular);

            text = "The ascent is " + ascent + " design units, "
               + ascentPixel + " pixels.";
            graphics.DrawString(text, font, solidBrush, pointF);
            pointF.Y += font.Height;

            descent = fontFamily.GetCellDescent(FontStyle.Regular);
            descentPixel = font.Size * descent / fontFamily.GetEmHeight(FontStyle.Regular);

            text = "The descent is " + descent + " design units, "
               + descentPixel + " pixels.";
            graphics.DrawString(text, font, solidBrush, pointF);
            pointF.Y += font.Height;

            lineSpacing = fontFamily.GetLineSpacing(FontStyle.Regular);
            lineSpacingPixel = font.Size * lineSpacing /
               fontFamily.GetEmHeight(FontStyle.Regular);

            text = "The line spacing is " + lineSpacing + " design units, "
               + lineSpacingPixel + " pixels.";
            graphics.DrawString(text, font, solidBrush, pointF);
        }


        /// <summary>
        /// The list that decides whether the copy-and-rotate path is used. Matching is plain
        /// equality, so neither order nor repeated entries matter.
        /// </summary>
        private static PixelFormat[] IndexedPixelFormats = new PixelFormat[]
            {
                PixelFormat.Undefined, PixelFormat.Undefined,
                PixelFormat.Format16bppArgb1555, PixelFormat.Format1bppIndexed,
                PixelFormat.Format4bppIndexed, PixelFormat.Format8bppIndexed
            };

        /// <summary>
        /// Scans the list and returns true on the first equal entry.
        /// </summary>
        private static bool IsPixelFormatIndexed(PixelFormat imgPixelFormat)
        {
            foreach (PixelFormat pf in IndexedPixelFormats)
                if (pf.Equals(imgPixelFormat))
                    return true;
            return false;
        }

    }///~END OF Class : Successfully.aspx.cs
}
