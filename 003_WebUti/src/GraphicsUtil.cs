/*
 * Gives a System.Drawing-based ASP.NET site its image helpers: proportional resizing of files on
 * disk, square cropping, rotation, size arithmetic that needs no loaded image, upload checks,
 * captcha code generation and drawing, and building an album page from a template. Most resizers
 * follow one pattern: load the source, redraw it at full size onto a 32bpp RGB bitmap, then call
 * GetThumbnailImage for the target size and save it in the source's RawFormat. WriteTextOnImage
 * and CreateImage write bytes to HttpContext.Current.Response, and GenerateSessionSerialNumber
 * stores its code in session, so these three need a live request. CreateImage draws any non-empty
 * string, such as that stored code.
 */
using System;
using System.IO;
using System.Drawing;
using System.Data;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Web;
using System.Text.RegularExpressions;
using System.Text;
using System.Security.Cryptography;

namespace WebUti
{
    /// <summary>
    /// 图片处理
    /// </summary>
    public class GraphicsUtil
    {
        public bool GetImage( string imagePath )
        {
            return true;
        }

        /// <summary>
        /// 按最小边缩放强制人可图片的大小
        /// </summary>
        /// <param name="imagePath">原图路径</param>
        /// <param name="savePath">缩略图保存路径</param>
        /// <param name="cutWidth">截取宽度</param>
        /// <param name="cutHeight">截取高度</param>
        /// <returns></returns>
        public bool CutImageCustomMin( string imagePath, string savePath, int cutWidth, int cutHeight )
        {
            int imageSW = 0;
            int imageSH = 0;
            try
            {
                System.Drawing.Image image = System.Drawing.Image.FromFile( imagePath );

                //计算截取比
                float a = image.Width;
                float b = image.Height;
                // c and d say how many times the source exceeds the box on each axis, and the
                // larger one decides which side is pinned. For example, 800x600 into 200x100 gives
                // c=4 and d=6, so the height is set to 100 and the width to 800*100/600 = 133,
                // which fits inside the box.
                float c = a / cutWidth;
                float d = b / cutHeight;

                if (c < d)
                {
                    imageSW = (int)(a * cutHeight / b);
                    imageSH = cutHeight;
                }
                else
                {
                    imageSW = cutWidth;
                    imageSH = (int)(cutWidth * b / a);
                }

                //从Bitmap创建一个System.Drawing.Graphics
                System.Drawing.Image bm = new System.Drawing.Bitmap( image.Width, image.Height, PixelFormat.Format32bppRgb );
                // The source is first copied at its own size onto a 32bpp RGB bitmap, which has no
                // alpha channel, and the thumbnail is taken from that copy.
                System.Drawing.Graphics g = System.Drawing.Graphics.FromImage( bm );
                g.DrawImage( image, 0, 0, image.Width, image.Height );
                g.Dispose();

                // The copy is scaled to the computed size even when that is larger than the
                // source. For example, 100x50 into 200x100 gives c=d=0.5, takes the else branch,
                // and produces 200x100.
                System.Drawing.Image sfImage = bm.GetThumbnailImage( imageSW, imageSH, null, new System.IntPtr() );

                //save new image
                sfImage.Save( savePath, image.RawFormat );

                //release all resources
                image.Dispose();
                bm.Dispose();
                sfImage.Dispose();

                return true;
            }
            catch
            {
                // Any exception on the way, such as a missing file or an unreadable image, turns
                // into false instead of reaching the caller.
                return false;
            }
        }

        public void CutImageCustom( string imagePath, string savePath, int cutWidth, int cutHeight )
        {
        }

        /// <summary>
        /// 计算等比图片的实际大小
        /// </summary>
        /// <param name="trueWidth"></param>
        /// <param name="trueHeight"></param>
        /// <param name="placeWidth">目标显示宽度</param>
        /// <param name="placeHeight">目标显示高度</param>
        /// <param name="showWidth"></param>
        /// <param name="showHeight"></param>
        public static void GetProperSize( int trueWidth, int trueHeight, int placeWidth, int placeHeight, out int showWidth, out int showHeight )
        {
            // An image smaller than the box on both axes keeps its own size. A side equal to the
            // box side goes through the scaling branch, which then returns the same value. For
            // example, 200x100 in 200x150 stays 200x100.
            if (trueHeight < placeHeight && trueWidth < placeWidth)
            {
                showHeight = trueHeight;
                showWidth = trueWidth;
            }
            else
            {

                float AH = trueWidth;
                float AV = trueHeight;
                float ALH = AH / placeWidth;
                float ALV = AV / placeHeight;

                // The axis with the larger overshoot ratio is pinned to the box. For example,
                // 1000x500 into 400x400 gives ALH=2.5 and ALV=1.25, so the width becomes 400 and
                // the height 400*500/1000 = 200. The int casts truncate.
                if (ALH < ALV)
                {
                    showWidth = (int)(AH * placeHeight / AV);
                    showHeight = placeHeight;
                }
                else
                {
                    showWidth = placeWidth;
                    showHeight = (int)(placeWidth * AV / AH);
                }
            }
        }

        /// <summary>
        /// 将图片裁剪成正方形（以最短边为基准，从左上角截取后缩放）
        /// </summary>
        /// <param name="imagePath">原图路径</param>
        /// <param name="savePath">裁剪保存路径</param>
        /// <param name="square">宽</param>
        public void CutImageSquare( string imagePath, string savePath, int square )
        {
            //声明保存图片大小变量
            int imageSW = 0;
            int imageSH = 0;

            //以原图片大小裁剪
            imageSW = square;
            imageSH = square;

            //声明截取原图大小变量
            int width = square;
            int height = square;

            //读取图片
            System.Drawing.Image image = System.Drawing.Image.FromFile( imagePath );

            // The crop side is the shorter image side, taken from the top-left corner. For a
            // 300x500 image, the top 300x300 region is kept and the bottom 200 rows are dropped.
            // The square parameter does not affect the crop, only the final scale.
            if (image.Width < image.Height)
            {
                width = image.Width;
                height = image.Width;
            }
            else
            {
                width = image.Height;
                height = image.Height;
            }

            //从Bitmap创建一个System.Drawing.Graphics   (图片像素格式)
            Bitmap btImage = new Bitmap( width, height, PixelFormat.Format32bppRgb );
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage( btImage );

            g.InterpolationMode = InterpolationMode.High;    //插补模式
            g.SmoothingMode = SmoothingMode.HighQuality;     //消除锯齿

            System.Drawing.Rectangle destRect = new Rectangle( 0, 0, width, height );                 //选取图片截取范围宽度，高度
            // The destination and source rectangles are the same, so the crop is copied one to
            // one, with no scaling at this step.
            System.Drawing.Rectangle sourceRect = new Rectangle( 0, 0, width, height );               //截取图片宽度，高度
            GraphicsUnit gu = GraphicsUnit.Pixel;                                               //截取单位

            //从指定的Image对象复制指定的部分到绘图面
            g.DrawImage( image, destRect, sourceRect, gu );

            //释放DrawImage占用资源
            g.Dispose();

            // The cropped square is then scaled to square by square pixels. For example, a 300x300
            // crop with square=100 becomes 100x100. A source smaller than square is enlarged.
            System.Drawing.Image sfImage = btImage.GetThumbnailImage( imageSW, imageSH, null, new System.IntPtr() );

            //save new image
            sfImage.Save( savePath, image.RawFormat );

            //release all resources
            image.Dispose();
            btImage.Dispose();
            sfImage.Dispose();
        }

        /// <summary>
        ///  等比缩放指定宽度的图片(高度按比例)
        /// </summary>
        /// <param name="sourceImagePath">原图路径</param>
        /// <param name="newSavePath">缩略图保存路径</param>
        /// <param name="specifyImageWidth">预缩放图片宽度</param>
        /// <returns>返回缩略图路径以及高度与宽度</returns>
        public static object[] SpecifyImageWidth( string sourceImagePath, string newSavePath, int specifyImageWidth )
        {
            System.Drawing.Image src_image = null;
            System.Drawing.Image new_image = null;
            System.Drawing.Image bitmap = null;
            FileStream fs = null;
            string ret_savePath = null;
            int new_w = 0;
            int new_h = 0;
            int new_size = 0;
            try
            {
                //获得原图的宽度和高度
                src_image = System.Drawing.Image.FromFile( sourceImagePath );

                int old_w = src_image.Width;
                int old_h = src_image.Height;

                // Only images wider than the target are scaled. Narrower or equal ones are left
                // alone, nothing is written, and the source path is returned in place of
                // newSavePath.
                if (old_w > specifyImageWidth)
                {
                    new_w = specifyImageWidth;
                    // The int product is computed before the division, so the result truncates.
                    // For example, 1200x900 to width 400 gives 400*900/1200 = 300.
                    new_h = specifyImageWidth * old_h / old_w;

                    new_image = new System.Drawing.Bitmap( old_w, old_h, PixelFormat.Format32bppRgb );

                    System.Drawing.Graphics g = System.Drawing.Graphics.FromImage( new_image );

                    g.DrawImage( src_image, 0, 0, old_w, old_h );

                    g.Dispose();

                    bitmap = new_image.GetThumbnailImage( new_w, new_h, null, new System.IntPtr() );

                    //save new image
                    bitmap.Save( newSavePath, src_image.RawFormat );

                    ret_savePath = newSavePath;
                }
                else
                {
                    //按原始大小
                    new_w = old_w;
                    new_h = old_h;
                    ret_savePath = sourceImagePath;
                }

                //从一个路径初始化FileStream类的新实例
                fs = new FileStream( ret_savePath, FileMode.Open, FileAccess.Read );

                //获取文件大小
                new_size = (int)fs.Length;
            }
            finally
            {
                // Cleanup runs on success and failure alike. With no catch block, exceptions still
                // reach the caller once the images and stream are released.
                if (src_image != null) src_image.Dispose();
                if (new_image != null) new_image.Dispose();
                if (bitmap != null) bitmap.Dispose();
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                }
            }
            // The boxed array holds, by position, the path of the file that now holds the result,
            // the width, the height and the file size in bytes. Callers must cast [0] to string
            // and [1]..[3] to int.
            return new object[] { ret_savePath, new_w, new_h, new_size };
        }

        /// <summary>
        ///  等比缩放指定高度的图片(宽度按比例)
        /// </summary>
        /// <param name="sourceImagePath">原图路径</param>
        /// <param name="newSavePath">缩略图保存路径</param>
        /// <param name="specifyImageHeight">预缩放图片高度</param>
        /// <returns>返回缩略图路径以及高度与宽度</returns>
        public static object[] SpecifyImageHeight( string sourceImagePath, string newSavePath, int specifyImageHeight )
        {
            System.Drawing.Image src_image = null;
            System.Drawing.Image new_image = null;
            System.Drawing.Image bitmap = null;
            FileStream fs = null;
            int new_w = 0;
            int new_h = 0;
            int new_size = 0;
            string ret_savePath = null;
            try
            {
                //获得原图的宽度和高度
                src_image = System.Drawing.Image.FromFile( sourceImagePath );

                int old_w = src_image.Width;
                int old_h = src_image.Height;

                // Works the same as SpecifyImageWidth with width and height swapped. For example,
                // 800x1600 to height 400 gives width 400*800/1600 = 200, while images no taller
                // than the target return the source path untouched.
                if (old_h > specifyImageHeight)
                {
                    new_h = specifyImageHeight;
                    new_w = specifyImageHeight * old_w / old_h;

                    new_image = new System.Drawing.Bitmap( old_w, old_h, PixelFormat.Format32bppRgb );

                    System.Drawing.Graphics g = System.Drawing.Graphics.FromImage( new_image );

                    g.DrawImage( src_image, 0, 0, old_w, old_h );

                    g.Dispose();

                    bitmap = new_image.GetThumbnailImage( new_w, new_h, null, new System.IntPtr() );

                    //save new image
                    bitmap.Save( newSavePath, src_image.RawFormat );

                    ret_savePath = newSavePath;
                }
                else
                {
                    //按原始大小
                    new_w = old_w;
                    new_h = old_h;
                    ret_savePath = sourceImagePath;
                }

                //从一个路径初始化FileStream类的新实例
                fs = new FileStream( ret_savePath, FileMode.Open, FileAccess.Read );

                //获取文件大小
                new_size = (int)fs.Length;
            }
            finally
            {
                if (src_image != null) src_image.Dispose();
                if (new_image != null) new_image.Dispose();
                if (bitmap != null) bitmap.Dispose();
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                }
            }

            // The array uses the same four-element layout as SpecifyImageWidth.
            return new object[] { ret_savePath, new_w, new_h, new_size };
        }

        /// <summary>
        /// 根据要求的宽度和高度等比缩放图片(当宽度缩放达标即使用,否则使用高度缩放)
        /// </summary>
        /// <param name="sourceImagePath">原始图片路径</param>
        /// <param name="specifyW">图片指定宽度</param>
        /// <param name="specifyH">图片指定高度</param>
        /// <returns>返回图片路径</returns>
        public static object[] SpecifyImageSize( string sourceImagePath, int specifyW, int specifyH )
        {
            System.Drawing.Image src_image = null;
            System.Drawing.Image new_image = null;
            System.Drawing.Image bitmap = null;
            System.Drawing.Graphics g = null;
            FileStream fs = null;
            int new_w = 0;
            int new_h = 0;
            bool isHave = false;

            try
            {
                //获得原图的宽度和高度 (读入内存，原图文件不被占用，缩放后可以覆盖保存)
                src_image = System.Drawing.Image.FromStream( new MemoryStream( File.ReadAllBytes( sourceImagePath ) ) );

                int old_w = src_image.Width;
                int old_h = src_image.Height;
                new_w = old_w;
                new_h = old_h;

                // Comparing aspect ratios picks the limiting side. For example, 1600x900 into
                // 800x600 gives 1.78 >= 1.33, so the width is capped at 800 and the height becomes
                // 900*800/1600 = 450. Only shrinking happens, and an image already within the
                // limit on that side keeps its size.
                if ((double)old_w / old_h >= (double)specifyW / specifyH)
                {
                    if (old_w > specifyW)
                    {
                        new_w = specifyW;
                        new_h = old_h * specifyW / old_w;
                        isHave = true;
                    }
                }
                else
                {
                    if (old_h > specifyH)
                    {
                        new_h = specifyH;
                        new_w = old_w * specifyH / old_h;
                        isHave = true;
                    }
                }

                // The file is rewritten only when a size changed. When it is rewritten, the result
                // replaces the source file at the same path.
                if (isHave == true)
                {
                    //根据要求的宽度和高度等比缩放图片(当宽度缩放达标即使用,否则使用高度缩放)
                    new_image = new System.Drawing.Bitmap( old_w, old_h, PixelFormat.Format32bppRgb );

                    g = System.Drawing.Graphics.FromImage( new_image );

                    g.DrawImage( src_image, 0, 0, old_w, old_h );

                    bitmap = new_image.GetThumbnailImage( new_w, new_h, null, new System.IntPtr() );

                    //save new image
                    bitmap.Save( sourceImagePath, src_image.RawFormat );
                }
            }
            finally
            {
                if (src_image != null) src_image.Dispose();
                if (new_image != null) new_image.Dispose();
                if (g != null) g.Dispose();
                if (bitmap != null) bitmap.Dispose();
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                }
            }

            // Unlike the two single-axis methods, this returns three elements, the source path,
            // width and height, with no file size.
            return new object[] { sourceImagePath, new_w, new_h };
        }

        /// <summary>
        /// 旋转图片
        /// </summary>
        public static Bitmap KiRotate( Bitmap bmp, float angle, Color bkColor )
        {
            // The copy is two pixels larger with the source drawn at (1,1), which leaves a
            // one-pixel bkColor frame around the picture before it is rotated.
            int width = bmp.Width + 2;
            int height = bmp.Height + 2;

            PixelFormat pf;

            // A transparent background needs an alpha channel, so 32bpp ARGB is forced in that
            // case. Otherwise the source pixel format is reused, and Graphics.FromImage throws for
            // indexed formats.
            if (bkColor == Color.Transparent)
            {
                pf = PixelFormat.Format32bppArgb;
            }
            else
            {
                pf = bmp.PixelFormat;
            }

            Bitmap tmpImg = new Bitmap( width, height, pf );

            Graphics g = Graphics.FromImage( tmpImg );

            g.Clear( bkColor );

            g.DrawImageUnscaled( bmp, 1, 1 );

            g.Dispose();

            GraphicsPath path = new GraphicsPath();

            path.AddRectangle( new RectangleF( 0f, 0f, width, height ) );

            Matrix mtrx = new Matrix();

            mtrx.Rotate( angle );

            // GetBounds with the rotation matrix gives the box that encloses the rotated frame.
            // For example, a 102x52 frame turned 90 degrees gives about 52x102, and its X or Y can
            // be negative.
            RectangleF rct = path.GetBounds( mtrx );

            Bitmap dstImg = new Bitmap( (int)rct.Width, (int)rct.Height, pf );

            g = Graphics.FromImage( dstImg );

            g.Clear( bkColor );

            // Each transform call prepends, so drawn points are rotated first and then shifted by
            // -rct.X and -rct.Y. This puts the rotated picture inside the canvas sized from the
            // same bounds.
            g.TranslateTransform( -rct.X, -rct.Y );

            g.RotateTransform( angle );

            g.InterpolationMode = InterpolationMode.HighQualityBilinear;

            g.DrawImageUnscaled( tmpImg, 0, 0 );

            g.Dispose();

            tmpImg.Dispose();

            // The caller owns the returned bitmap and must dispose it. The input bmp is only read.
            return dstImg;
        }

        /// <summary>
        /// 添加说明文件
        /// </summary>
        /// <param name="text">文本</param>
        /// <param name="foreColor">文本颜色</param>
        /// <param name="x">x</param>
        /// <param name="y">y</param>
        /// <param name="path">地址</param>
        public static void WriteTextOnImage( string text, Brush foreColor, float x, float y, string path )
        {
            try
            {
                System.Drawing.Image img;

                // Draws the text in 20-point Tahoma inside a 500x500 box at (x, y), encodes the
                // result as JPEG at quality 100, and sends it as the response body. The file on
                // disk is not changed.
                img = System.Drawing.Image.FromFile( path );

                Graphics g;
                g = Graphics.FromImage( img );

                g.DrawString( text, new Font( "Tahoma", 20 ), foreColor, new RectangleF( x, y, 500, 500 ) );
                g.DrawImage( img, new Rectangle( 0, 0, 100, 100 ), new Rectangle( 0, 0, 100, 100 ), GraphicsUnit.Pixel );

                EncoderParameters encoderParams = new EncoderParameters( 1 );
                EncoderParameter encoderParam = new EncoderParameter( System.Drawing.Imaging.Encoder.Quality, 100L );
                encoderParams.Param[0] = encoderParam;

                MemoryStream outStream = new MemoryStream();
                img.Save( outStream, GetEncoder( ImageFormat.Jpeg ), encoderParams );

                HttpContext.Current.Response.ClearContent();
                HttpContext.Current.Response.ContentType = "image/Jpeg";
                HttpContext.Current.Response.BinaryWrite( outStream.ToArray() );
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (System.Exception e)
            {
                // Other exceptions are not thrown to the caller. Their full text is written into
                // the response instead.
                System.Web.HttpContext.Current.Response.Write( e.ToString() );
            }
        }

        /// <summary>
        /// 获取指定图像格式的编解码器
        /// </summary>
        /// <param name="format"></param>
        /// <returns></returns>
        public static System.Drawing.Imaging.ImageCodecInfo GetEncoder( System.Drawing.Imaging.ImageFormat format )
        {
            // Matches each codec's FormatID against the format's Guid and returns the first match,
            // or null when none matches.
            System.Drawing.Imaging.ImageCodecInfo[] codecs = System.Drawing.Imaging.ImageCodecInfo.GetImageDecoders();
            foreach (System.Drawing.Imaging.ImageCodecInfo codec in codecs)
            {
                if (codec.FormatID == format.Guid)
                {
                    return codec;
                }
            }
            return null;
        }

        /// <summary>
        /// 判断源文件是否有效
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static bool IsValidImageFile( System.Web.UI.HtmlControls.HtmlInputFile file )
        {
            bool res = false;
            // Two checks apply. First, the browser-reported content type must match the
            // case-insensitive pattern, such as image/jpeg, image/pjpeg, image/x-png, image/gif or
            // image/bmp. Second, the uploaded stream must decode as a Bitmap.
            if (Regex.IsMatch( file.PostedFile.ContentType, "image\\/((x-)?png|gif|p?jpeg|bmp)", RegexOptions.IgnoreCase ))
            {
                try
                {
                    // A decode failure surfaces as ArgumentException and leaves res false. Other
                    // exception types propagate.
                    using (System.Drawing.Bitmap bmptest = new System.Drawing.Bitmap( file.PostedFile.InputStream ))
                    {
                        bmptest.Dispose();
                        res = true;
                    }
                }
                catch (ArgumentException)
                {
                    // 这不是一个有效的图像文件
                }
            }
            return res;
        }

        /// <summary>
        /// 生成4位随机数，存入名为 sessionKey 的Session项（验证码只留在服务器端）
        /// </summary>
        /// <param name="sessionKey"></param>
        /// <returns></returns>
        public static string GenerateSessionSerialNumber( string sessionKey )
        {
            int i;
            char c;
            string serialNumber = "";
            byte[] buffer = new byte[4];
            RandomNumberGenerator rand = RandomNumberGenerator.Create();
            for (int j = 0; j < 4; j++)
            {
                rand.GetBytes( buffer );
                // Masking off the sign bit makes i non-negative, so the remainders below fall in
                // 0..9 and 0..25.
                i = BitConverter.ToInt32( buffer, 0 ) & 0x7FFFFFFF;

                // Even i gives '1' + i%10, and since i is even, i%10 is 0, 2, 4, 6 or 8, so only
                // '1', '3', '5', '7' and '9' appear. Odd i gives 'A' + i%26, which is always odd,
                // so only B, D, F ... Z appear.
                if ((i % 2) == 0)
                    c = (char)('1' + (char)(i % 10));
                else
                    c = (char)('A' + (char)(i % 26));

                serialNumber = serialNumber + c.ToString();
            }
            // This replaces any earlier value under sessionKey. Session state must be enabled for
            // the current request, or Session is null and this line throws.
            HttpContext.Current.Session[sessionKey] = serialNumber;
            return serialNumber;
        }

        /// <summary>
        /// 生成随机码
        /// </summary>
        /// <param name="serialNumber"></param>
        public static void CreateImage( string serialNumber )
        {
            // Null or empty input returns at once and writes nothing to the response.
            if (serialNumber == null || "" == serialNumber) return;
            // The width is 12.5 px per character rounded up, and the height is fixed at 22 px. For
            // example, 4 characters give a 50x22 bitmap.
            Bitmap image = new Bitmap( (int)System.Math.Ceiling( serialNumber.Length * 12.5 ), 22 );
            Graphics g = Graphics.FromImage( image );
            try
            {
                //生成随机生成器
                Random random = new Random();
                //画图片的背景
                g.Clear( Color.White );
                //写验证码
                System.Drawing.Font font = new System.Drawing.Font( "Arial", 12, (System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic) );
                System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush( new Rectangle( 0, 0, image.Width, image.Height ), Color.Tomato, Color.DarkRed, 1.2f, true );
                g.DrawString( serialNumber, font, brush, 2, 2 );

                //画图片的边框线
                g.DrawRectangle( new Pen( Color.Silver ), 0, 0, image.Width - 1, image.Height - 1 );
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                image.Save( ms, ImageFormat.Gif );
                // ContentType is a header, so setting it before ClearContent keeps it.
                // ClearContent drops only body output already buffered before the GIF bytes.
                HttpContext.Current.Response.ContentType = "image/Gif";
                HttpContext.Current.Response.ClearContent();
                HttpContext.Current.Response.BinaryWrite( ms.ToArray() );
            }
            finally
            {
                g.Dispose();
                image.Dispose();
            }
        }

        /// <summary>
        /// 图片展示使用
        /// </summary>
        /// <param name="t">DataTable</param>
        /// <param name="id">默认展示ID</param>
        /// <param name="url">图片URL地址</param>
        /// <param name="pageName">相册页名称</param>
        /// <returns></returns>
        public static string GetAlbumShowingData( DataTable t, int id, string url, string pageName, string siteName )
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                string defaultShow = null;
                // Column 0 must hold a boxed int, or the cast throws InvalidCastException. Column
                // 1 holds the image path, and column 2 the description. Rows whose path is empty
                // or DBNull, which prints as "", are skipped.
                for (int i = 0; i < t.Rows.Count; i++)
                {
                    string absPath = t.Rows[i][1].ToString();
                    if ("" == absPath) continue;
                    int currentID = (int)t.Rows[i][0];
                    string desc = t.Rows[i][2].ToString();
                    string relAttr = HttpUtility.HtmlAttributeEncode( absPath );
                    string titleAttr = HttpUtility.HtmlAttributeEncode( desc );
                    string descText = HttpUtility.HtmlEncode( desc );

                    // The row whose id matches is held back and appended after all the others, so
                    // it ends up last in the list. With id <= 0, no row is held back, and if
                    // several rows match, only the last one is kept.
                    if (id > 0 && id == currentID)
                    {
                        // Path and description are attribute-encoded for rel and title and
                        // HTML-encoded for the link text. url is used as given, with &id=<id>
                        // appended.
                        defaultShow = "<a rel=\"" + relAttr + "\" title=\"" + titleAttr + "\" href=\"" + url + "&id=" + currentID + "\">" + descText + "</a>";
                    }
                    else
                        sb.Append( "<a rel=\"" + relAttr + "\" title=\"" + titleAttr + "\" href=\"" + url + "&id=" + currentID + "\">" + descText + "</a>" );
                }

                sb.Append( defaultShow );

                // The template file is loaded, and its three placeholders are replaced by page
                // name, site name and the built link list.
                string AlbumShowFile = FileUtil.ReadFileToEnd( "/tpls/attachment/album.mht" );

                AlbumShowFile = AlbumShowFile.Replace( "[@PageName]", pageName );
                AlbumShowFile = AlbumShowFile.Replace( "[@SiteName]", siteName );
                AlbumShowFile = AlbumShowFile.Replace( "@ImageList", sb.ToString() );

                return AlbumShowFile;
            }
            catch (NullReferenceException e)
            {
                // A NullReferenceException, for example from a null table, is turned into an error
                // text returned in place of the page. Other exceptions propagate.
                return "GetAlbumShowingData(DataTable t, int id, String url, String pageName)<br />" + e.ToString();
            }
        }

        /// <summary>
        /// 图片重新设置大小
        /// </summary>
        /// <param name="picPath">原图片地址</param>
        /// <param name="reSizePicPath">新图片地址</param>
        /// <param name="iSize">图片大小比例</param>
        /// <param name="format">图片格式</param>
        public void ImageResized( string picPath, string reSizePicPath, int iSize, ImageFormat format )
        {
            System.Drawing.Bitmap bitmaporg = new System.Drawing.Bitmap( picPath );
            System.Drawing.Bitmap bitmapnew;
            // iSize is an integer multiplier, not a percentage. A value of 2 doubles each side, 1
            // copies at the same size, and 0 makes the Bitmap constructor throw.
            int inewwidth = bitmaporg.Width * iSize;
            int inewheight = bitmaporg.Height * iSize;
            bitmapnew = new System.Drawing.Bitmap( inewwidth, inewheight );
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage( bitmapnew );
            g.InterpolationMode = InterpolationMode.High;
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.CompositingQuality = CompositingQuality.HighQuality;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.DrawImage( bitmaporg, new System.Drawing.Rectangle( 0, 0, inewwidth, inewheight ), new System.Drawing.Rectangle( 0, 0, bitmaporg.Width, bitmaporg.Height ), System.Drawing.GraphicsUnit.Pixel );
            // The image is saved in the format passed in, which is not taken from the source file.
            bitmapnew.Save( reSizePicPath, format );
            g.Dispose();
            bitmapnew.Dispose();
            bitmaporg.Dispose();
        }

        /// <summary>
        /// 获取图片的扩展名
        /// </summary>
        /// <param name="src">原图片地址</param>
        /// <returns></returns>
        public static ImageFormat GetImageFormat( string src )
        {
            // The extension is the text after the last '.'. A name without a dot uses the whole
            // string, lower-cased.
            string[] pictureType = src.Split( '.' );
            string extension = pictureType[pictureType.Length - 1].ToLower();
            // The pattern is unanchored, and everything after "jp" is optional, so any extension
            // containing "jp", such as jpg, jpeg or jpe, is taken as JPEG before the switch runs.
            if (Regex.IsMatch( extension.Trim(), "jpe?(e|g)?" ))
            {
                return ImageFormat.Jpeg;
            }
            switch (extension.Trim())
            {
                case "gif":
                    return ImageFormat.Gif;
                case "bmp":
                    return ImageFormat.Bmp;
                case "png":
                    return ImageFormat.Png;
            }
            // Unrecognised extensions return null, so callers must check before saving with the
            // result.
            return null;
        }

        /// <summary>
        /// 根据指定的宽度和高度生成等比较缩放图片
        /// </summary>
        /// <param name="specifySize">指定大小</param>
        /// <param name="originalSize">缩放大小</param>

        /// <returns></returns>
        public static Size ResizeSize( Size specifySize, Size originalSize )
        {
            Size retSize = new Size();
            float x = (float)specifySize.Width / (float)specifySize.Height;
            float y = (float)originalSize.Width / (float)originalSize.Height;
            // y is the source aspect ratio, and the result fits the box while keeping that ratio,
            // scaling up small images too. For example, 100x50 into 400x300: the height is tried
            // at 300, the width 600 exceeds 400, so the width becomes 400 and the height 400/2 =
            // 200.
            if (specifySize.Width >= originalSize.Width)
            {
                retSize.Height = specifySize.Height;
                retSize.Width = (int)(retSize.Height * y);
                if (retSize.Width > specifySize.Width)
                {
                    retSize.Width = specifySize.Width;
                    retSize.Height = (int)(retSize.Width / y);
                }
            }
            else
            {
                // When the source is wider than the box, the width is fixed first. For example,
                // 800x200 (y=4) into 400x300 gives width 400 and height 100, which already fits.
                retSize.Width = specifySize.Width;
                retSize.Height = (int)(retSize.Width / y);
                if (retSize.Height > specifySize.Height)
                {
                    retSize.Height = specifySize.Height;
                    retSize.Width = (int)(retSize.Height * y);
                }
            }
            return retSize;
        }

        /// <summary>
        /// 图片按当前宽度和高度返回按指定缩放后的尺寸(已过时)
        /// </summary>
        /// <param name="w">图片原始宽度</param>
        /// <param name="h">图片原始高度</param>
        /// <param name="specifyW">指定最大宽度</param>
        /// <param name="specifyH">指定最大高度</param>
        /// <returns></returns>
        public static int[] ResizeSize( int w, int h, int specifyW, int specifyH )
        {
            int new_w = w;
            int new_h = h;

            // Applies the same rule as SpecifyImageSize, without touching any file, and only ever
            // shrinks. For example, 600x800 in 300x300: 0.75 < 1, so the height is capped at 300
            // and the width becomes 600*300/800 = 225. The result is {width, height}.
            if ((double)w / h >= (double)specifyW / specifyH)
            {
                if (w > specifyW)
                {
                    new_w = specifyW;
                    new_h = h * specifyW / w;
                }
            }
            else
            {
                if (h > specifyH)
                {
                    new_h = specifyH;
                    new_w = w * specifyH / h;
                }
            }
            return new int[] { new_w, new_h };//返回宽度和高度值
        }
    }
}
