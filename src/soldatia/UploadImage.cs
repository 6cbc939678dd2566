/*
 * Saves an uploaded image to disk, with optional resizing and marking. A caller sets the public
 * fields and then calls Save. Save can first write scaled preview copies, then either store the
 * upload as it is or scale it into a bounding box and stamp a logo or text at a position from
 * Modarray. It returns "width,height" of what it stored, or a negative code when a needed option
 * string is missing or malformed. MakeThumbnail is a separate static helper that resizes a file
 * already on disk, and GenerateColor parses the hex colour used for text.
 */
using System;
using soldatia;
using System.Web;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
namespace soldatia
{
    /// <summary>
    /// UploadImage 的摘要说明.
    /// </summary>
    public class UploadImage
    {
        public UploadImage()
        {
        }
        /// <summary>
        /// Save decodes this stream for sizing. On the unchanged path it writes the upload with
        /// SaveAs.
        /// </summary>
        public HttpPostedFile file;
        /// <summary>
        /// This is a virtual path mapped through Server.MapPath, and preview names are derived from
        /// it by Viewpath.
        /// </summary>
        public string path;
        public bool view = false;
        /// <summary>
        /// Preview boxes are given as "w,h" pairs separated by '|' and are read only when view is
        /// true. Empty entries, and entries that don't split into exactly two parts, are skipped.
        /// </summary>
        public string viewpics;
        public bool zoom = false;
        /// <summary>
        /// This is the "w,h" bounding box used when zoom is true. If it is missing or does not
        /// split into two parts, Save returns "-3".
        /// </summary>
        public string zoompics;
        /// <summary>
        /// 0 leaves the image unmarked, 1 stamps the logo from the LogoPath setting and 2 draws
        /// text. Any other value saves the redrawn image with no mark.
        /// </summary>
        public int add = 0;
        /// <summary>
        /// Gives the "x,y" position used when mod is outside 1 to 9.
        /// </summary>
        public string modpics;
        public int mod;
        public int padding;
        public string text;
        /// <summary>
        /// Gives the "w,h" box that Modarray uses to place the text. If it is missing or malformed,
        /// Save returns "-4".
        /// </summary>
        public string textwh;
        public string font;
        public string colorstring;
        /// <summary>
        /// This is the font size passed to the Font constructor, so it is in points.
        /// </summary>
        public float size;
        public string[] Strarray(string str)
        {
            return str.Split(new Char[] { ',' });
        }
        /// <summary>
        /// Needs a current HTTP context; Save maps every output path through here.
        /// </summary>
        public string Mappath(string mpath)
        {
            return HttpContext.Current.Server.MapPath(mpath);
        }
        /// <summary>
        /// Computes the target size from mode, draws the whole source into it and saves the result
        /// as JPEG. HW, and any unrecognised mode, stretch to exactly width × height. W keeps the
        /// width and derives the height with integer arithmetic, so 800 × 600 at width 200 gives
        /// 150. H does the same for the width.
        /// </summary>
        public static void MakeThumbnail(string originalImagePath, string thumbnailPath, int width, int height, string mode)
        {
            using Image originalImage = Image.FromFile(originalImagePath);
            int towidth = width;
            int toheight = height;
            int ow = originalImage.Width;
            int oh = originalImage.Height;
            switch (mode)
            {
                case "HW":
                    break;
                case "W":
                    toheight = originalImage.Height * width / originalImage.Width;
                    break;
                case "H":
                    towidth = originalImage.Width * height / originalImage.Height;
                    break;
                case "CUT":
                    // CUT shrinks only when the source exceeds the box in both directions. The
                    // longer side takes the box size and the shorter side is scaled by min/max, so
                    // 400 × 800 into 100 × 100 gives a ratio of 0.5, a height of 100 and a width
                    // of 50.
                    if (ow > width && oh > height)
                    {
                        double ratio = (double)Math.Min(ow, oh) / (double)Math.Max(ow, oh);
                        if (ow < oh)
                        {
                            toheight = height;
                            towidth = (int)(toheight * ratio);
                        }
                        else if (ow > oh)
                        {
                            towidth = width;
                            toheight = (int)(towidth * ratio);
                        }
                        else
                        {
                            towidth = width;
                            toheight = height;
                        }
                    }
                    else
                    {
                        // Otherwise each side is clamped separately to the smaller of the source
                        // and the box, so the shape can change: 120 × 80 into 100 × 100 gives 100
                        // × 80.
                        if (originalImage.Width < towidth)
                        {
                            towidth = originalImage.Width;
                        }
                        else
                        {
                            towidth = width;
                        }
                        if (originalImage.Height < toheight)
                        {
                            toheight = originalImage.Height;
                        }
                        else
                        {
                            toheight = height;
                        }
                    }
                    break;
            }
            Image bitmap = new Bitmap(towidth, toheight);
            Graphics graphics = Graphics.FromImage(bitmap);
            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            graphics.Clear(Color.Transparent);
            // The full source rectangle maps onto the target, so any change of shape shows as
            // stretching and not as cropping.
            graphics.DrawImage(originalImage, new Rectangle(0, 0, towidth, toheight), new Rectangle(0, 0, ow, oh), GraphicsUnit.Pixel);
            try
            {
                bitmap.Save(thumbnailPath, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
            finally
            {
                originalImage.Dispose();
                bitmap.Dispose();
                graphics.Dispose();
            }
        }
        /// <summary>
        /// Previews are written first, from the decoded upload, and the main output follows. Every
        /// redrawn output is saved as JPEG, whatever the source format.
        /// </summary>
        public string Save()
        {
            using Image img = Image.FromStream(file.InputStream);
            int oldW;
            int oldH;
            oldW = img.Width;
            oldH = img.Height;
            if (view && viewpics != null && viewpics != "")
            {
                string[] strarr = viewpics.Split(new Char[] { '|' });
                // i counts only previews actually written, so skipped entries leave no gap in the
                // suffixes: the first preview gets one underscore and the second gets two.
                int i = 0;
                for (int loopIndex = 0; loopIndex < strarr.Length; loopIndex++)
                {
                    if (strarr[loopIndex] != null && strarr[loopIndex] != "")
                    {

                        string[] wandh = strarr[loopIndex].Split(new Char[] { ',' });
                        if (wandh.Length == 2)
                        {
                            float viewW;
                            float viewH;
                            viewW = Convert.ToSingle(wandh[0]);
                            viewH = Convert.ToSingle(wandh[1]);
                            // Scales down only when a side exceeds the box, dividing both sides by
                            // the larger ratio so the result fits and keeps its shape. For 800 ×
                            // 600 into 200 × 200 the ratios are 4 and 3, giving 200 × 150. Smaller
                            // images keep their size.
                            if (oldW - viewW > 0 || oldH - viewH > 0)
                            {
                                float ratioW;
                                float ratioH;
                                float ratio;
                                ratioW = oldW / viewW;
                                ratioH = oldH / viewH;

                                ratio = ratioW;
                                if (ratioH - ratio > 0)
                                {
                                    ratio = ratioH;
                                }
                                viewW = oldW / ratio;
                                viewH = oldH / ratio;
                            }
                            else
                            {
                                viewW = oldW;
                                viewH = oldH;
                            }
                            using Bitmap changeIntoBitMap = new Bitmap(Convert.ToInt32(viewW), Convert.ToInt32(viewH));
                            using Graphics graphics = Graphics.FromImage(changeIntoBitMap);
                            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
                            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                            graphics.DrawImage(img, 0, 0, Convert.ToInt32(viewW), Convert.ToInt32(viewH));
                            changeIntoBitMap.Save(Mappath(Viewpath(path, i)), System.Drawing.Imaging.ImageFormat.Jpeg);
                            graphics.Dispose();
                            changeIntoBitMap.Dispose();
                            i++;
                        }
                    }
                }
            }
            float zoomW;
            float zoomH;
            zoomW = 0;
            zoomH = 0;
            // With no zoom and no marking, the original bytes are saved untouched and the decoded
            // size is returned.
            if (!zoom && add == 0)
            {
                file.SaveAs(Mappath(path));
                img.Dispose();
                return oldW.ToString() + "," + oldH.ToString();
            }
            else
            {
                if (zoom)
                {
                    if (zoompics == null || zoompics == "")
                    {
                        img.Dispose();
                        return "-3";
                    }
                    string[] wandh = Strarray(zoompics);
                    if (wandh.Length != 2)
                    {
                        img.Dispose();
                        return "-3";
                    }
                    zoomW = Convert.ToSingle(wandh[0]);
                    zoomH = Convert.ToSingle(wandh[1]);
                    // Applies the same fit-inside rule as the previews, to the main box.
                    if (oldW - zoomW > 0 || oldH - zoomH > 0)
                    {
                        float ratioW;
                        float ratioH;
                        float ratio;

                        ratioW = oldW / zoomW;
                        ratioH = oldH / zoomH;

                        ratio = ratioW;
                        if (ratioH - ratio > 0)
                        {
                            ratio = ratioH;
                        }
                        zoomW = oldW / ratio;
                        zoomH = oldH / ratio;
                    }
                    else
                    {
                        zoomW = oldW;
                        zoomH = oldH;
                    }
                }
                else
                {
                    // Marking without zoom redraws the image at its own size, so the mark lands on
                    // a copy.
                    zoomW = oldW;
                    zoomH = oldH;
                }
                string logopath;
                logopath = Config.Settings["LogoPath"];
                using Bitmap changeIntoBitMap = new Bitmap(Convert.ToInt32(zoomW), Convert.ToInt32(zoomH));
                using Graphics graphics = Graphics.FromImage(changeIntoBitMap);
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.DrawImage(img, 0, 0, Convert.ToInt32(zoomW), Convert.ToInt32(zoomH));
                if (add == 1)
                {
                    using Image image = Image.FromFile(Fetch.MapPath(logopath));
                    float width;
                    float height;
                    width = image.Width;
                    height = image.Height;
                    // The logo is drawn only if it fits inside the image with padding added on
                    // both axes; otherwise the image is saved without it. A 100 × 50 logo with
                    // padding 10 fits a 200 × 150 image, since both differences are -90.
                    if (width - zoomW + padding > 0 || height - zoomH + padding > 0)
                    {
                        image.Dispose();
                        changeIntoBitMap.Save(Mappath(path), System.Drawing.Imaging.ImageFormat.Jpeg);
                    }
                    else
                    {
                        // Modarray gives the top-left corner. The logo is drawn at its own pixel
                        // size, without scaling.
                        string[] wandh = Modarray(mod, Convert.ToInt32(zoomW), Convert.ToInt32(zoomH), modpics, Convert.ToInt32(width), Convert.ToInt32(height), padding);
                        var logoRect = new Rectangle(Convert.ToInt32(wandh[0]), Convert.ToInt32(wandh[1]), Convert.ToInt32(width), Convert.ToInt32(height));
                        graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
                        graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                        graphics.DrawImage(image, logoRect, 0, 0, Convert.ToInt32(width), Convert.ToInt32(height), GraphicsUnit.Pixel);
                        image.Dispose();
                        changeIntoBitMap.Save(Mappath(path), System.Drawing.Imaging.ImageFormat.Jpeg);
                    }
                }
                else if (add == 2)
                {
                    if (textwh == null || textwh == "")
                    {
                        graphics.Dispose();
                        changeIntoBitMap.Dispose();
                        img.Dispose();
                        return "-4";
                    }
                    // The parts are not checked for numbers, and Convert.ToInt32 throws on
                    // non-numeric text.
                    string[] wandh = textwh.Split(new Char[] { ',' });
                    if (wandh.Length != 2)
                    {
                        graphics.Dispose();
                        changeIntoBitMap.Dispose();
                        img.Dispose();
                        return "-4";
                    }
                    Color color = GenerateColor(colorstring);
                    int w;
                    int h;
                    w = Convert.ToInt32(wandh[0]);
                    h = Convert.ToInt32(wandh[1]);
                    // The text is placed by the textwh box, not by its drawn size, so grid
                    // positions assume the text fits that box.
                    string[] wandhm = Modarray(mod, Convert.ToInt32(zoomW), Convert.ToInt32(zoomH), modpics, w, h, padding);
                    graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
                    graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    using (System.Drawing.Font textfont = new System.Drawing.Font(font, size))
                    using (SolidBrush brush = new SolidBrush(color))
                        graphics.DrawString(text, textfont, brush, Convert.ToInt32(wandhm[0]), Convert.ToInt32(wandhm[1]));
                    changeIntoBitMap.Save(Mappath(path), System.Drawing.Imaging.ImageFormat.Jpeg);
                }
                else
                {
                    changeIntoBitMap.Save(Mappath(path), System.Drawing.Imaging.ImageFormat.Jpeg);
                }
                graphics.Dispose();
                changeIntoBitMap.Dispose();
                img.Dispose();
                // Reports the float size, which can be fractional while the bitmap was rounded.
                // 700 × 300 into 200 × 200 reports a height of about 85.71, but the bitmap is 86
                // pixels high.
                return zoomW.ToString() + "," + zoomH.ToString();
            }
        }
        /// <summary>
        /// Removes leading '#' characters, then splits six hex digits into red, green and blue
        /// bytes. FF8000 gives 255, 128 and 0, with alpha fixed at 255.
        /// </summary>
        public static Color GenerateColor(string colorstring)
        {
            int colorIntValue;
            if (colorstring.StartsWith("#"))
            {
                colorstring = colorstring.TrimStart(new Char[] { '#' });
            }

            // Prompt ends the response, so a served request does not go on to parse the code.
            if (!(colorstring.Length == 6))
            {
                drameza.UtilityHandler.Prompt("非法的颜色代码");
            }
            colorIntValue = 0;
            try
            {
                colorIntValue = Convert.ToInt32(colorstring, 16);
            }
            catch (OverflowException e)
            {
                drameza.UtilityHandler.Prompt("非法的颜色代码 - " + e.Message);
            }
            return System.Drawing.Color.FromArgb((colorIntValue & 0xFF0000) >> 16,
                        (colorIntValue & 0x00FF00) >> 8,
                        colorIntValue & 0x0000FF);
        }
        /// <summary>
        /// ymod 1 to 9 is a 3x3 grid read row by row: 1 is top-left, 5 is centre, 9 is
        /// bottom-right. Left, right, top and bottom placements are inset by padd, and centred axes ignore
        /// it. For example, case 3 with width 300, pwidth 120 and padd 10 gives x 170. Any other
        /// ymod splits str, which the callers expect as "x,y".
        /// </summary>
        public string[] Modarray(int ymod, int width, int height, string str, int pwidth, int pheight, int padd)
        {
            // Each branch builds "x,y" and splits it, so cases 1 to 9 always return two items.
            // Centring uses integer division, so width 201 with pwidth 100 gives x 50.
            switch (ymod)
            {
                case 1:
                    return (Convert.ToString(padd) + "," + Convert.ToString(padd)).Split(new Char[] { ',' });
                case 2:
                    return (Convert.ToString((width - pwidth) / 2) + "," + Convert.ToString(padd)).Split(new Char[] { ',' });
                case 3:
                    return (Convert.ToString(width - pwidth - padd) + "," + Convert.ToString(padd)).Split(new Char[] { ',' });
                case 4:
                    return (Convert.ToString(padd) + "," + Convert.ToString((height - pheight) / 2)).Split(new Char[] { ',' });
                case 5:
                    return (Convert.ToString((width - pwidth) / 2) + "," + Convert.ToString((height - pheight) / 2)).Split(new Char[] { ',' });
                case 6:
                    return (Convert.ToString(width - pwidth - padd) + "," + Convert.ToString((height - pheight) / 2)).Split(new Char[] { ',' });
                case 7:
                    return (Convert.ToString(padd) + "," + Convert.ToString(height - pheight - padd)).Split(new Char[] { ',' });
                case 8:
                    return (Convert.ToString((width - pwidth) / 2) + "," + Convert.ToString(height - pheight - padd)).Split(new Char[] { ',' });
                case 9:
                    return (Convert.ToString(width - pwidth - padd) + "," + Convert.ToString(height - pheight - padd)).Split(new Char[] { ',' });
                default:
                    return str.Split(new Char[] { ',' });
            }
        }
        /// <summary>
        /// Inserts num + 1 underscores before every ".jpg" in str: "a.jpg" gives "a_.jpg" for num 0
        /// and "a___.jpg" for num 2. The match is case-sensitive, so a path without a lowercase
        /// ".jpg" comes back unchanged.
        /// </summary>
        public string Viewpath(string str, int num)
        {
            string nums = "";
            for (int i = 0; i <= num; i++)
            {
                nums = nums + "_";
            }
            return str.Replace(".jpg", nums + ".jpg");
        }
    }
}
