using System.Drawing;
using System.Globalization;
using System.Resources;

namespace Garnetra.SmartClient.Business.Navigation
{
    /// <summary>
    /// Strongly typed access to the images in Resource.resx.
    /// </summary>
    internal class Resource
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get { return resourceManager ?? (resourceManager = new ResourceManager("Garnetra.SmartClient.Business.Navigation.Resource", typeof(Resource).Assembly)); }
        }

        internal static CultureInfo Culture { get; set; }

        private static Bitmap GetBitmap(string name)
        {
            return (Bitmap)ResourceManager.GetObject(name, Culture);
        }

        internal static Bitmap openProject_32 { get { return GetBitmap("openProject_32"); } }
        internal static Bitmap newDatabase_32 { get { return GetBitmap("newDatabase_32"); } }
        internal static Bitmap CreateNewPlot_32 { get { return GetBitmap("CreateNewPlot_32"); } }
        internal static Bitmap openExcelFile_32 { get { return GetBitmap("openExcelFile_32"); } }
        internal static Bitmap NewWorksheet_32 { get { return GetBitmap("NewWorksheet_32"); } }
        internal static Bitmap TextFile_32 { get { return GetBitmap("TextFile_32"); } }
        internal static Bitmap Exit_32 { get { return GetBitmap("Exit_32"); } }
        internal static Bitmap Delete_16 { get { return GetBitmap("Delete_16"); } }
    }
}
