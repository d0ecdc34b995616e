/*
 * Drives the patch flow on Unity's main thread: StartPatch asks the server for the version list,
 * PatchCheckRoutine parses it into fileList_ and checks each entry against local files, Download
 * fetches missing bundles one at a time through AssetBundleMgr callbacks, and Load then loads
 * every listed bundle in order, removing entries until the list is empty. WaitPatchProcess is a
 * second download path that hands the same list to PatchDownloader on a worker thread and polls
 * its phase every frame. Progress and results reach the caller only through SendMessage on the
 * listener given to StartPatch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class PatchSystem : SingletonMono_DestoryType<PatchSystem>
{
	public static string base_url = "http://patch-cdn.example/monstertamer/";
    
    public static string url { get { return base_url + "Android/"; } }
    
    public static string GetVersionPath() { return url + "v" + Plugins.common.bundleVersion + "/"; }

	public static string GetBundlePath() {	return GetVersionPath() + "Bundle/"; }


	private GameObject eventListener_;

	private int curCount_		= 0;	
	private int totalCount_		= 0;
    

	private bool isDownloadAll_= false;

	/// <summary>
	/// One patch entry. Because it is a struct, an entry read from fileList_ is a copy and must be
	/// written back after isExist changes.
	/// </summary>
	public struct sVersionInfo
	{
		public string file;
		public string hash;		
		public string simple_hash;
		public long file_size;

		public string subdir;
		public bool isExist;
	}

	private	List<sVersionInfo> fileList_ = new List<sVersionInfo>();	

	private System.Threading.Thread patchThread;
	private PatchDownloader downloader;

	/// <summary>
	/// Clears the list and counters before the request; the listener must stay alive, since every
	/// later stage sends messages to it.
	/// </summary>
	public void StartPatch( GameObject eventListener )
	{	
		eventListener_ = eventListener;
		
		fileList_.Clear();
		
		curCount_ = 0;
		totalCount_ = 0;

		SendGetVersion();   
	}

	private void SendGetVersion()
	{
		string url = "getversion?platform=";
		url += "Android";
		url += string.Format("&ver={0}", Plugins.common.bundleVersion);
        
		WWWUtil.instance.Get2(url, gameObject, "onDownloadPatchList", string.Empty);
	}

	/// <summary>
	/// True only after LoadNextFile has removed every entry, or before any list has arrived.
	/// </summary>
	public bool IsFinishPatch()
	{
		return GetFileListCount() == 0;
	}

	private int GetFileListCount()
	{
		return fileList_.Count;
	}

	public static string GetUpdateListFileName() {	return		"updatelist.txt";	}

	private void onDownloadPatchList(string text)
	{		
		if(WWWUtil.IsError(text))
		{			
			// The OK button resends the version request and the other button calls LoadTitle.
			PopupUI.instance.ShowOkCancel(Localization.Localize("ERROR1"), gameObject, "SendGetVersion", "LoadTitle");
			return;
		}
		
		StartCoroutine(PatchCheckRoutine(text));
	}
    
	/// <summary>
	/// Reads the objects under "data" field by field into one reused info; each closing brace
	/// decides whether to keep the entry and then waits a frame. Fields missing from an object keep
	/// the previous object's values. Paths without a slash are root bundles, and paths with a slash
	/// are kept only if they contain the current language folder: with code "en", "en/title.bundle"
	/// becomes file "title.bundle" in subdir "en/", while "fr/title.bundle" is dropped.
	/// </summary>
	private IEnumerator PatchCheckRoutine(string text)
	{
		var subdir = LocalizationModule.GetLanguageCode() + "/";
		var dir = AssetBundleMgr.GetBundleLocalPath() + subdir;		
		if(!Directory.Exists( dir ))
		{			
			Directory.CreateDirectory(dir);
		}
		
		sVersionInfo info = new sVersionInfo();		
		
		LitJson.JsonReader jr = new LitJson.JsonReader(text);
		
		while(jr.Read())
		{
			if(JsonUtil.IsPropertyName(jr, "data"))
			{
				while(jr.Read())
				{					
					if(JsonUtil.IsObjectStartToken(jr))
					{
					}
					else if(JsonUtil.IsObjectEndToken(jr))
					{
						// i18n
						if (!info.file.Contains("/"))
						{
							info.subdir = string.Empty;
							info.isExist = AssetBundleMgr.IsExist(info.subdir + info.file, info.hash, info.simple_hash, info.file_size);
							fileList_.Add(info);
						}
						else
						{
							if (info.file.Contains(subdir))
							{
								info.file = Path.GetFileName(info.file);

								info.subdir = subdir;
								
								info.isExist = AssetBundleMgr.IsExist(info.subdir + info.file, info.hash, info.simple_hash, info.file_size);
								
								fileList_.Add(info);
							}
						}
						
						yield return 0;						
					}
					else if(JsonUtil.IsPropertyName(jr, "file"))
					{						
						info.file = JsonUtil.GetValue(jr);
					}
					else if(JsonUtil.IsPropertyName(jr, "hash"))
					{											
						info.hash = JsonUtil.GetValue(jr);
					}
					else if(JsonUtil.IsPropertyName(jr, "simple_hash"))
					{											
						info.simple_hash = JsonUtil.GetValue(jr);
					}
					else if(JsonUtil.IsPropertyName(jr, "file_size"))
					{												
						info.file_size = JsonUtil.GetValueLong(jr);
					}					
				}	
			}
		}
		
		ExcuteDownload();		
	}
	    
    private void ExcuteDownload()
    {
        Download();
    }

	/// <summary>
	/// Same parsing for a reply of bare objects without a "data" wrapper; every entry goes in the
	/// language folder, and the whole reply is parsed in one frame.
	/// </summary>
	private void onLangDownloadPatchList(string text)
	{
		var subdir = LocalizationModule.GetLanguageCode() + "/";
		var dir = AssetBundleMgr.GetBundleLocalPath() + subdir;
		if(!Directory.Exists( dir ))
		{			
			Directory.CreateDirectory(dir);
		}
		
		sVersionInfo info = new sVersionInfo();

		LitJson.JsonReader jr = new LitJson.JsonReader(text);
		
		while(jr.Read())
		{
			if (JsonUtil.IsObjectStartToken(jr))
			{
			}
			else if (JsonUtil.IsObjectEndToken(jr))
			{
				info.subdir = subdir;
				
				info.isExist = AssetBundleMgr.IsExist(info.subdir + info.file, info.hash, info.simple_hash, info.file_size);
				fileList_.Add(info);
			}
			else if (JsonUtil.IsPropertyName(jr, "file"))
			{
				info.file = JsonUtil.GetValue(jr);
			}
			else if (JsonUtil.IsPropertyName(jr, "hash"))
			{											
				info.hash = JsonUtil.GetValue(jr);
			}
			else if (JsonUtil.IsPropertyName(jr, "simple_hash"))
			{											
				info.simple_hash = JsonUtil.GetValue(jr);
			}
			else if (JsonUtil.IsPropertyName(jr, "file_size"))
			{												
				info.file_size = JsonUtil.GetValueLong(jr);
			}
		}
		
		ExcuteDownload();
	}
	
	/// <summary>
	/// Counts missing entries; with none it goes straight to Load, otherwise it reports the count
	/// through OnPatchStarted and starts the one-by-one download chain.
	/// </summary>
	private void Download()
	{
		totalCount_ = 0;
        
		foreach(sVersionInfo info in fileList_)
		{
			if(!info.isExist)
			{
			    totalCount_++;
			}
		}
		
		isDownloadAll_ = CheckDownloadAll();
		
		if(isDownloadAll_)
		{
			totalCount_ = 1;
			sVersionInfo info = new sVersionInfo ();
            info.file = "all.zip";
			fileList_.Insert(0, info);			
		}		
		else 
		{
			DeleteAllZipFile();
		}
		
		if(totalCount_ > 0)
		{
			eventListener_.SendMessage("OnPatchStarted", totalCount_);
			
			DownloadNextFile();
		}
		else
		{
			Load();
		}
	}

	/// <summary>
	/// Runs PatchDownloader.Do on a new thread over fileList_ itself and turns its phase into
	/// listener messages once per frame until running goes false. Afterwards a disk-full failure
	/// (errorCode 2) offers only Quit, other failures offer a retry, and on success the files are
	/// checked again, starting another round while any are still missing and loading them
	/// otherwise.
	/// </summary>
	private IEnumerator WaitPatchProcess()
	{
		downloader = new PatchDownloader(AssetBundleMgr.GetBundleLocalPath(), GetBundlePath());
		PatchDownloader current = downloader;
		patchThread = new System.Threading.Thread(downloader.Do);
		downloader.SetFileList(fileList_);
		ProgressUI.instance.Show();

		patchThread.Start();

		yield return null;

		
		String remainInfo = string.Empty;
		eventListener_.SendMessage("OnPatchStarted", 1);
		while (downloader.isRunning == true)
		{
			switch(downloader.phase)
			{
			case PatchDownloader.PHASE.ReadyPatch:
				break;
            case PatchDownloader.PHASE.StartPatch:
				break;
			case PatchDownloader.PHASE.DownloadPatch:
				remainInfo = string.Format(Localization.Localize("PATCH5"), downloader.curCount, downloader.totalCount);
				eventListener_.SendMessage("OnPatchDownloadStarted", remainInfo);
				break;
			case PatchDownloader.PHASE.ParseHeader:
				break;
			case PatchDownloader.PHASE.Download:
				remainInfo = string.Format(Localization.Localize("PATCH3"), string.Format("{0:#0.00}", downloader.progress * 100.0f), downloader.curCount, downloader.totalCount);
				eventListener_.SendMessage("OnPatchDownloadProgress", remainInfo);
				break;
			case PatchDownloader.PHASE.Unzip:
				remainInfo = Localization.Localize("PATCH6");
				eventListener_.SendMessage("OnPatchDownloadProgress", remainInfo);
				break;
			case PatchDownloader.PHASE.EndedDownload:
				remainInfo = string.Empty;
				eventListener_.SendMessage("OnPatchDownloadEnded", remainInfo);
				break;
			}
			yield return null;
		}
		patchThread.Join();
		patchThread = null;		
		eventListener_.SendMessage("OnClearText");

		ProgressUI.instance.Hide();

		if (downloader.isFailed)
		{
			if (downloader.errorCode == 2)
			{
				PopupUI.instance.ShowOk(Localization.Localize("PATCH7"), gameObject, "Quit");
			}
			else
			{
				PopupUI.instance.ShowOkCancel(Localization.Localize("PATCH4"), gameObject, "OnRetry", "LoadTitle");
			}
		}
		else
		{
			if (CheckDownloadedFiles() > 0)
			{
				StartCoroutine(WaitPatchProcess());
			}
			else
			{
				Load();
			}
		}
		// current holds this round's downloader: a follow-up round started above has already run
		// up to its first yield and stored a new instance in downloader, which must not be
		// cleared.
		current.Dispose();
		if (downloader == current)
		{
			downloader = null;
		}
	}

	void OnRetry()
	{
		if (CheckDownloadedFiles() > 0)
		{
			StartCoroutine(WaitPatchProcess());
		}
		else
		{
			Load();
		}
	}
	
	private void DeleteAllZipFile()
	{
		var file = AssetBundleMgr.GetBundleLocalPath() + "all.zip";
		if(File.Exists(file))
		{
			File.Delete(file);
		}
	}	

	// no use
	private bool CheckDownloadAll()
	{
		return false;
	}
    
	/// <summary>
	/// Checks every entry against local files again, stores the new isExist back into the list, and
	/// returns how many are still missing.
	/// </summary>
	private int CheckDownloadedFiles()
	{
		int fileDownloadCount = 0;
		for(int i = 0; i < fileList_.Count; i++)
		{
			var info = fileList_[i];
			info.isExist = AssetBundleMgr.IsExist(info.subdir + info.file, info.hash, info.simple_hash, info.file_size);
			
			if(!info.isExist)
			{
				fileDownloadCount++;
			}
			
			fileList_[i] = info;
		}
		return fileDownloadCount;
	}
	
	/// <summary>
	/// Deletes leftover archives, then loads bundles from the front of fileList_; from here
	/// totalCount_ counts bundles to load, not downloads.
	/// </summary>
	private void Load()
	{	
		DeleteZipFiles();
		
		eventListener_.SendMessage("OnPatchStarted", fileList_.Count);		
		
		ProgressUI.instance.Show();
		
		curCount_ = 0;
		totalCount_ = fileList_.Count;	
		LoadNextFile();	
	}

    /// <summary>
    /// Picks the first missing entry; its remote name is its hash plus .zip under its subdir.
    /// curCount_ is that file's position among the downloads, so with totalCount_ 5 and 3 files
    /// still missing it is 3.
    /// </summary>
    private void DownloadNextFile()
    {
        String url = null;
		String subdir = null;
        foreach (sVersionInfo info in fileList_)
        {
            if (!info.isExist)
            {
                url = GetBundlePath() + info.subdir + info.hash + ".zip";
				subdir = info.subdir;
                break;
            }
        }

        if (url == null)
        {
            Load();
            return;
        }

        if (isDownloadAll_)
        {
            curCount_ = 1;
        }
        else
        {
            int fileDownloadCount = 0;
            for (int i = 0; i < fileList_.Count; i++)
            {
                if (!fileList_[i].isExist)
                {
                    fileDownloadCount++;
                }
            }
            curCount_ = totalCount_ - fileDownloadCount + 1;
        }
        eventListener_.SendMessage("OnPatchDownloadStarted", curCount_);

		SingletonMono<AssetBundleMgr>.Instance.DownloadBundle(url, subdir, gameObject, "onAssetBundleDownloaded");
    }

    /// <summary>
    /// On success only the first missing entry is checked again before the next pick, so if it
    /// still doesn't match on disk the same entry is requested again. An error ends the chain after
    /// OnPatchDownloadFailed.
    /// </summary>
    private void onAssetBundleDownloaded(string error)
    {
        if (string.IsNullOrEmpty(error))
        {
            eventListener_.SendMessage("OnPatchDownloadEnded", curCount_);
            if (isDownloadAll_)
            {
                isDownloadAll_ = false;
                fileList_.RemoveAt(0);
                CheckDownloadedFiles();
                Download();
            }
            else
            {
                for (int i = 0; i < fileList_.Count; i++)
                {
                    if (!fileList_[i].isExist)
                    {
                        sVersionInfo info = fileList_[i];
                        info.isExist = AssetBundleMgr.IsExist(info.subdir + info.file, info.hash, info.simple_hash, info.file_size);
                        fileList_[i] = info;
                        break;
                    }
                }
                DownloadNextFile();
            }
        }
        else
        {
            eventListener_.SendMessage("OnPatchDownloadFailed");
        }
    }

    private void onPatchDownloadProgress(float progress)
    {
        eventListener_.SendMessage("OnPatchDownloadProgress", progress);
    }
    
	/// <summary>
	/// Loads fileList_[0]; onAssetBundleLoaded removes it and calls back here, so the list empties
	/// by one bundle per callback. An empty list ends the patch, hides the progress UI and forces a
	/// collection.
	/// </summary>
	private void LoadNextFile()
	{		
		if(fileList_.Count == 0)
		{
			eventListener_.SendMessage("OnPatchEnded");
			
			ProgressUI.instance.Hide();

			System.GC.Collect(0, System.GCCollectionMode.Forced);
			System.GC.WaitForPendingFinalizers();
			return;
		}
        
		SingletonMono<AssetBundleMgr>.Instance.LoadBundle(fileList_[0].subdir + fileList_[0].file, gameObject, "onAssetBundleLoaded");
	}
    
    private void onAssetBundleLoaded(string error)
    {
        // The error argument is ignored, so a bundle that failed to load still counts and is
        // removed.
        curCount_++;
		eventListener_.SendMessage ("OnPatchLoadProgress", (float)curCount_);
			
        fileList_.RemoveAt(0);
        
        LoadNextFile();
    }	

	#region Contorol of ThreadDonwloader
	void OnDestroy()
	{
		if (patchThread != null)
		{			
			patchThread.Abort();
			patchThread = null;
		}
	}

	/// <summary>
	/// Passes the app's pause state on; PatchDownloader reads it only when Do finishes, to decide
	/// whether to show a notification.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if (downloader != null)
		{
			downloader.isPause = pause;						
		}
	}
	#endregion

	/// <summary>
	/// Deletes .zip files directly in the bundle folder, not in its subfolders, and skips any file
	/// that can't be deleted.
	/// </summary>
	private void DeleteZipFiles()
	{
		DirectoryInfo dirInfo = new DirectoryInfo(AssetBundleMgr.GetBundleLocalPath());
		FileInfo[] zipFiles = dirInfo.GetFiles("*.zip");
				
		foreach(FileInfo zip in zipFiles)
		{		
			try
			{			
				zip.Delete();
			}
			catch(System.Exception)
			{			
			}	
		}
	}		
}
