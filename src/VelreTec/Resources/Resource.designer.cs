// Stands in for the Resource class that the Android build generates from the app's resources
// (Resource.designer.cs): only the resource id the code uses, the app icon shown on notifications.
namespace DorraNor
{
    public partial class Resource
    {
        public partial class Mipmap
        {
            public const int appicon = 0x7f0d0000;
        }
    }
}
