/*
 * Does the same lookup as Images.Get, reading the same "Resources.Images." prefix from the
 * assembly that defines Icons, but always with the ".png" suffix. Each PreDef property loads a new
 * Image on every access.
 */
using System.Reflection;
using System.IO;

namespace Resources
{
    public static class pngImages {
        private static Assembly ResourceAssembly_ = null;
        private const string suffix = ".png";
        private static Assembly ResourceAssembly {
            get {
                if (ResourceAssembly_ == null)
                    ResourceAssembly_ = typeof(Icons).Assembly;
                return ResourceAssembly_;
            }
        }

        public static System.Drawing.Image Get(string Name)
        {
            Stream st = ResourceAssembly.GetManifestResourceStream(
                "Resources.Images." + Name + suffix);
            return System.Drawing.Image.FromStream(st);
        }

        public class PreDef
        {

            public static System.Drawing.Image dorbeliaLogo
            {
                get
                {
                    return Get("dorbeliaLogo");
                }
            }

            public static System.Drawing.Image gafchromicLogo
            {
                get
                {
                    // The resource name's capitalization differs from the property name, and it
                    // must match the embedded file exactly.
                    return Get("GAFChromicLogo");
                }
            }

        }

    }
}
