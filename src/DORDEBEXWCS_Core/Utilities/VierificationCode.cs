/*
 * Renders a code string as a PNG image and returns it Base64-encoded.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace DORDEBEXWCS_Core.Utilities
{
    public static class VierificationCode
    {
        public static string CreateBase64Imgage(string code)
        {
            Random random = new Random();
            using Bitmap bitmap = new Bitmap(code.Length * 22 + 10, 40);
            using Graphics graphics = Graphics.FromImage(bitmap);
            graphics.Clear(Color.White);
            // Six light gray lines at random positions are drawn before the text, so the text
            // stays on top of them.
            for (int i = 0; i < 6; i++)
            {
                graphics.DrawLine(Pens.LightGray, random.Next(bitmap.Width), random.Next(bitmap.Height), random.Next(bitmap.Width), random.Next(bitmap.Height));
            }
            using Font font = new Font(FontFamily.GenericSansSerif, 20, FontStyle.Bold);
            graphics.DrawString(code, font, Brushes.DarkBlue, 5, 3);
            using MemoryStream stream = new MemoryStream();
            bitmap.Save(stream, ImageFormat.Png);
            // The result is raw Base64 with no data-URI prefix.
            return Convert.ToBase64String(stream.ToArray());
        }
    }
}
