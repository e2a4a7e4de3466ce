/*
 * Loads images embedded as manifest resources in the assembly that defines Icons, building each
 * resource name from a fixed prefix, an image name and a file suffix. Get does the lookup and the
 * decoding. The nested PreDef properties fix the name and suffix for known images, and each one
 * calls Get again on every access, so each read returns a new Image.
 */
using System.Reflection;
using System.IO;

namespace Resources
{
    public static class Images {
        /// <summary>
        /// Cache filled on the first use of ResourceAssembly; it stays null until then.
        /// </summary>
        private static Assembly ResourceAssembly_ = null;
        private static Assembly ResourceAssembly {
            get {
                if (ResourceAssembly_ == null)
                    ResourceAssembly_ = typeof(Icons).Assembly;
                return ResourceAssembly_;
            }
        }

        /// <summary>
        /// Builds the full resource name: for example, Get("ChipJig") looks up
        /// "Resources.Images.ChipJig.bmp", and the name must match the embedded resource's case
        /// exactly. GetManifestResourceStream returns null when no such resource exists, so a wrong
        /// name or suffix makes FromStream fail rather than making Get return null.
        /// </summary>
        public static System.Drawing.Image Get(string Name, string suffix = ".bmp")
        {
            Stream st = ResourceAssembly.GetManifestResourceStream(
                "Resources.Images." + Name + suffix);
            // The stream is left open because Image.FromStream needs it for the image's whole
            // lifetime.
            return System.Drawing.Image.FromStream(st);
        }

        

        public class PreDef
        {

            public static System.Drawing.Image GafChromicBannerPro2015
            {
                get
                {
                    return Get("GafChromicBannerPro2015", ".bmp");
                }
            }

            public static System.Drawing.Image GafChromicBannerPro2016
            {
                get
                {
                    return Get("GafChromicBannerPro2016", ".bmp");
                }
            }


            public static System.Drawing.Image GafChromicBannerPro2017
            {
                get
                {
                    return Get("GafChromicBannerPro2017", ".bmp");
                }
            }

            public static System.Drawing.Image GafChromicBannerProV7
            {
                get
                {
                    return Get("GafChromicBannerProV7", ".bmp");
                }
            }

            public static System.Drawing.Image GafChromicBannerProV8
            {
                get
                {
                    // Only this property passes ".png"; the other properties look up ".bmp"
                    // resources.
                    return Get("GafChromicBannerProV8", ".png");
                }
            }

            public static System.Drawing.Image GafChromicBannerXR2015
            {
                get
                {
                    return Get("GafChromicBannerXR2015", ".bmp");
                }
            }

            public static System.Drawing.Image GafChromicBannerXR2016
            {
                get
                {
                    return Get("GafChromicBannerXR2016", ".bmp");
                }
            }

            public static System.Drawing.Image GafChromicBannerXR2017
            {
                get
                {
                    return Get("GafChromicBannerXR2017", ".bmp");
                }
            }


            public static System.Drawing.Image LogoCancer
            {
                get
                {
                    return Get("LogoCancer", ".bmp");
                }
            }

            public static System.Drawing.Image ChipJig
            {
                get
                {
                    return Get("ChipJig", ".bmp");
                }
            }


        }

    }
}
