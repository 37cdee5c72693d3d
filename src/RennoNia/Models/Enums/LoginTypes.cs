namespace RennoNia.Models.Enums
{
    /// <summary>
    /// Zero is RennoNia, so default(LoginTypes) selects it.
    /// </summary>
    public enum LoginTypes
	{
		RennoNia = 0,
		RennoNiaOperations = 1,
	}
}
