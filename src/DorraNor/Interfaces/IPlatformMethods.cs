namespace DorraNor.Interfaces;

/// <summary>
/// Implemented by the platform's methods class (PlatformMethods_Windows); no caller goes through
/// the interface, so it names no members.
/// </summary>
public interface IPlatformMethods
{
}
