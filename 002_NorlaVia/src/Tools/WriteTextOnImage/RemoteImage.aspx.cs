/*
 * Downloads the image named by the src parameter, shrinks it to fit the Successfully.IMAGE_MAX_W
 * or IMAGE_MAX_H limit, and re-saves it as a JPEG under the ig folder. The URL must first pass a
 * pattern check. The file is then fetched through WebUti.NetUtil under a GUID name with its own
 * extension and loaded with GDI+. It is redrawn onto a 32-bit bitmap, thumbnailed, and saved at
 * quality 100 as GUID.jpg. The response body is either a message or a designImage.aspx link
 * carrying the new path and size, always written through ResponseEnd.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Net;
using System.IO;
using System.Data.SqlClient;
using System.Text;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Threading;
using System.Drawing.Drawing2D;

using WebUti;
using System.Drawing.Imaging;

namespace NorlaVia.Tools.WriteTextOnImage
{
    public class RemoteImage : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            BtnSubmit_Click();
        }

        private void BtnSubmit_Click()
        {
            string src = Request["src"];

            if (string.IsNullOrEmpty(src)) return;

            // Requires http or https and a URL ending in jpg, gif, png, bmp or ico in any case, so
            // a URL with a query string after the extension is rejected.
            if (!Regex.IsMatch(src, @"^https?:\/\/(.+?)\.(jpg|gif|png|bmp|ico)$", RegexOptions.IgnoreCase))
            {
                this.ResponseEnd("输入的图片链接地址格式不正确！");
            }
            else
            {
                
                string filename = Guid.NewGuid().ToString();
                string newPath = null;//缩略图文件名
                string srcPath = null;

                // The regex guarantees the URL ends in one of those extensions, so the text after
                // the last dot is, e.g., '.png'; lower-casing makes '.PNG' and '.png' map alike.
                string sfExt = src.Substring(src.LastIndexOf(".")).ToLower().Trim();
                string fileurl = Server.MapPath("ig/" + filename + sfExt);//下载文件存储位置

                HttpWebResponse res = WebUti.NetUtil.GetHttpWebResponse(src);

                if (res == null)
                {
                    this.ResponseEnd("图片下载失败，请检查图片地址是否正确。");
                    return;
                }
                WebUti.NetUtil.SaveBinaryFile(res, fileurl);

                if (!File.Exists(fileurl))
                {
                    this.ResponseEnd("图片下载失败，请检查图片地址是否正确，或图片所在的远程服务器发生故障。");
                    return;
                }

                System.Drawing.Image oldIMG;//原图
                try
                {
                    oldIMG = System.Drawing.Image.FromFile(fileurl);
                }
                catch (OutOfMemoryException)
                {
                    //下载的内容不是图片：删除，不留给调用者
                    File.Delete(fileurl);
                    this.ResponseEnd("图片下载失败，请检查图片地址是否正确。");
                    return;
                }

                try
                {
                    int oldWidth = oldIMG.Width;
                    int oldHeight = oldIMG.Height;
                    int setWidth = oldWidth;
                    int setHeight = oldHeight;
                    // Integer division: 800x600 gives 1 and is limited by width, while 600x800
                    // gives 0 and is limited by height; a square image counts as landscape.
                    if (oldWidth / oldHeight >= 1)
                    {
                        if (oldWidth > Successfully.IMAGE_MAX_W)
                        {
                            setWidth = Successfully.IMAGE_MAX_W;
                            // Multiplying before dividing keeps precision: with a limit of 800, a
                            // 1600x1200 image becomes 800 by 1200*800/1600 = 600.
                            setHeight = oldHeight * Successfully.IMAGE_MAX_W / oldWidth;
                        }
                    }
                    else
                    {

                        if (oldHeight > Successfully.IMAGE_MAX_H)
                        {
                            setHeight = Successfully.IMAGE_MAX_H;
                            setWidth = oldWidth * Successfully.IMAGE_MAX_H / oldHeight;

                        }

                    }
                    System.Drawing.Bitmap bmpOld = null;
                    Graphics drawGr = null;
                    System.Drawing.Image newIMG = null;
                    string message;
                    try
                    {
                        bmpOld = new Bitmap(oldWidth, oldHeight, PixelFormat.Format32bppRgb);
                        drawGr = Graphics.FromImage(bmpOld);
                        drawGr.DrawImage(oldIMG, 0, 0, oldWidth, oldHeight);
                        // Disposing the original here releases the file lock that FromFile holds.
                        // This matters when the source was a .jpg, because the thumbnail is then
                        // saved to the same path as the download.
                        oldIMG.Dispose();
                        drawGr.Dispose();

                        newIMG = bmpOld.GetThumbnailImage(setWidth, setHeight, null, IntPtr.Zero);//创建一个缩略图
                        bmpOld.Dispose();

                        srcPath = "ig/" + filename + ".jpg";
                        newPath = Server.MapPath(srcPath);
                        EncoderParameters ep = new EncoderParameters(1);
                        ep.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)100);
                        newIMG.Save(newPath, GraphicsUtil.GetEncoder(ImageFormat.Jpeg), ep);
                        newIMG.Dispose();

                        message = "designImage.aspx?src=" + srcPath + "&w=" + setWidth + "&h=" + setHeight;
                    }
                    catch (Exception ex)
                    {
                        message = ex.ToString();
                    }
                    finally
                    {
                        if (oldIMG != null) oldIMG.Dispose();
                        if (drawGr != null) drawGr.Dispose();
                        if (bmpOld != null) bmpOld.Dispose();
                        if (newIMG != null) newIMG.Dispose();
                        // The download is removed only when its extension differs from the .jpg
                        // output; a .jpg download has already been overwritten by the thumbnail.
                        if (!string.IsNullOrEmpty(newPath) && Path.GetExtension(newPath).ToLower() != Path.GetExtension(fileurl).ToLower()) File.Delete(fileurl);
                    }

                    ResponseEnd(message);
                }
                finally
                {
                    if (oldIMG != null) oldIMG.Dispose();
                } 
            }
        }

        /// <summary>
        /// Writes s and ends the response; Response.End stops the page by raising
        /// ThreadAbortException, which is caught here.
        /// </summary>
        private void ResponseEnd(string s)
        {
            try
            {
                Response.Write(s);
                Response.End();
            }
            catch (ThreadAbortException)
            { 
            
            }
        }
    }
}
