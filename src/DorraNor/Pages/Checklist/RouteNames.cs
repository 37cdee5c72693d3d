namespace DorraNor.Pages.Checklist;

/// <summary>
/// Shell routes the pages navigate to; each value is the route AppShell registers.
/// </summary>
public static class RouteNames
{
	public const string Checklist = "Checklist";
}
