// Plain stand-in for the Steam client library (ManagedSteam): its ids, handles, enums and result
// structures, as plain values. The data they point at is kept by ManagedSteam.cs (see there).
using ManagedSteam.SteamTypes;

namespace ManagedSteam.SteamTypes
{
	public record struct AppID(uint AsUInt32);
	public record struct AccountID(uint AsUInt32);
	public record struct SteamID(ulong AsUInt64) { public override string ToString() => AsUInt64.ToString(); }
	public record struct PublishedFileId(ulong AsUInt64) { public override string ToString() => AsUInt64.ToString(); }
	public record struct UGCHandle(ulong AsUInt64);
	public record struct UGCQueryHandle(ulong AsUInt64);
	public record struct PublishedFileUpdateHandle(ulong AsUInt64);
	/// <summary>
	/// Steam's EResult numbers FileNotFound 9 and AccessDenied 15, so casts of these two to int
	/// differ here.
	/// </summary>
	public enum Result { None, OK, Fail, FileNotFound, AccessDenied }
	public enum RemoteStoragePublishedFileVisibility { Public, FriendsOnly, Private }
	public enum WorkshopFileType { Community }
	public enum UserUGCList { Published, Subscribed }
	public enum EUGCMatchingUGCType { UsableInGame }
	public enum EUserUGCListSortOrder { CreationOrderDesc, SubscriptionDateDesc }
	public enum UGCReadAction { ReadContinueUntilFileEnd, ReadContinue, ReadClose }
}

namespace ManagedSteam.CallbackStructures
{
	public struct CloudPublishFileResult { public Result Result; public PublishedFileId PublishedFileId; public bool UserNeedsToAcceptWorkshopLegalAgreement; }
	public struct CloudUpdatePublishedFileResult { public Result Result; public PublishedFileId PublishedFileId; public bool UserNeedsToAcceptWorkshopLegalAgreement; }
	public struct CloudEnumerateUserPublishedFilesResult { public Result Result; public int TotalResultCount; }
	public struct CloudEnumerateUserSubscribedFilesResult { public Result Result; public int TotalResultCount; }
	public struct CloudGetPublishedFileDetailsResult { public Result Result; public PublishedFileId PublishedFileId; public UGCHandle File; public string Title, FileName; public int FileSize; public uint TimeUpdated; }
	public struct CloudGetUGCDownloadProgressResult { public int bytesDownloadedSender, bytesExpectedSender; }
	public struct UGCDetails { public PublishedFileId PublishedFileId; }
	public struct UGCGetQueryUGCResultResult { public bool Result; public UGCDetails Details; }
}
