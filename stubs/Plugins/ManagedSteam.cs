// Plain stand-in for the Steam client library (ManagedSteam): always signed in as one local user (the OS
// user name, account 1, or the user that STEAM_STANDIN_USER names). Everything is kept under $STEAM_STANDIN_DIR, or <temp>/steam-standin, which every
// copy of the game on this machine shares: cloud/<account>/<name> holds the user's Cloud files;
// workshop/<id>.json the entry (title, description, file names, tags, owner, app, times), <id>.file and
// <id>.preview its bytes, <id>.unsub<account> that this account unsubscribed (every entry is subscribed
// otherwise). Asynchronous calls are queued and their results delivered by Update, a frame or more later.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;
using ManagedSteam.SteamTypes;
using ManagedSteam.CallbackStructures;

namespace ManagedSteam
{
	public interface ICloud
	{
		event Action<CloudPublishFileResult, bool> CloudPublishFileResult;
		event Action<CloudUpdatePublishedFileResult, bool> CloudUpdatePublishedFileResult;
		event Action<CloudEnumerateUserPublishedFilesResult, bool> CloudEnumerateUserPublishedFilesResult;
		event Action<CloudEnumerateUserSubscribedFilesResult, bool> CloudEnumerateUserSubscribedFilesResult;
		event Action<CloudGetPublishedFileDetailsResult, bool> CloudGetPublishedFileDetailsResult;
		bool Write(string name, IntPtr data, int size);
		bool Delete(string name);
		bool Forget(string name);
		int GetFileCount();
		string GetFileNameAndSize(int index, out int size);
		void PublishWorkshopFile(string file, string preview, AppID app, string title, string description, RemoteStoragePublishedFileVisibility visibility, List<string> tags, WorkshopFileType type);
		PublishedFileUpdateHandle CreatePublishedFileUpdateRequest(PublishedFileId id);
		bool UpdatePublishedFileFile(PublishedFileUpdateHandle h, string file);
		bool UpdatePublishedFilePreviewFile(PublishedFileUpdateHandle h, string preview);
		bool UpdatePublishedFileTitle(PublishedFileUpdateHandle h, string title);
		bool UpdatePublishedFileDescription(PublishedFileUpdateHandle h, string description);
		bool UpdatePublishedFileTags(PublishedFileUpdateHandle h, List<string> tags);
		void CommitPublishedFileUpdate(PublishedFileUpdateHandle h);
		void EnumerateUserPublishedFiles(uint start);
		void EnumerateUserSubscribedFiles(uint start);
		void GetPublishedFileDetails(PublishedFileId id, uint maxSecondsOld);
		void UnsubscribePublishedFile(PublishedFileId id);
		void UGCDownload(UGCHandle file, uint priority);
		CloudGetUGCDownloadProgressResult GetUGCDownloadProgress(UGCHandle file);
		int UGCRead(UGCHandle file, byte[] buffer, uint offset, UGCReadAction action);
	}

	public interface IUGC
	{
		UGCQueryHandle CreateQueryUserUGCRequest(AccountID account, UserUGCList list, EUGCMatchingUGCType type, EUserUGCListSortOrder order, AppID creator, AppID consumer, uint page);
		void SendQueryUGCRequest(UGCQueryHandle h);
		UGCGetQueryUGCResultResult GetQueryUGCResult(UGCQueryHandle h, uint index);
		bool ReleaseQueryUGCRequest(UGCQueryHandle h);
	}

	public interface IUser { SteamID GetSteamID(); }

	public interface IFriends { string GetPersonaName(); void ActivateGameOverlayToWebPage(string url); }

	public sealed class Steam : ICloud, IUGC, IUser, IFriends
	{
		// STEAM_STANDIN_USER names another local user, so that two copies on this machine are two players.
		static readonly string user = Environment.GetEnvironmentVariable("STEAM_STANDIN_USER");
		public static readonly uint Account = string.IsNullOrWhiteSpace(user) ? 1 : 2 + (uint)user.Aggregate(7, (h, c) => unchecked(h * 31 + c) & 0xFFFFF);
		class Entry { public ulong Id; public uint Owner, App, Created, Updated; public int Visibility, Type; public string Title, Description, File, Preview; public List<string> Tags; }
		class Query { public uint Account, App, Page; public UserUGCList List; public List<PublishedFileId> Found; }
		static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true };
		readonly string cloud, ws;
		readonly Queue<(int due, Action run)> queue = new();
		readonly Dictionary<ulong, Query> queries = new();
		readonly Dictionary<ulong, Entry> updates = new();
		readonly Dictionary<ulong, int> expected = new();
		readonly Dictionary<ulong, byte[]> downloaded = new();
		int tick;
		ulong handles;

		public event Action<CloudPublishFileResult, bool> CloudPublishFileResult;
		public event Action<CloudUpdatePublishedFileResult, bool> CloudUpdatePublishedFileResult;
		public event Action<CloudEnumerateUserPublishedFilesResult, bool> CloudEnumerateUserPublishedFilesResult;
		public event Action<CloudEnumerateUserSubscribedFilesResult, bool> CloudEnumerateUserSubscribedFilesResult;
		public event Action<CloudGetPublishedFileDetailsResult, bool> CloudGetPublishedFileDetailsResult;

		Steam(string root)
		{
			cloud = Directory.CreateDirectory(Path.Combine(root, "cloud", Account.ToString())).FullName;
			ws = Directory.CreateDirectory(Path.Combine(root, "workshop")).FullName;
		}

		public static Steam Initialize()
		{
			string d = Environment.GetEnvironmentVariable("STEAM_STANDIN_DIR");
			return new Steam(string.IsNullOrEmpty(d) ? Path.Combine(Path.GetTempPath(), "steam-standin") : d);
		}

		public ICloud Cloud => this;
		public IUGC UGC => this;
		public IUser User => this;
		public IFriends Friends => this;
		public AppID AppID => new AppID(480);

		// Runs the callbacks that are due: each one a second call or later after it was queued.
		public void Update()
		{
			tick++;
			while (queue.Count > 0 && queue.Peek().due <= tick) queue.Dequeue().run();
		}

		public void Shutdown() => queue.Clear();

		void Later(Action run) => queue.Enqueue((tick + 2, run));
		static uint Now => (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		string At(ulong id, string ext) => Path.Combine(ws, id + ext);
		string CloudPath(string n) => string.IsNullOrEmpty(n) || n == "." || n == ".." || n != Path.GetFileName(n) || n.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 ? null : Path.Combine(cloud, n);
		bool Has(string n) => CloudPath(n) is string p && File.Exists(p);

		public SteamID GetSteamID() => new SteamID(76561197960265728UL + Account);
		public string GetPersonaName() => !string.IsNullOrWhiteSpace(user) ? user : string.IsNullOrWhiteSpace(Environment.UserName) ? "Player" : Environment.UserName;
		/// <summary>
		/// Only logs the URL; unlike Steam, no overlay or browser opens.
		/// </summary>
		public void ActivateGameOverlayToWebPage(string url) => UnityEngine.Debug.Log("Steam overlay: " + url);

		public bool Write(string name, IntPtr data, int size)
		{
			string p = CloudPath(name);
			if (p == null || size < 0) return false;
			var b = new byte[size];
			if (size > 0) Marshal.Copy(data, b, 0, size);
			try { File.WriteAllBytes(p, b); return true; } catch (IOException) { return false; }
		}

		public bool Delete(string name)
		{
			if (!Has(name)) return false;
			File.Delete(CloudPath(name));
			return true;
		}

		/// <summary>
		/// Forget here only reports whether the Cloud file exists and changes nothing, whereas in
		/// Steam it stops syncing the file to the Cloud and keeps the local copy.
		/// </summary>
		public bool Forget(string name) => Has(name);
		string[] CloudFiles() => Directory.GetFiles(cloud).OrderBy(f => f, StringComparer.Ordinal).ToArray();
		public int GetFileCount() => CloudFiles().Length;

		public string GetFileNameAndSize(int index, out int size)
		{
			var f = CloudFiles();
			size = index >= 0 && index < f.Length ? (int)new FileInfo(f[index]).Length : 0;
			return index >= 0 && index < f.Length ? Path.GetFileName(f[index]) : "";
		}

		IEnumerable<ulong> Ids() => Directory.GetFiles(ws, "*.json").Select(f => ulong.TryParse(Path.GetFileNameWithoutExtension(f), out ulong i) ? i : 0).Where(i => i > 0);

		Entry Load(ulong id)
		{
			try { return JsonSerializer.Deserialize<Entry>(File.ReadAllText(At(id, ".json")), Json); } catch (Exception) { return null; }
		}

		List<Entry> Find(UserUGCList list, uint account, uint app) => Ids().Select(Load).Where(e => e != null && e.App == app && (list == UserUGCList.Published ? e.Owner == account : !File.Exists(At(e.Id, ".unsub" + account)))).OrderByDescending(e => e.Id).ToList();

		// Copies the named Cloud files into the entry, then replaces its .json in one move.
		void Store(Entry e, string file, string preview)
		{
			if (file != null) File.Copy(CloudPath(file), At(e.Id, ".file"), true);
			if (preview != null) File.Copy(CloudPath(preview), At(e.Id, ".preview"), true);
			e.File = file ?? e.File;
			e.Preview = preview ?? e.Preview;
			string tmp = At(e.Id, ".json." + Environment.ProcessId);
			File.WriteAllText(tmp, JsonSerializer.Serialize(e, Json));
			File.Move(tmp, At(e.Id, ".json"), true);
		}

		public void PublishWorkshopFile(string file, string preview, AppID app, string title, string description, RemoteStoragePublishedFileVisibility visibility, List<string> tags, WorkshopFileType type)
		{
			var e = new Entry { Owner = Account, App = app.AsUInt32, Title = title, Description = description, Tags = new List<string>(tags ?? new List<string>()), Visibility = (int)visibility, Type = (int)type };
			Later(() => {
				var r = new CloudPublishFileResult { Result = Result.FileNotFound };
				if (Has(file) && (string.IsNullOrEmpty(preview) || Has(preview)))
				{
					// A new id is the next free number, claimed by creating its .json (other copies may publish too).
					for (e.Id = Ids().DefaultIfEmpty(0UL).Max() + 1; ; e.Id++)
						try { new FileStream(At(e.Id, ".json"), FileMode.CreateNew).Dispose(); break; } catch (IOException) when (File.Exists(At(e.Id, ".json"))) {}
					e.Created = e.Updated = Now;
					Store(e, file, string.IsNullOrEmpty(preview) ? null : preview);
					r = new CloudPublishFileResult { Result = Result.OK, PublishedFileId = new PublishedFileId(e.Id) };
				}
				CloudPublishFileResult?.Invoke(r, true);
			});
		}

		public PublishedFileUpdateHandle CreatePublishedFileUpdateRequest(PublishedFileId id)
		{
			updates[++handles] = new Entry { Id = id.AsUInt64 };
			return new PublishedFileUpdateHandle(handles);
		}

		bool Edit(PublishedFileUpdateHandle h, Action<Entry> set)
		{
			if (!updates.TryGetValue(h.AsUInt64, out Entry u)) return false;
			set(u);
			return true;
		}

		public bool UpdatePublishedFileFile(PublishedFileUpdateHandle h, string file) => Edit(h, u => u.File = file);
		public bool UpdatePublishedFilePreviewFile(PublishedFileUpdateHandle h, string preview) => Edit(h, u => u.Preview = preview);
		public bool UpdatePublishedFileTitle(PublishedFileUpdateHandle h, string title) => Edit(h, u => u.Title = title);
		public bool UpdatePublishedFileDescription(PublishedFileUpdateHandle h, string description) => Edit(h, u => u.Description = description);
		public bool UpdatePublishedFileTags(PublishedFileUpdateHandle h, List<string> tags) => Edit(h, u => u.Tags = new List<string>(tags ?? new List<string>()));

		public void CommitPublishedFileUpdate(PublishedFileUpdateHandle h)
		{
			updates.Remove(h.AsUInt64, out Entry u);
			Later(() => {
				Entry e = u == null ? null : Load(u.Id);
				Result r = e == null ? Result.FileNotFound : e.Owner != Account ? Result.AccessDenied : (u.File != null && !Has(u.File)) || (u.Preview != null && !Has(u.Preview)) ? Result.FileNotFound : Result.OK;
				if (r == Result.OK)
				{
					e.Title = u.Title ?? e.Title;
					e.Description = u.Description ?? e.Description;
					e.Tags = u.Tags ?? e.Tags;
					e.Updated = Now;
					Store(e, u.File, u.Preview);
				}
				CloudUpdatePublishedFileResult?.Invoke(new CloudUpdatePublishedFileResult { Result = r, PublishedFileId = new PublishedFileId(u == null ? 0 : u.Id) }, true);
			});
		}

		/// <summary>
		/// start is ignored and only the total is reported; Steam returns a page of published file
		/// ids beginning at that index.
		/// </summary>
		public void EnumerateUserPublishedFiles(uint start) => Later(() => CloudEnumerateUserPublishedFilesResult?.Invoke(new CloudEnumerateUserPublishedFilesResult { Result = Result.OK, TotalResultCount = Find(UserUGCList.Published, Account, AppID.AsUInt32).Count }, true));
		public void EnumerateUserSubscribedFiles(uint start) => Later(() => CloudEnumerateUserSubscribedFilesResult?.Invoke(new CloudEnumerateUserSubscribedFilesResult { Result = Result.OK, TotalResultCount = Find(UserUGCList.Subscribed, Account, AppID.AsUInt32).Count }, true));

		/// <summary>
		/// maxSecondsOld is ignored: the details are always read from disk when the callback runs.
		/// </summary>
		public void GetPublishedFileDetails(PublishedFileId id, uint maxSecondsOld) => Later(() => {
			Entry e = Load(id.AsUInt64);
			string f = At(id.AsUInt64, ".file");
			var r = new CloudGetPublishedFileDetailsResult { Result = Result.FileNotFound, PublishedFileId = id };
			if (e != null && File.Exists(f))
				r = new CloudGetPublishedFileDetailsResult { Result = Result.OK, PublishedFileId = id, File = new UGCHandle(e.Id), Title = e.Title, FileName = e.File, FileSize = (int)new FileInfo(f).Length, TimeUpdated = e.Updated };
			CloudGetPublishedFileDetailsResult?.Invoke(r, true);
		});

		public void UnsubscribePublishedFile(PublishedFileId id) => Later(() => {
			if (File.Exists(At(id.AsUInt64, ".json"))) File.WriteAllText(At(id.AsUInt64, ".unsub" + Account), "");
		});

		// A UGC handle is the id of the entry whose .file it reads.
		public void UGCDownload(UGCHandle file, uint priority)
		{
			// priority is ignored: the bytes arrive with the queued callback, in the order the
			// downloads were asked for.
			string f = At(file.AsUInt64, ".file");
			expected[file.AsUInt64] = File.Exists(f) ? (int)new FileInfo(f).Length : 0;
			Later(() => {
				try { downloaded[file.AsUInt64] = File.ReadAllBytes(f); expected[file.AsUInt64] = downloaded[file.AsUInt64].Length; } catch (IOException) {}
			});
		}

		public CloudGetUGCDownloadProgressResult GetUGCDownloadProgress(UGCHandle file) => new CloudGetUGCDownloadProgressResult {
			bytesDownloadedSender = downloaded.TryGetValue(file.AsUInt64, out byte[] b) ? b.Length : 0,
			bytesExpectedSender = expected.GetValueOrDefault(file.AsUInt64) };

		public int UGCRead(UGCHandle file, byte[] buffer, uint offset, UGCReadAction action)
		{
			if (!downloaded.TryGetValue(file.AsUInt64, out byte[] b)) return 0;
			int n = (int)Math.Max(0, Math.Min(buffer.Length, b.Length - (long)offset));
			Array.Copy(b, (long)offset, buffer, 0, n);
			if (action == UGCReadAction.ReadClose || (action == UGCReadAction.ReadContinueUntilFileEnd && offset + n >= b.Length))
			{
				downloaded.Remove(file.AsUInt64);
				expected.Remove(file.AsUInt64);
			}
			return n;
		}

		public UGCQueryHandle CreateQueryUserUGCRequest(AccountID account, UserUGCList list, EUGCMatchingUGCType type, EUserUGCListSortOrder order, AppID creator, AppID consumer, uint page)
		{
			// type, order and creator are ignored here; only the account, the list and the
			// consumer app select entries.
			queries[++handles] = new Query { Account = account.AsUInt32, List = list, App = consumer.AsUInt32, Page = Math.Max(page, 1) };
			return new UGCQueryHandle(handles);
		}

		// Both sort orders used are newest first: ids grow with publishing, and an entry is subscribed when published.
		public void SendQueryUGCRequest(UGCQueryHandle h)
		{
			if (queries.TryGetValue(h.AsUInt64, out Query q))
				Later(() => q.Found = Find(q.List, q.Account, q.App).Skip((int)(q.Page - 1) * 50).Take(50).Select(e => new PublishedFileId(e.Id)).ToList());
		}

		public UGCGetQueryUGCResultResult GetQueryUGCResult(UGCQueryHandle h, uint index) =>
			queries.TryGetValue(h.AsUInt64, out Query q) && q.Found != null && index < q.Found.Count
				? new UGCGetQueryUGCResultResult { Result = true, Details = new UGCDetails { PublishedFileId = q.Found[(int)index] } }
				: new UGCGetQueryUGCResultResult();

		public bool ReleaseQueryUGCRequest(UGCQueryHandle h) => queries.Remove(h.AsUInt64);
	}
}
