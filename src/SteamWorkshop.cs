/*
 * Publishes a map and its preview image to the Steam Workshop and downloads the player's
 * subscribed maps. Both jobs run as chains of Unity coroutines around Steam cloud and UGC calls.
 * PublishMap and DownloadMaps start ReadPublished or ReadSubscribed, which count the files, then
 * hand off to a query loop and a details loop; each loop restarts itself once per file index and
 * sets a static success flag at the end. Steam callbacks write into shared instance fields that
 * the waiting loops poll every tick. ResetVariables clears those fields and detaches every
 * handler, and runs when a publish or download starts and after it succeeds.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;
using ManagedSteam;
using ManagedSteam.SteamTypes;
using ManagedSteam.CallbackStructures;

[Serializable]
public class SteamWorkshop : MonoBehaviour 
{
	/// <summary>
	/// Outside code polls these flags. Each is cleared at the start of its operation and set true
	/// only when that operation reaches its final step.
	/// </summary>
	[NonSerialized] public static bool publishSuccess;
	[NonSerialized] public static bool readPublishedSuccess;
	[NonSerialized] public static bool readSubscribedSuccess;
	[NonSerialized] public static bool downloadSubscribedSuccess;
	
	/// <summary>
	/// Poll interval in seconds for every wait loop. Timeouts are counted by adding it once per
	/// pass, so a 10-second limit means 40 passes of 0.25 s.
	/// </summary>
	private float tick = 0.25f;
	
	//published maps
	private UGCQueryHandle publishedHandle;
	/// <summary>
	/// Capped at 50 in ReadPublished. The query array and the details array are both sized from it.
	/// </summary>
	private int totalPublishedResults = 0;
	private PublishedFileId[] publishedQueries;
	/// <summary>
	/// Advanced by QueryPublishedLoop, one index per coroutine run.
	/// </summary>
	private int publishedQueryIndex = 0;
	private CloudGetPublishedFileDetailsResult[] publishedFileDetails;
	/// <summary>
	/// Advanced by FilePublishedLoop, one index per coroutine run, after the query loop has filled
	/// every ID.
	/// </summary>
	private int publishedFileIndex = 0;
	UGCQueryHandle subscribedHandle;
	
	//subscribed maps
	private float lastQueryTimer = 3f;
	private int totalSubscribedResults = 0;
	private PublishedFileId[] subscribedQueries;
	private int subscribedQueryIndex = 0;
	private CloudGetPublishedFileDetailsResult[] subscribedFileDetails;
	private int subscribedFileIndex = 0;
	/// <summary>
	/// Filled by DownloadMaps. Each DownloadPublishedFile coroutine reads its own entry by index,
	/// and downloadedMaps counts finished downloads against this array's length.
	/// </summary>
	private CloudGetPublishedFileDetailsResult[] mapsToDownload;
	private int downloadedMaps = 0;
	
	/// <summary>
	/// One shared slot, written by GetPublishedFileDetailsResult and read by both details loops. It
	/// is reset before each request so an earlier answer isn't taken for the new one.
	/// </summary>
	private CloudGetPublishedFileDetailsResult workShopFileDetails;
	private CloudEnumerateUserPublishedFilesResult enumPublishedFilesResult;
	private CloudEnumerateUserSubscribedFilesResult enumSubscribedFilesResult;
	/// <summary>
	/// ResetVariables resets these to defaults, and PublishMap polls their Result until it becomes
	/// OK.
	/// </summary>
	public CloudUpdatePublishedFileResult updateFileResult;
	public CloudPublishFileResult publishFileResult;

	public SteamWorkshop () {}
	
	public virtual void Start () {}

	/// <summary>
	/// The caller starts this as a coroutine and watches publishSuccess. The map goes to the cloud
	/// as mapName plus ".txt" and the preview as mapName plus "_preview.png". The publish or update
	/// calls below refer to those same names, so they must match; for example, "forest" gives
	/// "forest.txt" and "forest_preview.png".
	/// </summary>
	public virtual IEnumerator PublishMap (string mapName, string mapTitle, string mapDescription, byte[] mapBytes, byte[] previewBytes) {

		//1.	Reset state before publishing
		ResetVariables();
		readPublishedSuccess = false;
		publishSuccess = false;

		// This check comes after ResetVariables, which returns before touching any handler when
		// Steam is absent.
		if (Steamworks.SteamInterface == null) {
			Debug.Log("ERROR: Steam not found. Log in to publish maps.");
			yield break;
		}
	

		ICloud cloud = Steamworks.SteamInterface.Cloud;
		
		//2.	Write map bytes and preview image bytes to Steam Cloud
		bool previewFileWritten = WriteBytesToCloud(mapName + "_preview.png", previewBytes);
		yield return null;
		
		bool levelFileWritten = WriteBytesToCloud(mapName + ".txt", mapBytes);
		yield return null;
		
		// Both writes are attempted before this check, so a failure in either one stops here
		// before anything is published.
		if ((!levelFileWritten) || (!previewFileWritten)) {
			Debug.Log("ERROR: Could not write file to cloud.");
			yield break;
		}
		
		//3.	Tag workshop files with the current game version
		List<string> tagsForNow = null;
		tagsForNow = new List<string>();
		// The same tag list, holding the game version and a gameplay mode tag, is used for both
		// new and updated items.
		tagsForNow.Add(Global.currentGameVersion);
		tagsForNow.Add("cult of the wind"); //gameplay mode
		
		RemoteStoragePublishedFileVisibility fileVisibility = RemoteStoragePublishedFileVisibility.Public;
		
		AppID GameID = Steamworks.SteamInterface.AppID;
		
		WorkshopFileType fileType = WorkshopFileType.Community;
		
		//4.	Load currently published maps so we can decide if it is an update or a new file
		StartCoroutine("ReadPublished");
		float publishTimer = 0f;
		while (!readPublishedSuccess && publishTimer < 20f) {
			publishTimer += tick;
			yield return new WaitForSeconds(tick);
		} 
		
		if (!readPublishedSuccess) {
			Debug.Log("ERROR: Could not connect to Steam Workshop.");
			yield break;
		}
					
		bool updatingPublishedFile = false;
		int fileArrayIndex = 0;
		
		// A match by title or by file name counts as the same map, and the first match wins. So a
		// map that keeps its file name but gets a new title still updates the existing item.
		for (int i = 0; i < publishedFileDetails.Length; i++) {
			if ((mapTitle == publishedFileDetails[i].Title) || (mapName + ".txt" == publishedFileDetails[i].FileName)) {
				updatingPublishedFile = true;
				fileArrayIndex = i;
				break;
			}
		}
		
		if (updatingPublishedFile) {
		
			// All changes are staged on this handle and sent together by
			// CommitPublishedFileUpdate.
			PublishedFileUpdateHandle updateHandle = cloud.CreatePublishedFileUpdateRequest(publishedFileDetails[fileArrayIndex].PublishedFileId);
		
			cloud.UpdatePublishedFileFile(updateHandle, mapName + ".txt");
			cloud.UpdatePublishedFileTitle(updateHandle, mapTitle);
			cloud.UpdatePublishedFilePreviewFile(updateHandle, mapName + "_preview.png");
			cloud.UpdatePublishedFileDescription(updateHandle, mapDescription);
			cloud.UpdatePublishedFileTags(updateHandle, tagsForNow);
			cloud.CommitPublishedFileUpdate(updateHandle);
			
			// updateFileResult was reset at the start, and the handler stores only OK values. So
			// the loop below keeps waiting until a successful result arrives or 10 s pass.
			cloud.CloudUpdatePublishedFileResult += UpdatePublishedFileResult;
			float updateTimer = 0f;
			// The wait ends on success or after 10 seconds; without success the publish flag
			// stays unset.
			while ((updateTimer < 10f) && (updateFileResult.Result != Result.OK)) {
				updateTimer += tick;
				yield return new WaitForSeconds(tick);
			}
			cloud.CloudUpdatePublishedFileResult -= UpdatePublishedFileResult;
			
			if (updateFileResult.Result != Result.OK) {
				Debug.Log("ERROR: Could not update " + mapName + " in Workshop.");
				yield break;
			}
			
			// Needing the legal agreement does not block success. The agreement page is opened and
			// the publish still counts as done.
			if (updateFileResult.UserNeedsToAcceptWorkshopLegalAgreement) {	
				Global.OpenURL(Global.agreementURL);
			}
			
			Debug.Log("Updated " + mapName + " in Workshop.");

		} else {
			// A new item is published from the two cloud file names written above. It is waited on
			// the same way as an update, through publishFileResult.
			cloud.PublishWorkshopFile(mapName + ".txt", mapName + "_preview.png", GameID, mapTitle, mapDescription, fileVisibility, tagsForNow, fileType);
			cloud.CloudPublishFileResult += PublishFileResult;
			
			float publishFileTimer = 0f;
			while ((publishFileTimer < 10f) && (publishFileResult.Result != Result.OK)) {
				publishFileTimer += tick;
				yield return new WaitForSeconds(tick);
			} 
			
			cloud.CloudPublishFileResult -= PublishFileResult;
			
			if (publishFileResult.Result != Result.OK) {
				Debug.Log("ERROR: Could not publish " + mapName + " to Workshop.");
				yield break;
			}
			
			if (publishFileResult.UserNeedsToAcceptWorkshopLegalAgreement) {	
				Global.OpenURL(Global.agreementURL);
			}
		
			Debug.Log("Published " + mapName + " to Workshop.");
		}
		
		yield return null;
		
		// Set only after the branch above has succeeded. ResetVariables then clears the shared
		// fields and detaches the handlers.
		publishSuccess = true; 
		yield return null;
		
		ResetVariables();
	}
	
	/// <summary>
	/// Arrays are replaced with empty ones rather than null, so Length checks elsewhere still work.
	/// lastQueryTimer returns to 3, which gives the first query loop a limit of 5 s (3 + 2).
	/// Detaching every handler keeps a cancelled or timed-out operation from writing into these
	/// fields later.
	/// </summary>
	public virtual void ResetVariables () {
		totalPublishedResults = 0;
		publishedQueries = new PublishedFileId[0];
		publishedQueryIndex = 0;
		publishedFileIndex = 0;
		publishedFileDetails = new CloudGetPublishedFileDetailsResult[0];
		enumPublishedFilesResult = new CloudEnumerateUserPublishedFilesResult();
		updateFileResult = new CloudUpdatePublishedFileResult();
		publishFileResult = new CloudPublishFileResult();
		workShopFileDetails = new CloudGetPublishedFileDetailsResult();
		
		totalSubscribedResults = 0;
		subscribedQueries = new PublishedFileId[0];
		subscribedQueryIndex = 0;
		subscribedFileIndex = 0;
		subscribedFileDetails = new CloudGetPublishedFileDetailsResult[0];
		enumSubscribedFilesResult = new CloudEnumerateUserSubscribedFilesResult();		
		mapsToDownload = new CloudGetPublishedFileDetailsResult[0];
		downloadedMaps = 0;
		
		lastQueryTimer = 3f;
		
		if (Steamworks.SteamInterface == null) {
			return;
		}
		
		//remove all steam cloud handlers
		ICloud cloud = Steamworks.SteamInterface.Cloud;
		cloud.CloudEnumerateUserSubscribedFilesResult -= EnumerateUserSubscribedFilesResult;
		cloud.CloudGetPublishedFileDetailsResult -= GetPublishedFileDetailsResult;
		cloud.CloudUpdatePublishedFileResult -= UpdatePublishedFileResult;
		cloud.CloudPublishFileResult -= PublishFileResult;
		cloud.CloudEnumerateUserPublishedFilesResult -= EnumerateUserPublishedFilesResult;
	}
	
	/// <summary>
	/// Pins the array so its address stays fixed while the native write reads from it, then frees
	/// the pin. Steam must be present, because the interface is used without a null check.
	/// </summary>
	public virtual bool WriteBytesToCloud (string fileName, byte[] bytes) {
		ICloud cloud = Steamworks.SteamInterface.Cloud;
		
        var handle = System.Runtime.InteropServices.GCHandle.Alloc(bytes, System.Runtime.InteropServices.GCHandleType.Pinned);
		IntPtr bytesPointer = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(bytes, 0);
		bool fileWritten = cloud.Write(fileName, bytesPointer, bytes.Length);
		handle.Free();

		return fileWritten;
	}
	
	/// <summary>
	/// Calls both Delete and Forget on the same cloud file name.
	/// </summary>
	public virtual void DeleteFromCloud (string fileName) {
		ICloud cloud = Steamworks.SteamInterface.Cloud;
		cloud.Delete(fileName);
		cloud.Forget(fileName);
	}
	
	/// <summary>
	/// Takes the file count once, then logs each file's name and size from GetFileNameAndSize and
	/// deletes it.
	/// </summary>
	public virtual void DeleteAllCloudFiles () {
		ICloud cloud = Steamworks.SteamInterface.Cloud;
		
		int filesInCloud = cloud.GetFileCount();
		
		// Walks from the last index down, so deleting a file does not shift the ones still to come.
		for (int i = filesInCloud - 1; i >= 0; i--) {
			int fileSize = 0;
			string fileName = cloud.GetFileNameAndSize(i, out fileSize);
			Debug.Log("Deleted " + fileName + " (" + fileSize + " bytes)");
			cloud.Delete(fileName);
		}
	}
		
	/// <summary>
	/// Sends two requests. The UGC query's handle is kept in publishedHandle for
	/// QueryPublishedLoop, and the enumeration's callback supplies the total count. Only the
	/// enumeration is waited on. The count is clamped, so 73 published items give 50 entries, and a
	/// count of zero gives empty arrays that FilePublishedLoop reports as success at once.
	/// </summary>
	public virtual IEnumerator ReadPublished () {

		readPublishedSuccess = false;
	
		ICloud cloud = Steamworks.SteamInterface.Cloud;
		IUGC pub = Steamworks.SteamInterface.UGC;
		
		AccountID accountID = new AccountID(ReturnAccountID());
		uint UGCEnumerationType = 1;
		AppID creatorID = Steamworks.SteamInterface.AppID;
		AppID consumerID = Steamworks.SteamInterface.AppID;
		UserUGCList getItemsBy = UserUGCList.Published;
		EUGCMatchingUGCType matchingType = EUGCMatchingUGCType.UsableInGame;
		EUserUGCListSortOrder UGCSortOrder = EUserUGCListSortOrder.CreationOrderDesc;
		
		publishedHandle = pub.CreateQueryUserUGCRequest(accountID, getItemsBy, matchingType, UGCSortOrder, creatorID, consumerID, UGCEnumerationType);
		pub.SendQueryUGCRequest(publishedHandle);
		
		// The handler is attached before the enumeration call, and zero is the start index of the
		// listing.
		cloud.CloudEnumerateUserPublishedFilesResult += EnumerateUserPublishedFilesResult;
		cloud.EnumerateUserPublishedFiles(0);
		float queryTimer = 0f;
		
		while ((enumPublishedFilesResult.Result != Result.OK) && (queryTimer < 10f)) {
			queryTimer += tick;
			yield return new WaitForSeconds(tick);
		}
		
		cloud.CloudEnumerateUserPublishedFilesResult -= EnumerateUserPublishedFilesResult;
		
		// Without an answer the published files are unknown, so readPublishedSuccess stays unset.
		if (enumPublishedFilesResult.Result != Result.OK) {
			yield break;
		}
		
		totalPublishedResults = enumPublishedFilesResult.TotalResultCount;
		totalPublishedResults = Mathf.Clamp(totalPublishedResults, 0, 50);
		publishedQueries = new PublishedFileId[totalPublishedResults];
		publishedFileDetails = new CloudGetPublishedFileDetailsResult[totalPublishedResults];
		
		publishedQueryIndex = 0;
		// readPublishedSuccess is set later, by FilePublishedLoop, once every detail has been
		// read.
		StartCoroutine("QueryPublishedLoop");
	}

	/// <summary>
	/// Each run fetches the result for one index. It polls GetQueryUGCResult every tick until that
	/// succeeds or maxTimer passes, stores the ID, then starts a fresh copy of itself for the next
	/// index. maxTimer follows the previous run: a run that took 1.5 s gives a 3.5 s limit, and one
	/// that took 10 s gives 12, clamped to 10.
	/// </summary>
	public virtual IEnumerator QueryPublishedLoop () {
	
		IUGC pub = Steamworks.SteamInterface.UGC;
		UGCGetQueryUGCResultResult queryResult = new UGCGetQueryUGCResultResult();
		float queryTimer = 0f;
		float maxTimer = Mathf.Clamp(lastQueryTimer + 2f, 2f, 10f); //loop time from previous query adjusts for network speed
		
		while ((!queryResult.Result) && (queryTimer < maxTimer) && (publishedQueryIndex < totalPublishedResults)) {
			queryTimer += tick;
			queryResult =  pub.GetQueryUGCResult(publishedHandle, (uint)publishedQueryIndex);
			yield return new WaitForSeconds(tick);
		}
		
		// This timer is shared with QuerySubscribedLoop, so either loop's last run sets the limit
		// for the next.
		lastQueryTimer = queryTimer;
		
		// When the total is zero, the first run skips the wait and comes straight here, releasing
		// the query handle before the details loop starts.
		if (publishedQueryIndex >= totalPublishedResults) {
			pub.ReleaseQueryUGCRequest(publishedHandle);
			StopCoroutine("QueryPublishedLoop");
			StartCoroutine("FilePublishedLoop");
			yield break;
		}
		
		var fileId = queryResult.Details.PublishedFileId;
		publishedQueries[publishedQueryIndex] = fileId;
		publishedQueryIndex++;
		
		StartCoroutine("QueryPublishedLoop");
	}
	
	/// <summary>
	/// Handles one index per run. It clears the shared details slot, requests the details, and
	/// waits up to 5 s (20 ticks) for OK. It then stores the slot at that index and restarts itself
	/// until every index is done.
	/// </summary>
	public virtual IEnumerator FilePublishedLoop () {
		ICloud cloud = Steamworks.SteamInterface.Cloud;
		
		workShopFileDetails = new CloudGetPublishedFileDetailsResult();
		cloud.CloudGetPublishedFileDetailsResult += GetPublishedFileDetailsResult;
		
		if (publishedQueries.Length <= 0) {
			//our player has none published, move along	
			readPublishedSuccess = true;
			StopCoroutine("FilePublishedLoop");
			yield break;
		}
		
		// Details are requested one file at a time because every request writes the same shared
		// field through the single handler. A zero ID marks a query that never returned a result,
		// so no request is sent for it.
		if (publishedQueries[publishedFileIndex].AsUInt64 != 0) {
			cloud.GetPublishedFileDetails(publishedQueries[publishedFileIndex], 0);
			
			float getFileTimer = 0f;
			
			while ((getFileTimer < 5f) && ((workShopFileDetails.Result != Result.OK) && (publishedFileIndex < publishedQueries.Length))) {
				getFileTimer += tick;
				yield return new WaitForSeconds(tick);
			}
		}
		
		cloud.CloudGetPublishedFileDetailsResult -= GetPublishedFileDetailsResult;
	
		// Whatever the slot holds after the wait is stored as is, whether that is a successful
		// answer, a failure, or the cleared default.
		publishedFileDetails[publishedFileIndex] = workShopFileDetails;
		publishedFileIndex++;
		
		if (publishedFileIndex >= publishedQueries.Length) {
			readPublishedSuccess = true;
			StopCoroutine("FilePublishedLoop");
			yield break;
		}
			
		StartCoroutine("FilePublishedLoop");
	}
	
	/// <summary>
	/// Works like ReadPublished but lists the items the user is subscribed to, newest subscription
	/// first, and fills the subscribed fields before handing off to QuerySubscribedLoop.
	/// </summary>
	public virtual IEnumerator ReadSubscribed () {
		readSubscribedSuccess = false;
	
		ICloud cloud = Steamworks.SteamInterface.Cloud;
		IUGC pub = Steamworks.SteamInterface.UGC;
		
		AccountID accountID = new AccountID(ReturnAccountID());
		uint UGCEnumerationType = 1;
		AppID creatorID = Steamworks.SteamInterface.AppID;
		AppID consumerID = Steamworks.SteamInterface.AppID;		
		UserUGCList getItemsBy = UserUGCList.Subscribed;
		EUGCMatchingUGCType matchingType = EUGCMatchingUGCType.UsableInGame;
		EUserUGCListSortOrder UGCSortOrder = EUserUGCListSortOrder.SubscriptionDateDesc;
		
		subscribedHandle = pub.CreateQueryUserUGCRequest(accountID, getItemsBy, matchingType, UGCSortOrder, creatorID, consumerID, UGCEnumerationType);
		
		pub.SendQueryUGCRequest(subscribedHandle);
		
		cloud.CloudEnumerateUserSubscribedFilesResult += EnumerateUserSubscribedFilesResult;
		cloud.EnumerateUserSubscribedFiles(0);
		float queryTimer = 0f;
		
		while ((enumSubscribedFilesResult.Result != Result.OK) && (queryTimer < 10f)) {
			queryTimer += tick;
			yield return new WaitForSeconds(tick);
		}
		
		cloud.CloudEnumerateUserSubscribedFilesResult -= EnumerateUserSubscribedFilesResult;

		if (enumSubscribedFilesResult.Result != Result.OK) {
			yield break;
		}

		totalSubscribedResults = enumSubscribedFilesResult.TotalResultCount;
		totalSubscribedResults = Mathf.Clamp(totalSubscribedResults, 0, 50);
		subscribedQueries = new PublishedFileId[totalSubscribedResults];
		subscribedFileDetails = new CloudGetPublishedFileDetailsResult[totalSubscribedResults];
		
		subscribedQueryIndex = 0;
		StartCoroutine("QuerySubscribedLoop");
	}

	public virtual IEnumerator QuerySubscribedLoop () {
	
		IUGC pub = Steamworks.SteamInterface.UGC;
		UGCGetQueryUGCResultResult queryResult = new UGCGetQueryUGCResultResult();
		float queryTimer = 0f;
		float maxTimer = Mathf.Clamp(lastQueryTimer + 2f, 2f, 10f); //loop time from previous query adjusts for network speed
		
		while ((!queryResult.Result) && (queryTimer < maxTimer) && (subscribedQueryIndex < totalSubscribedResults)) {
			queryTimer += tick;
			queryResult =  pub.GetQueryUGCResult(subscribedHandle, (uint)subscribedQueryIndex);
			yield return new WaitForSeconds(tick);
		}
		
		lastQueryTimer = queryTimer;
		
		if (subscribedQueryIndex >= totalSubscribedResults) {
			pub.ReleaseQueryUGCRequest(subscribedHandle);
			StopCoroutine("QuerySubscribedLoop");
			StartCoroutine("FileSubscribedLoop");
			yield break;
		}
		
		var fileId = new PublishedFileId();
		
		// Only a successful query writes its ID. Otherwise the slot keeps the value it got when
		// the array was created, and FileSubscribedLoop sends no details request for that value.
		if (queryResult.Result) {
			fileId = queryResult.Details.PublishedFileId;
			subscribedQueries[subscribedQueryIndex] = fileId;
		}
		
		subscribedQueryIndex++;
		
		StartCoroutine("QuerySubscribedLoop");
	}
	
	/// <summary>
	/// Follows the same one-index-per-run pattern as FilePublishedLoop, but also stops waiting as
	/// soon as the details come back FileNotFound.
	/// </summary>
	public virtual IEnumerator FileSubscribedLoop () {
		ICloud cloud = Steamworks.SteamInterface.Cloud;
		
		workShopFileDetails = new CloudGetPublishedFileDetailsResult();
		cloud.CloudGetPublishedFileDetailsResult += GetPublishedFileDetailsResult;
		
		if (subscribedQueries.Length <= 0) {
			//our player has none subscribed, move along	
			readSubscribedSuccess = true;
			StopCoroutine("FileSubscribedLoop");
			yield break;
		}
		
		if (subscribedQueries[subscribedFileIndex].AsUInt64 != 0) {
			cloud.GetPublishedFileDetails(subscribedQueries[subscribedFileIndex], 0);
			
			float getFileTimer = 0f;
			
			while ((getFileTimer < 5f) && ((workShopFileDetails.Result != Result.OK) && (workShopFileDetails.Result != Result.FileNotFound) && (subscribedFileIndex < subscribedQueries.Length))) {
				getFileTimer += tick;
				yield return new WaitForSeconds(tick);
			}
		}
		
		cloud.CloudGetPublishedFileDetailsResult -= GetPublishedFileDetailsResult;
	
		// An item that no longer exists is unsubscribed. Its details are still stored, and
		// DownloadMaps skips it because its Result is not OK.
		if (workShopFileDetails.Result == Result.FileNotFound) {
			Debug.Log("Subscribed file id "+subscribedQueries[subscribedFileIndex]+" ("+subscribedFileIndex+")"+" not found. It may have been deleted.");
			cloud.UnsubscribePublishedFile(subscribedQueries[subscribedFileIndex]);
		} 
		
		subscribedFileDetails[subscribedFileIndex] = workShopFileDetails;
		subscribedFileIndex++;
		
		if (subscribedFileIndex >= subscribedQueries.Length) {
			readSubscribedSuccess = true;
			StopCoroutine("FileSubscribedLoop");
			yield break;
		}
			
		StartCoroutine("FileSubscribedLoop");
	}
	
	/// <summary>
	/// Waits up to 20 s for the ReadSubscribed chain, then chooses which subscribed maps to fetch.
	/// It starts one DownloadPublishedFile coroutine per map and returns without waiting for them.
	/// When nothing needs fetching, it sets downloadSubscribedSuccess at once.
	/// </summary>
	public virtual IEnumerator DownloadMaps () {
		ResetVariables();
		readSubscribedSuccess = false;
		downloadSubscribedSuccess = false;

		if (Steamworks.SteamInterface == null) {
			Debug.Log("ERROR: Steam not found. Log in to download maps.");
			yield break;
		}
	
		ICloud cloud = Steamworks.SteamInterface.Cloud;
	
		StartCoroutine("ReadSubscribed");
		float readTimer = 0f;

		while (!readSubscribedSuccess && readTimer < 20f) {
			readTimer += tick;
			yield return new WaitForSeconds(tick);
		} 
		
		if (!readSubscribedSuccess) {
			Debug.Log("ERROR: Could not connect to Steam Workshop.");
			yield break;
		}
				
		UnityScript.Lang.Array mapsToUpdate = new UnityScript.Lang.Array();
		
		for (int i = 0; i < subscribedFileDetails.Length; i++) {
			
			if (subscribedFileDetails[i].Result == Result.OK) {
				// The Workshop file name is joined into a local path, so only a bare name is
				// accepted. For example, "maps/a.txt" is rejected.
				if ((subscribedFileDetails[i].PublishedFileId.AsUInt64 != 0) && IsPlainFileName(subscribedFileDetails[i].FileName)) {
	
					string levelPath = Global.directoryRoot+"Maps/"+subscribedFileDetails[i].FileName;
					
					//map doesnt exist locally
					if (!File.Exists(levelPath)) {
						mapsToUpdate.Add(subscribedFileDetails[i]);
					} else {
						//map exists locally, check if it needs updating
						bool needsUpdating = false;
					
						// The local write time, moved one minute later, is compared with the
						// Workshop update time. If the Workshop copy changed at 12:00:30 and the
						// file was written at 11:59:00, then 12:00:00 is earlier and the map is
						// fetched. A file written at 11:59:45 becomes 12:00:45 and is not.
						DateTime workshopFileTime = Global.UnixToDateTime((int)subscribedFileDetails[i].TimeUpdated);
						DateTime localFileTime = File.GetLastWriteTimeUtc(levelPath).ToLocalTime();
						localFileTime = localFileTime.AddMinutes(1);
						
						//difference in times greater than a minute?
						int timeCompare = localFileTime.CompareTo(workshopFileTime);
						
						if (timeCompare == -1) {
							needsUpdating = true;
						}
						
						//silly, but not gonna check file content
						FileInfo info = new FileInfo(levelPath);
						// A size that differs from the Workshop record also triggers a download,
						// even when the times match.
						if (subscribedFileDetails[i].FileSize != info.Length) {
							needsUpdating = true;
						}
							
						if (needsUpdating) {
							Debug.Log(subscribedFileDetails[i].FileName+" added to array.");
							mapsToUpdate.Add(subscribedFileDetails[i]);
						}
						
					}
									
				} 			
			} 			
		}
		
		// Converts the untyped list into the typed array that the download coroutines index into.
		mapsToDownload = mapsToUpdate.ToBuiltin(typeof(CloudGetPublishedFileDetailsResult)) as CloudGetPublishedFileDetailsResult[];
		
		Debug.Log(mapsToDownload.Length+" of "+subscribedFileDetails.Length+" subscribed files to be downloaded.");
		
		
		if (mapsToDownload.Length <= 0) {
			//nothing to download
			downloadSubscribedSuccess = true;
			ResetVariables();
		} else {
			// Every download starts at once, each with its own index. They can finish in any
			// order, and the downloadedMaps counter decides when all are done.
			for (int DownloadIndex = 0; DownloadIndex < mapsToDownload.Length; DownloadIndex++) {
				StartCoroutine("DownloadPublishedFile", DownloadIndex);
			}
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Accepts only a single bare file name. It rejects null or empty, "." and "..", characters
	/// invalid in file names, either slash, and any name that Path.GetFileName would shorten.
	/// "map.txt" passes; "a\\map.txt" fails.
	/// </summary>
	private static bool IsPlainFileName (string fileName) {
		if (string.IsNullOrEmpty(fileName) || fileName == "." || fileName == "..") {
			return false;
		}
		if (fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) {
			return false;
		}
		if (fileName.IndexOf('/') >= 0 || fileName.IndexOf('\\') >= 0) {
			return false;
		}
		return fileName == Path.GetFileName(fileName);
	}
	
	/// <summary>
	/// Stops every coroutine in the download chain by name, then clears state and detaches
	/// handlers. The static success flags are left as they are.
	/// </summary>
	public virtual void CancelDownloadMaps () {
		StopCoroutine("DownloadMaps");
		StopCoroutine("ReadSubscribed");
		StopCoroutine("DownloadPublishedFile");
		StopCoroutine("FileSubscribedLoop");
		StopCoroutine("QuerySubscribedLoop");
		ResetVariables();
	}
	
	/// <summary>
	/// Starts the transfer, waits one second, then polls progress every tick. After that it reads
	/// exactly FileSize bytes and saves them through Global.WriteMapBytes under the Workshop file
	/// name.
	/// </summary>
	public virtual IEnumerator DownloadPublishedFile (int downloadIndex) {
		ICloud cloud = Steamworks.SteamInterface.Cloud;
			
		var download = mapsToDownload[downloadIndex];
			
		cloud.UGCDownload(download.File, 0);
		
		CloudGetUGCDownloadProgressResult downloadProgressResult = cloud.GetUGCDownloadProgress(download.File);
		
		yield return new WaitForSeconds(1f);
		
		float downloadTimer = 0f;
				
		// The loop waits until the transfer has started and the reported bytes reach the expected
		// size, or 20 seconds pass; the one-second pause before it gives the transfer time to start.
		while ((downloadTimer < 20f) && ((downloadProgressResult.bytesExpectedSender == 0) || (downloadProgressResult.bytesDownloadedSender  < downloadProgressResult.bytesExpectedSender))) {
			downloadTimer += tick;
			downloadProgressResult = cloud.GetUGCDownloadProgress(download.File);
			yield return new WaitForSeconds(tick);
		}
		
		// The buffer is sized from the Workshop details, not from the progress report, so any
		// difference in the read count fails this map.
		byte[] fileBytes = new byte[download.FileSize];
		UGCHandle readHandle = download.File;
		
		int read = cloud.UGCRead(readHandle, fileBytes, 0, UGCReadAction.ReadContinueUntilFileEnd);
		
		// A short read is not saved, so no partial map is left to pass the size check later.
		if (read != download.FileSize) {
			Debug.Log("ERROR: Could not download Workshop file: "+download.FileName);
			// Returning here skips the counter below, so a single failed map keeps
			// downloadSubscribedSuccess false for the whole batch.
			yield break;
		}
		
		yield return new WaitForSeconds(1f);
		
		string savedName = Global.WriteMapBytes(download.FileName, fileBytes, true);
		Debug.Log("Downloaded Workshop file: "+download.FileName);
		
		// Success is set when every download has finished.
		if (++downloadedMaps >= mapsToDownload.Length) {
			downloadSubscribedSuccess = true;
			ResetVariables();
		}
	}
	
	/// <summary>
	/// Stores every result, OK or not, so the subscribed details loop can see FileNotFound and stop
	/// waiting early.
	/// </summary>
	public virtual void GetPublishedFileDetailsResult (CloudGetPublishedFileDetailsResult value, bool success) {
		workShopFileDetails = value;
		if (value.Result != Result.OK) {
			Debug.Log("Failed to retreive Workshop file info.");
		}
	}
	
	/// <summary>
	/// Keeps only an OK value. A failure leaves the field at its default, so the loop polling it
	/// waits until its timeout.
	/// </summary>
	public virtual void EnumerateUserPublishedFilesResult (CloudEnumerateUserPublishedFilesResult value, bool success) {
		enumPublishedFilesResult = new CloudEnumerateUserPublishedFilesResult();
		if (value.Result == Result.OK) {
			enumPublishedFilesResult = value;
		} else {
			Debug.Log("Failed to enumerate published Workshop files.");
		}
	}
	
	public virtual void EnumerateUserSubscribedFilesResult (CloudEnumerateUserSubscribedFilesResult value, bool success) {
		enumSubscribedFilesResult = new CloudEnumerateUserSubscribedFilesResult();
		if (value.Result == Result.OK) {
			enumSubscribedFilesResult = value;
		} else {
			Debug.Log("Failed to enumerate subscribed Workshop files.");
		}
	}
	
	/// <summary>
	/// Same rule as the enumeration handlers: only an OK value is kept, so PublishMap keeps waiting
	/// otherwise.
	/// </summary>
	public virtual void UpdatePublishedFileResult (CloudUpdatePublishedFileResult value, bool success) {
		updateFileResult = new CloudUpdatePublishedFileResult();
		if (value.Result == Result.OK) {
			updateFileResult = value;
		} else {
			Debug.Log("Failed to update Workshop file.");
		}
	}
	
	public virtual void PublishFileResult (CloudPublishFileResult value, bool success) {
		publishFileResult = new CloudPublishFileResult();
		if (value.Result == Result.OK) {
			publishFileResult = value;
		} else {
			Debug.Log("Failed to publish Workshop file.");
		}
	}
	
	/// <summary>
	/// Builds the ID from the decimal string of GetSteamID using Global helpers, then casts it to
	/// uint for the AccountID that both queries use.
	/// </summary>
	public virtual UInt32 ReturnAccountID () {
		uint accountID = 0;
		
		//account ids = steammid - 76561197960265728
		IUser user = Steamworks.SteamInterface.User;
		String steamIDString = user.GetSteamID().ToString();
		steamIDString = Global.StringSum(steamIDString, "-76561197960265728");
		accountID = (uint)Global.StringToInt(steamIDString);
		
		return accountID;
	}
	
	public virtual void Main () {}
}
