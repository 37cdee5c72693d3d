// The device stand-in: plays Android's part for the app (see README).
Console.WriteLine("DeviceHost");
