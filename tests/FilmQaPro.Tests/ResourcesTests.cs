/*
 * Checks that the program's embedded icons and images load: the ones used at start-up, every
 * public static property of the three PreDef classes through reflection, an icon found through a
 * tool type's attribute, and the exception that Resources.Icons.Get throws for an unknown name.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using Xunit;

namespace FilmQaPro.Tests
{
    public class ResourcesTests
    {
        [Fact]
        public void StartResourcesLoad()
        {
            // Licence dialog icon, main window icons, splash and About banner.
            foreach (Icon icon in new[] { Resources.Icons.PreDef.Key, Resources.Icons.PreDef.GafChromic, Resources.Icons.PreDef.GafChromicFramed })
                Assert.NotNull(icon.ToBitmap());

            Image banner = Resources.Images.PreDef.GafChromicBannerProV8;
            // RawFormat Png shows that the banner was decoded from PNG data, not merely that a
            // value exists.
            Assert.Equal(ImageFormat.Png, banner.RawFormat);
        }

        [Fact]
        public void EveryPredefinedResourceLoads()
        {
            // GetValue(null) reads each static property, so any resource that fails to load either
            // throws or gives null.
            foreach (Type t in new[] { typeof(Resources.Icons.PreDef), typeof(Resources.Images.PreDef), typeof(Resources.pngImages.PreDef) })
                foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Static))
                    Assert.NotNull(p.GetValue(null));
        }

        [Fact]
        public void IconNamedByAttributeLoads()
        {
            // The tools' icons are read from their [DisplayIconName] attribute by Type.DisplayIcon (003).
            var icon = BasicsWinCtrl.ClassExtensions.DisplayIcon(typeof(BasicsWinCtrl.BitmapManagedTool_IsoMap), null);

            Assert.NotNull(icon);
            Assert.NotNull(icon.ToBitmap());
        }

        [Fact]
        public void UnknownIconNameIsReported()
        {
            var ex = Assert.Throws<Exception>(() => Resources.Icons.Get("NoSuchIcon"));
            // The message must name the missing icon.
            Assert.Contains("NoSuchIcon", ex.Message);
        }
    }
}
