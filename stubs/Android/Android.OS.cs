// Stands in for Android.OS.Bundle, Build.VERSION and BuildVersionCodes (Mono.Android): the device answers API 34.
namespace Android.OS;

public sealed class Bundle
{
}

public enum BuildVersionCodes
{
    O = 26,
    UpsideDownCake = 34
}

public static class Build
{
    public static class VERSION
    {
        public static BuildVersionCodes SdkInt { get; } = BuildVersionCodes.UpsideDownCake;
    }
}
