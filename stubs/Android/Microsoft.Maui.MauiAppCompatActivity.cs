// Stands in for Microsoft.Maui.MauiAppCompatActivity of MAUI's Android build. The device host asks the app for its
// window itself, so the activity creates none.
namespace Microsoft.Maui;

public class MauiAppCompatActivity : Android.App.Activity
{
}
