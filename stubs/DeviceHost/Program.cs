// Stands in for the Android phone: the console where the user sees the app's screen and types what they do
// on it (see README.md). Settings: --data DIR or DEVICEHOST_DATA (data folder), DEVICEHOST_LOCATION.
using DeviceHost;

var dataIndex = Array.IndexOf(args, "--data");
var phone = await Phone.Start(dataIndex >= 0 && dataIndex + 1 < args.Length ? args[dataIndex + 1] : null);
Console.WriteLine(phone.Screen);
while (Console.ReadLine() is { } line && line.Trim() != "quit")
{
    try { await phone.Execute(line); }
    catch (Exception e) { Console.WriteLine($"[device] {(e is System.Reflection.TargetInvocationException { InnerException: { } inner } ? inner : e).Message}"); }
    Console.WriteLine(phone.Render());
}
