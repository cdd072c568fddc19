/*
 * Handles an image posted back to the page. It checks that a file was sent, that its declared
 * content type is an image and that it is at most 512 KB. It then decodes the image, shrinks it to
 * fit the size limits held on Successfully, and saves the result as a JPEG under ig/ with a GUID
 * name. Results go into UploadNotifyJavaScript as a p.asyncCompleted call: the first argument is a
 * designImage.aspx link with the saved path and new size, or empty on failure, and the second is a
 * message.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text.RegularExpressions;

namespace NorlaVia.Tools.WriteTextOnImage
{
    public class UploadImage : System.Web.UI.Page
    {
        #region 公开静态字段
        public const string InvalidImageFileFormat = "图片格式错误，请上传后缀为 jpg 或 gif 或 png 或 bmp 的图片格式。";
        public const string PleaseSpecifyFile = "上传格式错误，请导入一个后缀为 jpg 或 gif 或 png 或 bmp 格式的图片。";
        /// <summary>
        /// {0} takes the result link, which is empty on failure, and {1} takes a message; both are
        /// inserted as they are, inside single quotes.
        /// </summary>
        private const string SCRIPT_TEMPLATE = "p.asyncCompleted('{0}','{1}');";
        #endregion

        protected System.Web.UI.HtmlControls.HtmlForm uploadForm;
        protected System.Web.UI.HtmlControls.HtmlInputFile uploadFile;

        #region 页面后台代码访问
        /// <summary>
        /// Stays null unless a postback reaches a branch in BtnSubmit_Click, where each outcome
        /// overwrites it with the formatted script.
        /// </summary>
        protected string UploadNotifyJavaScript = null;
        #endregion
        protected void Page_Load(object sender, EventArgs e)
        {
            // Uploads arrive only on postback, so a first visit just renders the page.
            if (this.Page.IsPostBack)
            {
                BtnSubmit_Click();
            }
        }

        private void BtnSubmit_Click()
        {
            if (Request.Form.Count < 1) return;
            //获取内存中上传的图片
            HttpPostedFile postedFile = this.uploadFile.PostedFile;

            //判断是否上传的图片
            if (postedFile == null || postedFile.ContentLength < 1)
            {
                this.UploadNotifyJavaScript = String.Format(SCRIPT_TEMPLATE, "", PleaseSpecifyFile);
            }
            else if (!Regex.IsMatch(postedFile.ContentType, @"image\/((x-)?png|gif|p?jpeg|bmp)", RegexOptions.IgnoreCase))
            {
                this.UploadNotifyJavaScript = String.Format(SCRIPT_TEMPLATE, "", InvalidImageFileFormat);
            }
            else
            {
                //验证图片大小是否超过512KB
                double FileSize = postedFile.ContentLength / 1024;
                double MaxFileSize = 512;
                if (FileSize > MaxFileSize)
                {
                    this.UploadNotifyJavaScript = String.Format(SCRIPT_TEMPLATE, "",
                        @"最大图片上传不能超过 500KB，您上传的图片为 " + FileSize + @"KB，超出了 " + (FileSize - MaxFileSize) + @"KB。");
                }
                else
                {
                    if (!String.IsNullOrEmpty(this.UploadNotifyJavaScript))
                    {
                        this.UploadNotifyJavaScript = String.Format(SCRIPT_TEMPLATE, postedFile.ContentType, "true");
                        return;
                    }

                    System.Drawing.Image posted;
                    try
                    {
                        // Image.FromStream throws ArgumentException when the stream is not a
                        // readable image, and that case is reported as a format error.
                        posted = System.Drawing.Image.FromStream(postedFile.InputStream);
                    }
                    catch (ArgumentException)
                    {
                        //上传的内容不是图片
                        this.UploadNotifyJavaScript = String.Format(SCRIPT_TEMPLATE, "", InvalidImageFileFormat);
                        return;
                    }

                    using (System.Drawing.Image img = posted)
                    {
                        #region 按照圆心缩放图片
                        int width = img.Width;
                        int height = img.Height;
                        int width_thumb = width;
                        int height_thumb = height;
                        // Integer division makes this true exactly when width >= height for
                        // positive sizes. Square and landscape images are therefore limited by
                        // width, and portrait ones by height. With a width limit of 600, a
                        // 1200x800 image becomes 600x400, and an image already within the limit
                        // keeps its size.
                        if (width / height >= 1)
                        {
                            if (width > Successfully.IMAGE_MAX_W)
                            {
                                width_thumb = Successfully.IMAGE_MAX_W;
                                // Multiplying before dividing keeps the aspect ratio, with only
                                // the final result truncated.
                                height_thumb = height * Successfully.IMAGE_MAX_W / width;
                            }
                        }
                        else
                        {
                            if (height > Successfully.IMAGE_MAX_H)
                            {
                                height_thumb = Successfully.IMAGE_MAX_H;
                                width_thumb = width * Successfully.IMAGE_MAX_H / height;
                            }
                        }
                        #endregion

                        Bitmap bitmap = null;
                        Graphics graphics = null;
                        System.Drawing.Image thumb = null;
                        try
                        {
                            //设置BMP格式的画布,合理的消除画布边界
                            bitmap = new Bitmap(width, height, PixelFormat.Format32bppRgb);

                            //创建一个画布
                            graphics = Graphics.FromImage(bitmap);

                            //将原始图片画到画布上
                            graphics.DrawImage(img, 0, 0, width, height);

                            //生成以 width_thumb 为半径方向的 thumb 缩略图
                            thumb = bitmap.GetThumbnailImage(width_thumb, height_thumb, null, IntPtr.Zero);

                            //保存到磁盘某路径下
                            string serverPath = "ig/" + Guid.NewGuid() + ".jpg";
                            // Server.MapPath resolves the relative ig/ path to a disk path, while
                            // the relative form is what goes into the designImage.aspx link.
                            thumb.Save(Server.MapPath(serverPath), ImageFormat.Jpeg);

                            //提示页面控件 【文件的大小 和 服务器端的文件路径】
                            this.UploadNotifyJavaScript = String.Format(SCRIPT_TEMPLATE,
                                @"designImage.aspx?src=" + serverPath + @"&w=" + width_thumb + @"&h=" + height_thumb, "");
                        }
                        catch (Exception error)
                        {
                            //重绘无效图片
                            this.UploadNotifyJavaScript = String.Format(SCRIPT_TEMPLATE,
                                "", error.ToString().Replace(Environment.NewLine, "<br />"));
                        }
                        finally
                        {
                            //释放动态分配的资源
                            if (img != null) img.Dispose();
                            // Each object is disposed only if it was created, since an exception
                            // can stop the steps above before later objects exist.
                            if (graphics != null) graphics.Dispose();
                            if (bitmap != null) bitmap.Dispose();
                            if (thumb != null) thumb.Dispose();
                        }
                    }
                }
            }
        }
    }
}
