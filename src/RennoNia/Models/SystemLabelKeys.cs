/*
 * String keys for system labels. Each value equals its member name, except AB.
 */
namespace RennoNia.Models
{
	public static class SystemLabelKeys
	{
		/// <summary>
		/// The value contains a slash, so unlike every other key here it differs from its member
		/// name and from nameof(AB).
		/// </summary>
		public const string AB = "A/B";
		public const string ArrowBoard = "ArrowBoard";
		public const string ArrowBoardCategory = "ArrowBoardCategory";
		public const string ArrowBoardSchedule = "ArrowBoardSchedule";
		public const string ArrowBoardType = "ArrowBoardType";
		public const string ArrowBoardVMSBoard = "ArrowBoardVMSBoard";
		public const string Equipment = "Equipment";
		public const string RoofMountedArrowBoard = "RoofMountedArrowBoard";
		public const string RoofMountedArrowBoardUsed = "RoofMountedArrowBoardUsed";
		public const string SupplyArrowBoards = "SupplyArrowBoards";
		public const string Ticket = "Ticket";
		public const string TicketPhotosRequired = "TicketPhotosRequired";
		public const string MOA = "MOA";
		public const string Docket = "Docket";
	}
}
