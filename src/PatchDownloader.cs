/*
 * Downloads each missing patch archive with a hand-built HTTP/1.1 GET over a raw socket and
 * unpacks it into the local bundle folder, and is meant to run on a worker thread started on Do.
 * For every missing entry DownloadPatch calls Download, which repeats SendRequest while the server
 * redirects; SendRequest chains ReadHeader, ParseHeader and DownloadFile, and Unzip then extracts
 * and deletes the archive. Another thread polls the volatile counters, progress and phase, and
 * every failure only sets data_.failed, which each step checks before going on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

public class PatchDownloader : IDisposable
{
	public enum PHASE
	{
		ReadyPatch		= 0,
		StartPatch		= 1,
		DownloadPatch	= 2,
		ParseHeader		= 3,
		Download		= 4,
		Unzip			= 5,
		EndedDownload	= 6,
	}

	private WWWData data_;
	private string bundleLocalPath_;
	private string bundlePath_;
	private bool isDownloadAll_;

	private Uri url;
	private string host;
	private Socket client;
	private BinaryReader reader;
	private NetworkStream ns;
	private StringBuilder responce;
	private byte[] buffers;

	private volatile float progress_;
	private volatile bool running;

	private List<PatchSystem.sVersionInfo> fileList_;

	private volatile int totalCount_;
	private volatile int curCount_;
	private volatile int failedCount_;
	private volatile bool isPause_;

	/// <summary>
	/// Decremented by both Download and DownloadPatch and never reset, so the whole run gets at
	/// most two extra attempts, not two per file.
	/// </summary>
	private int retryCount = 2;
	private object thisLock = new object();
	private volatile PHASE phase_ = PHASE.ParseHeader;

	public PatchDownloader(string bundleLocalPath, string bundlePath)
	{
		bundleLocalPath_ = bundleLocalPath;
		bundlePath_ = bundlePath;

		data_ = new WWWData();
		data_.failed = false;
		data_.failedReason = 0;

		responce = new StringBuilder();
		// Shared by DownloadFile and Unzip, which never run at the same time.
		buffers = new byte[81920];
	}

	public float progress { get { return progress_; } }

	public bool isRunning { get { return running; } }

	public int totalCount { get { return totalCount_; } }

	public int curCount { get { return curCount_; } }

	public int failedCount { get { return failedCount_; } }

	public bool isFailed
	{
		get
		{
			if (data_ != null)
			{
				return data_.failed;
			}
			return false;
		}
	}

	public int errorCode
	{
		get
		{
			if (data_ != null)
			{
				return data_.failedReason;
			}
			return 0;
		}
	}

	public bool isPause
	{
		get { return isPause_; }
		set
		{
			lock (thisLock)
			{
				isPause_ = value;
			}
		}
	}

	public PHASE phase
	{
		get { return phase_; }
		set
		{
			lock (thisLock)
			{
				phase_ = value;
			}
			Debug.Log(value.ToString());
			Thread.Sleep(1);
		}
	}

	~PatchDownloader()
	{
		Dispose(false);
	}

	private void Dispose(bool disposing)
	{
		ReleaseDownload();
		data_ = null;
		buffers = null;
		responce = null;
		thisLock = null;
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Closes reader, stream and socket and nulls each, so a later call skips whatever is already
	/// closed, as happens between redirects and again in Download's finally block; socket errors
	/// are logged, not thrown.
	/// </summary>
	private void ReleaseDownload()
	{
		if (reader != null)
		{
			reader.Close();
			reader = null;
		}

		if (ns != null)
		{
			ns.Flush();
			ns.Close();
			ns.Dispose();
			ns = null;
		}

		if (client != null)
		{
			try
			{
				client.Disconnect(false);
				client.Close();
				client = null;
			}
			catch (Exception e)
			{
				Debug.LogError(e);
			}
		}
	}

	public void SetFileList(List<PatchSystem.sVersionInfo> list)
	{
		fileList_ = list;
	}

	/// <summary>
	/// Reads the response head one character at a time: a line ends at '\r', the following '\n' is
	/// read and dropped, and the line is stored with CRLF restored; the blank line that ends the
	/// head stops the loop. Transient read errors get four retries 100 ms apart, and any other
	/// error sets data_.failed and returns the partial text.
	/// </summary>
	private string ReadHeader()
	{
		responce.Remove(0, responce.Length);

		StringBuilder line = new StringBuilder();
		char ch;
		int readCount = 0;
		int retry = 0;

		do
		{
			line.Remove(0, line.Length);
			ch = '\0';
			retry = 0;

			while (true)
			{
				try
				{
					readCount++;
					ch = reader.ReadChar();
					retry = 0;
				}
				catch (Exception e)
				{
					if (!(AssetBundleMgr.IsTryAgain(e) && ++retry < 5))
					{
						Debug.LogError(e);
						data_.failed = true;
						break;
					}
					Thread.Sleep(100);
					continue;
				}

				if (ch == '\r')
				{
					break;
				}

				line.Append(ch);

				if (readCount % 15 == 0)
				{
					Thread.Sleep(1);
				}
			}

			if (data_.failed)
			{
				break;
			}

			retry = 0;
			while (true)
			{
				try
				{
					ch = reader.ReadChar();
					break;
				}
				catch (Exception e)
				{
					if (!(AssetBundleMgr.IsTryAgain(e) && ++retry < 5))
					{
						Debug.LogError(e);
						data_.failed = true;
						break;
					}
					Thread.Sleep(100);
				}
			}

			if (data_.failed)
			{
				break;
			}

			responce.AppendFormat("{0}\r\n", line.ToString());
		}
		while (line.Length > 0);

		return responce.ToString();
	}

	/// <summary>
	/// Classifies the head by substring search: 0 means a body follows and contentLength is set; 1
	/// means a 416 with the output file present; -1 means a 302 whose Location is now in url and
	/// host; -2, -3 and -4 are failures that also set data_.failed.
	/// </summary>
	private int ParseHeader(string header, string outputFilePath, out int contentLength)
	{
		contentLength = 0;

		if (header.Contains("302 Found"))
		{
			Regex locationRegex = new Regex("(?<=Location:\\s)h.*", RegexOptions.IgnoreCase);
			string location = locationRegex.Match(header).Value;
			Debug.Log("REDIRECT " + location);
			url = new Uri(location);
			host = url.Host;
			return -1;
		}

		// Any "zip" in the head, such as a zip content type, counts as a body, which then needs a
		// Content-Length that parses as an int.
		if (header.Contains("zip"))
		{
			Regex lengthRegex = new Regex("(?<=Content-Length:\\s)\\d+", RegexOptions.IgnoreCase);
			if (!int.TryParse(lengthRegex.Match(header).Value, out contentLength))
			{
				data_.failed = true;
				return -2;
			}
		}
		else if (header.Contains("416 Request"))
		{
			// A 416 answers a Range that starts past the file's end, so an existing local file is
			// taken as complete.
			if (!File.Exists(outputFilePath))
			{
				data_.failed = true;
				return -3;
			}
			return 1;
		}
		else
		{
			Debug.Log("failed to check header");
			data_.failed = true;
			return -4;
		}

		return 0;
	}

	/// <summary>
	/// Writes the body from byte length onward, keeping the earlier bytes and overwriting the rest.
	/// It stops after contentLength bytes, after 10 seconds without data, on a full disk
	/// (failedReason 2) or on the fifth failed attempt at a transient error. Progress counts the
	/// kept prefix: offset 1000, contentLength 3000 and 1500 bytes received give 2500 / 4000 =
	/// 0.625.
	/// </summary>
	private void DownloadFile(int length, int contentLength, string outputFilePath)
	{
		using (FileStream output = new FileStream(outputFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
		{
			if (length > 0)
			{
				output.Seek(length, SeekOrigin.Begin);
			}

			long received = 0;
			int read = 0;
			long lastReceiveTime = CommonUtil.GetCurrentTimestampMilliseconds();
			int retry = 0;

			Array.Clear(buffers, 0, buffers.Length);

			while (received < contentLength)
			{
				try
				{
					if (!ns.CanRead || !output.CanWrite)
					{
						Thread.Sleep(100);
						continue;
					}

					if (ns.DataAvailable)
					{
						lastReceiveTime = CommonUtil.GetCurrentTimestampMilliseconds();
						read = ns.Read(buffers, 0, buffers.Length);
						received += read;
						output.Write(buffers, 0, read);
						progress_ = (float)(received + length) / (float)(contentLength + length);
					}
					else
					{
						long now = CommonUtil.GetCurrentTimestampMilliseconds();
						if (now - lastReceiveTime >= 10000L)
						{
							Debug.Log("Timeout");
							data_.failed = true;
							break;
						}
					}
					retry = 0;
				}
				catch (Exception e)
				{
					if (AssetBundleMgr.IsDiskFull(e))
					{
						data_.failed = true;
						data_.failedReason = 2;
						break;
					}

					if (!(AssetBundleMgr.IsTryAgain(e) && ++retry < 5))
					{
						Debug.LogError(e);
						data_.failed = true;
						break;
					}
					Thread.Sleep(100);
				}
			}

			output.Flush();
			output.Close();
		}
	}

	/// <summary>
	/// Forces the .zip extension on data_.url, then calls SendRequest until it stops reporting a
	/// redirect, releasing the socket before each reconnect to the url and host it stored. A failed
	/// attempt starts again from the original URL while retryCount lasts.
	/// </summary>
	private void Download(string outputFilePath)
	{
		long resumeMargin = 1500L;

		try
		{
			phase = PHASE.ParseHeader;

			while (true)
			{
				url = new Uri(Path.ChangeExtension(data_.url, "zip"));
				host = url.Host;

				while (SendRequest(outputFilePath, resumeMargin))
				{
					ReleaseDownload();
				}

				if (data_.failed && --retryCount >= 0)
				{
					data_.failed = false;
					ReleaseDownload();
					continue;
				}
				break;
			}
		}
		catch (Exception e)
		{
			Debug.LogError(e);
			data_.failed = true;
		}
		finally
		{
			ReleaseDownload();
		}
	}

	// Returns true when the server redirected the request to another location.
	private bool SendRequest(string outputFilePath, long resumeMargin)
	{
		client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
		client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, 10000);
		client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 10000);

		// Connecting to port 80 is retried four times on transient errors; any other error fails
		// the download without a redirect.
		int connectRetry = 0;
		while (true)
		{
			try
			{
				client.Connect(host, 80);
				break;
			}
			catch (Exception e)
			{
				if (AssetBundleMgr.IsTryAgain(e) && ++connectRetry < 5)
				{
					Thread.Sleep(100);
					continue;
				}
				Debug.Log(e);
				data_.failed = true;
				return false;
			}
		}

		// Resumes resumeMargin bytes before the end of the local file: a 10000-byte partial file
		// gives Range bytes=8500-, and a file of 1500 bytes or less restarts at 0.
		long offset = AssetBundleMgr.GetFileSize(outputFilePath);
		if (offset <= resumeMargin)
		{
			offset = 0L;
		}
		else
		{
			offset -= resumeMargin;
		}

		string request = string.Format("GET {0} HTTP/1.1\r\nHost: {1}\r\nUser-Agent: Monster\r\nCache-Control: no-cache\r\nRange: bytes={2}-\r\nConnection: close\r\n\r\n", url.PathAndQuery, host, offset);
		Debug.Log(request);

		byte[] requestBytes = Encoding.UTF8.GetBytes(request);
		ns = new NetworkStream(client);
		ns.Write(requestBytes, 0, requestBytes.Length);

		reader = new BinaryReader(ns, Encoding.UTF8);

		string header = ReadHeader();
		if (data_.failed)
		{
			return false;
		}

		Debug.Log(header);

		int contentLength;
		int result = ParseHeader(header, outputFilePath, out contentLength);
		// A 416 with a local file skips the body and leaves that file for Unzip.
		if (result == 1)
		{
			return false;
		}

		if (result == -1)
		{
			return true;
		}

		if (data_.failed)
		{
			return false;
		}

		phase = PHASE.Download;
		DownloadFile((int)offset, contentLength, outputFilePath);
		return false;
	}

	/// <summary>
	/// Worker-thread entry point. Counts the entries without isExist as totalCount, then downloads
	/// them in list order, stopping at the first failure or when curCount reaches totalCount.
	/// running goes false only at the end, which is what the polling side waits for; fileList_ is
	/// the caller's List instance, not a copy.
	/// </summary>
	public void Do()
	{
		running = true;
		phase = PHASE.ReadyPatch;

		totalCount_ = 0;
		foreach (PatchSystem.sVersionInfo info in fileList_)
		{
			if (!info.isExist)
			{
				totalCount_++;
			}
		}

		isDownloadAll_ = CheckDownloadAll();

		if (isDownloadAll_)
		{
			totalCount_ = 1;
			PatchSystem.sVersionInfo info = new PatchSystem.sVersionInfo();
			info.file = "all.zip";
			fileList_.Insert(0, info);
		}
		else
		{
			DeleteAllZipFile();
		}

		phase = PHASE.StartPatch;

		if (totalCount_ > 0)
		{
			foreach (PatchSystem.sVersionInfo info in fileList_)
			{
				if (!info.isExist)
				{
					curCount_++;
					phase = PHASE.DownloadPatch;

					data_.url = bundlePath_ + info.subdir + info.file;
					data_.failed = false;
					data_.failedReason = 0;

					DownloadPatch();

					if (data_.failed)
					{
						break;
					}

					if (totalCount == curCount)
					{
						break;
					}
				}
			}

			if (isDownloadAll_)
			{
				isDownloadAll_ = false;
				fileList_.RemoveAt(0);
			}
		}

		// If the app was sent to the background during the run, a local notification is shown when
		// the run ends.
		if (isPause)
		{
			Plugins.common.ShowLocalNotification(LocalizationModule.Get("PATCH15"), LocalizationModule.Get("PATCH16"));
		}

		running = false;
	}

	/// <summary>
	/// Saves the archive in the bundle folder under the URL's file name with a .zip extension,
	/// retries Download while retryCount lasts, unzips on success and counts every failure in
	/// failedCount.
	/// </summary>
	private void DownloadPatch()
	{
		try
		{
			string fileName = Path.ChangeExtension(Path.GetFileName(data_.url), "zip");
			string outputFilePath = bundleLocalPath_ + fileName;

			Download(outputFilePath);

			while (data_.failed && --retryCount >= 0)
			{
				data_.failed = false;
				Download(outputFilePath);
			}

			if (data_.failed)
			{
				return;
			}

			Unzip(outputFilePath);
			phase = PHASE.EndedDownload;
		}
		catch (Exception e)
		{
			Debug.LogError(e);
			data_.failed = true;
		}
		finally
		{
			if (data_.failed)
			{
				failedCount_++;
			}
		}
	}

	private void DeleteAllZipFile()
	{
		string file = bundleLocalPath_ + "all.zip";
		if (File.Exists(file))
		{
			File.Delete(file);
		}
	}

	private bool CheckDownloadAll()
	{
		return false;
	}

	/// <summary>
	/// Resolves both paths to full form and requires the entry path to begin with the bundle root.
	/// The root gets a trailing separator first, so with root /data/Bundle/ the path
	/// /data/BundleX/a is rejected instead of matching by prefix.
	/// </summary>
	private bool IsInsideBundleFolder(string path)
	{
		string root = Path.GetFullPath(string.IsNullOrEmpty(bundleLocalPath_) ? "." : bundleLocalPath_);
		if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
		{
			root += Path.DirectorySeparatorChar;
		}
		string fullPath = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path);
		return fullPath.StartsWith(root, StringComparison.Ordinal);
	}

	/// <summary>
	/// Extracts each entry into the bundle folder, replacing existing files and skipping entries
	/// that resolve outside it. Errors set data_.failed (failedReason 2 for a full disk), and the
	/// finally block closes open streams and deletes the archive whether or not extraction
	/// succeeded.
	/// </summary>
	private void Unzip(string file)
	{
		phase = PHASE.Unzip;

		FileStream input = null;
		ZipInputStream zip = null;
		FileStream output = null;
		ZipEntry entry = null;

		try
		{
			input = new FileStream(file, FileMode.Open);
			zip = new ZipInputStream(input);
			entry = zip.GetNextEntry();

			Array.Clear(buffers, 0, buffers.Length);

			while (entry != null)
			{
				string path = bundleLocalPath_ + entry.Name;
				if (!IsInsideBundleFolder(path))
				{
					Debug.LogError("zip entry outside bundle folder: " + entry.Name);
					entry = zip.GetNextEntry();
					continue;
				}

				if (File.Exists(path))
				{
					File.Delete(path);
				}

				using (output = File.Create(path))
				{
					int read;
					while ((read = zip.Read(buffers, 0, buffers.Length)) > 0)
					{
						output.Write(buffers, 0, read);
					}

					output.Flush();
					output.Close();
					Thread.Sleep(1);
				}

				// Nulled after the using block so the finally block doesn't close it a second
				// time.
				output = null;
				entry = zip.GetNextEntry();
			}
		}
		catch (Exception e)
		{
			Debug.LogError(e);
			data_.failed = true;
			if (AssetBundleMgr.IsDiskFull(e))
			{
				data_.failedReason = 2;
			}
		}
		finally
		{
			entry = null;

			if (output != null)
			{
				output.Flush();
				output.Close();
				output.Dispose();
				output = null;
			}

			if (zip != null)
			{
				zip.Close();
				zip.Dispose();
				zip = null;
			}

			if (input != null)
			{
				input.Close();
				input.Dispose();
				input = null;
			}

			if (!string.IsNullOrEmpty(file) && File.Exists(file))
			{
				File.Delete(file);
			}
		}
	}
}
