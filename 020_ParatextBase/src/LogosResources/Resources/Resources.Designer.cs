using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace LogosResources.Resources
{
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
	[DebuggerNonUserCode]
	public class Resources
	{
		private static ResourceManager resourceMan;
		private static CultureInfo resourceCulture;

		internal Resources()
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
				{
					var manager = new ResourceManager("Paratext.Base.LogosResources.My_Project.Resources", typeof(Resources).Assembly);
					resourceMan = manager;
				}
				return resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static CultureInfo Culture
		{
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		public static Bitmap greek
		{
			get
			{
				object image = ResourceManager.GetObject("greek", resourceCulture);
				return (Bitmap)image;
			}
		}

		public static Bitmap hebrew
		{
			get
			{
				object image = ResourceManager.GetObject("hebrew", resourceCulture);
				return (Bitmap)image;
			}
		}

		public static Bitmap syriac
		{
			get
			{
				object image = ResourceManager.GetObject("syriac", resourceCulture);
				return (Bitmap)image;
			}
		}
	}
}
