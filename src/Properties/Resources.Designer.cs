namespace SolteRia.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("SolteRia.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string commands_functional
        {
            get
            {
                return ResourceManager.GetString("commands_functional", resourceCulture);
            }
        }

        internal static string commands_ict
        {
            get
            {
                return ResourceManager.GetString("commands_ict", resourceCulture);
            }
        }

        internal static string commands_RGB
        {
            get
            {
                return ResourceManager.GetString("commands_RGB", resourceCulture);
            }
        }

        internal static string commands_spectrometer
        {
            get
            {
                return ResourceManager.GetString("commands_spectrometer", resourceCulture);
            }
        }

        internal static global::System.Drawing.Bitmap ico_cancel
        {
            get
            {
                return (global::System.Drawing.Bitmap)ResourceManager.GetObject("ico_cancel", resourceCulture);
            }
        }

        internal static global::System.Drawing.Bitmap ico_ok
        {
            get
            {
                return (global::System.Drawing.Bitmap)ResourceManager.GetObject("ico_ok", resourceCulture);
            }
        }

        internal static global::System.Drawing.Bitmap pdf_icon
        {
            get
            {
                return (global::System.Drawing.Bitmap)ResourceManager.GetObject("pdf-icon", resourceCulture);
            }
        }
    }
}
