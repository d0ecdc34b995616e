/*
 * Downloads a zipped asset bundle over raw HTTP/1.1 on a socket, extracts it into the persistent
 * bundle folder, and loads and looks up asset bundles on the main thread through Unity coroutines.
 * DownloadBundle starts DownloadRoutine, which resumes partial files with a Range header, follows
 * 302 redirects, retries failed attempts and then runs Unzip before notifying the listener.
 * LoadBundle and LoadDynamicAssetBundles register or fill AssetBundleInfo entries, and Load and
 * Unload walk that list in insertion order. Every public entry point overwrites the single
 * listener object and callback method name, so completion messages go to whoever called last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

/// <summary>
/// Scene-wide singleton component that owns the bundle list and runs all download, extraction and
/// load work as coroutines on itself.
/// </summary>
public class AssetBundleMgr : SingletonMono<AssetBundleMgr>
{
    /// <summary>
    /// Copy of the request of the last failed download, kept so RetryGet can restart it and
    /// GetProgress can report on it; it is only assigned on failure.
    /// </summary>
    private static WWWData data_;
    /// <summary>
    /// Receiver of progress and completion messages, sent with SendMessage so a missing handler is
    /// ignored.
    /// </summary>
    private GameObject eventListener_;

    //バンドルリスト
    private List<AssetBundleInfo> assetBundleInfoList_ = new List<AssetBundleInfo>();

    // Use this for initialization
    void Start ()
    {
        //キャッシュを全部削除しておく
        Caching.CleanCache();
    }

    /// <summary>
    /// Releases every registered bundle when the manager is destroyed.
    /// </summary>
    void OnDestroy()
    {
        Unload();
    }

    /// <summary>
    /// Popup callback for the retry button; the short Invoke delay runs RetryGet on a later frame
    /// instead of inside the popup's own handler.
    /// </summary>
    private void onRetry()
    {
        Invoke("RetryGet", 0.1f);
    }
    /// <summary>
    /// Clears the failure flag, resets the listener's progress to zero and reruns the download with
    /// the saved request, so the resume logic picks up any partial file.
    /// </summary>
    private void RetryGet()
    {
        data_.failed = false;
        eventListener_.SendMessage("onPatchDownloadProgress", 0.0f, SendMessageOptions.DontRequireReceiver);
        StartCoroutine("DownloadRoutine", data_);
    }

    /// <summary>
    /// Returns true only when the innermost exception is a SocketException carrying one of four
    /// listed error codes; callers treat these as transient and wait before reading again, and
    /// every other exception as fatal for the attempt.
    /// </summary>
    public static bool IsTryAgain(Exception e) {
        {
            // 再試行条件
            if( e.GetBaseException().GetType() == typeof(SocketException) ) {
                // The base exception is cast only after its exact type has been checked, so the
                // cast cannot fail here.
                var se = (SocketException)e.GetBaseException();
                Debug.Log((SocketError)se.ErrorCode);
                if (
                    se.ErrorCode == 11002	// 非認証の権威ある回答が返されましたが、対象が見つかりません。
                     || se.ErrorCode == 10035  // ブロックすることなく処理を完了できませんでした。しばらくしてからやり直して下さい (Receive)
                     || se.ErrorCode == 997  // ブロックすることなく処理を完了できませんでした。しばらくしてからやり直して下さい (Receive)
                     || se.ErrorCode == 10055  // (Connect)
                )
	            {
	                return true;
                }
            }
        }
        return false; // 再試行不可
    }

    /// <summary>
    /// Detects a full disk by searching the exception's text, so it only works when the message
    /// contains that exact English phrase.
    /// </summary>
    public static bool IsDiskFull(Exception e) {
      return (e.ToString().Contains("Disk full"));
    }

    /// <summary>
    /// Returns 0 when the file does not exist, which the download treats as a request to fetch the
    /// whole file.
    /// </summary>
    public static long GetFileSize(string filename)
    {
        long fileSize = 0;
	    if (File.Exists(filename)) {
		    using( var fileReader  = File.OpenRead(filename) ) {
		    fileSize=fileReader.Length;
            fileReader.Close();
        }
      }
      return fileSize;
    }

    /// <summary>
    /// Runs up to four attempts (retryCount starts at 3 and the loop continues while it is at least
    /// 0). Each attempt connects, sends the request, parses headers, then streams the body into the
    /// local zip. On success it extracts the zip and sends methodName_; otherwise it stores a copy
    /// of the request and shows a retry popup, or a quit popup when the disk is full.
    /// </summary>
    private IEnumerator DownloadRoutine(WWWData data ) {
      int retryCount = 3; // 3回までの試行を許す
      // Sets how many chunk reads run between frame yields. Example: targetFrameRate 30 gives 3600
      // / 30 = 120; the default of -1 gives a negative value, so the fallback of 20 is used.
      int yieldMaxCount = (60 * 60) / Application.targetFrameRate;
      if( yieldMaxCount <= 0 ) yieldMaxCount = 20;

      // The local name always ends in .zip. Example: a URL ending in pack.unity3d is saved as
      // pack.zip under the bundle folder, plus the subdirectory when one is given; the
      // subdirectory is appended with no separator, so it must end with one.
      string filename = Path.ChangeExtension(Path.GetFileName( data.url ), "zip");
      string outputFilePath = GetBundleLocalPath();
      if(!string.IsNullOrEmpty(data.successMethod)) {
          outputFilePath += data.successMethod;
      }
      outputFilePath += filename;

      FileStream fileStream = null;
      // The resume point is moved back this many bytes so a possibly damaged tail of a partial
      // file is downloaded again.
      long lessPacketSize = 1500;	// MTU 1500 程度までのパケットロスを許可する

      do {
        // The random query value makes each request URL unique so intermediate caches do not serve
        // a stale copy.
        Uri url = new Uri(Path.ChangeExtension( data.url, "zip")+"?t="+CommonUtil.GetRandomInt());
        string host = url.Host;
        int port    = url.Port;

        long length = 0;
        int contentLength = 0;
        Socket client = null;
        NetworkStream networkStream = null;
        bool redirect = false;
        bool exitAction = false;

        // リダイレクトされたら再接続する
        do {
        redirect = false;
        // Recomputed for every connection, including after a redirect. Example: a 10,000-byte
        // partial file gives length 8,500 and "Range: bytes=8500-", while a file of 1,500 bytes or
        // less gives 0 and a full download.
        length = GetFileSize(outputFilePath);
        if (length > lessPacketSize) {
            length -= lessPacketSize;
        } else {
            length = 0;
        }
        // Request line and headers are built by hand because the response is read directly from
        // the socket; "Connection: close" makes the server end the stream after the body.
        string query = 
          "GET " + url.PathAndQuery  + " HTTP/1.1\r\n" +
          "Host: " + url.Host                        + "\r\n" + 
          "User-Agent: " + "Monster"                 + "\r\n" + 
          "Cache-Control: " + "no-cache"             + "\r\n" + 
          (length == 0 ? string.Empty : ("Range: bytes=" + length + "-\r\n")) +
          "Connection: close"                        + "\r\n" +
          "\r\n";

        Debug.Log(query);

        contentLength = 0;

        client = null;
        networkStream = null;
        // Reset for each connection so a failure from an earlier pass does not end this one.
        data.failed = false; // リスタートの初期化
        try {
          client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
          // Ten-second send and receive timeouts make a stalled blocking call throw instead of
          // freezing the main thread indefinitely.
          client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 10000);
          client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, 10000);
          client.Connect(host, port);
          networkStream = new NetworkStream(client);
        }catch( Exception e) {
          // ネットワーク接続系の例外
          Debug.Log(e);
          data.failed = true;
          exitAction = true;
        }

        // Reads the status line and headers one at a time, accumulating them in responce until the
        // empty line that ends the header block.
        if( !data.failed ) {
          byte[] msg    = Encoding.UTF8.GetBytes(query);
          networkStream.Write(msg, 0, msg.Length);
          BinaryReader bReader = new BinaryReader(networkStream, Encoding.UTF8);
          string responce = string.Empty;
          int read_count = 0;
          int exception_count = 0;
          bool delay = false;
          while( true ) {
            string line = string.Empty;
            char c = '\0';

            //================================================
            // １行ブロック読み込み
            //================================================
            exception_count = 0;
            // Reads one header line character by character until '\r'; transient socket errors
            // wait 0.1 s and retry up to four times in a row, while any other error fails the
            // attempt.
            while( true ) {
              try {
                ++read_count;
                c = bReader.ReadChar();
                delay = false;
              }catch( Exception e ) {
                Debug.LogError(e);
                if( IsTryAgain(e) ) {
                  if( ++exception_count < 5 ) {
                    delay = true;
                  }
                  else {
                    data.failed = true;
                    break;
                  }
                }
                else {
                    data.failed = true;
                    break;
                }
              }finally{
                // The transient-error counter only counts consecutive failures, so one successful
                // read clears it.
                if( !delay ) exception_count = 0; // 一回読み込んだらリセット
              }

              if( !delay ) {
                  if( '\r' == c ) {
                      break;
                  }

                  line += c;
                  // Yields every 15 characters so the header parse does not hold a single frame.
                  if( read_count % 15 == 0 ) {
                      yield return null;
                  }
              }else{
                  yield return new WaitForSeconds(0.1f);
              }
            }
            if( data.failed ) {
                break;
            }

            // \rの先頭なのは通常仕様
            // \nの確認
            exception_count = 0;
            // Consumes the character that follows '\r' (normally '\n') with the same
            // transient-error handling before the line is stored.
            while( true ) {
              try {
                c = bReader.ReadChar();
		            break;
              }catch( Exception e ) {
                Debug.LogError(e);
                if( IsTryAgain(e) ) {
                  if( ++exception_count < 5 ) {
                    delay = true;
                  }
                  else {
                    data.failed = true;
                    break;
                  }
                }
                else {
                    data.failed = true;
		            break;
                }
              }finally{
                if( !delay ) exception_count = 0; // 一回読み込んだらリセット
              }
              if( delay ) {
                yield return new WaitForSeconds(0.1f);
              }
            }

            if( data.failed ) {
                break;
            }

            // 帰って来たヘッダを保存しておく（リダイレクトチェック用）
            responce += (line + "\r\n");
            // An empty line marks the end of the headers; the body starts at the next byte.
            if( line.Length == 0 ) {
                break;
            }

          }
          if(!data.failed) {
              Debug.Log(responce);

              // リダイレクトに対応
              if(responce.Contains("302 Found") ) {
                  // Takes the text after "Location: " beginning with 'h', points host and port at
                  // it and loops to reconnect, recomputing the Range offset from the file again.
                  Regex reLocation = new Regex(@"(?<=Location:\s)h.*", RegexOptions.IgnoreCase);
                  string redirect_url = reLocation.Match(responce).Value;
                  Debug.Log("REDIRECT " + redirect_url);
                  url = new Uri(redirect_url);
                  host = url.Host;
                  port = url.Port;
                  redirect = true;
              }
              // ファイル取得に成功したのか？
              else if( responce.Contains("zip") ) {
                  // コンテンツサイズを取得
                  Regex reContentLength = new Regex(@"(?<=Content-Length:\s)\d+", RegexOptions.IgnoreCase);
                  // A response containing "zip" anywhere in its headers is treated as the file;
                  // Content-Length here is the size of the requested range, not of the whole file.
                  contentLength = int.Parse(reContentLength.Match(responce).Value);
              }
              // 途中から受け取るテストに入ったがダメだった場合
              else if( responce.Contains("416 Request") ) {
                  // 途中から受け取るテストに入ったがダメだった場合は、とりあえず、ファイルがないことが無ければ
                  // 今取得しているファイルを認めるしかない。
                  if(!File.Exists(outputFilePath)) {
                      data.failed = true;
                  }
                  // On 416 no body is read; the attempt counts as successful only when a local
                  // file already exists, so the partial or complete file on disk is accepted as it
                  // is.
                  exitAction = true;
              }
              else {
                  Debug.Log("failed to check header");
                  data.failed = true;
              }
          }
        }
        } while (redirect);

        // Gives one frame to the rest of the game after the headers, unless the attempt already
        // ended without a body.
        if( !exitAction ) {
          yield return null;
        }

        if( !exitAction && !data.failed ) {
          // A full download (length 0) deletes any old file first, because OpenOrCreate would
          // otherwise leave stale bytes past the new end.
          if( length == 0 ) {
            // 全部読み込む時でファイルがあれば、念のためそのファイルを削除しておく
            // これをしないと一度失敗してやり直しした時に書くファイル構造がワヤワヤになる
            if( File.Exists(outputFilePath) ) {
              File.Delete(outputFilePath);
            }
          }
          // ファイル作成
          fileStream = new FileStream(outputFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
	        // For a resumed download, writing starts at the same offset that was sent in the Range
	        // header, overwriting the re-fetched tail.
	        if( length > 0 ) {
	          // 中断したい位置からファイルを出力
	          fileStream.Seek(length, SeekOrigin.Begin);
	        }

          // データ取得と吐き出し
          byte[] buffer   = new byte[1024 * 80];
          long read_size = 0;
          int  read       = 0;
	        float timeStamp= Time.time;
	        // Yield counter starts full so the first yield comes after yieldMaxCount reads.
	        int   yield_count = yieldMaxCount;
          int   exception_count = 0;
          while( read_size < contentLength ) {
		        bool delay = false;
	          try {
	              // Reads only when bytes are already buffered so the loop never blocks; the loop
	              // ends once contentLength body bytes have arrived.
	              if( networkStream.DataAvailable ) {
	                  // ここに来たいと言うことは、まだ届いて来るということなので時間リセット
	                  timeStamp = Time.time;
	                  read = networkStream.Read( buffer, 0, buffer.Length );
	                  read_size += read;
	                  fileStream.Write( buffer, 0, read );
		              // Progress covers the whole file, not just this range. Example: resumed at
		              // 8,500 with contentLength 1,500 and 750 bytes read gives (750 + 8500) /
		              // (1500 + 8500) = 0.925.
		              float progress = (read_size + length) / (float)(contentLength + length);
                      eventListener_.SendMessage("onPatchDownloadProgress", progress, SendMessageOptions.DontRequireReceiver);
		            }else{
		              // とりあえず、10秒間データなしとするとリトライ
		              float now = Time.time;
		              // Ten seconds with no buffered data fails the attempt; the timestamp is
		              // refreshed on every successful read.
		              if( (now - timeStamp) >= 10.0f ) {
		                Debug.Log("Timeout");
		                data.failed = true;
	                  break;
	                }
	              }
              }catch( Exception e ) {
                Debug.Log(e);
		        // A full disk sets failedReason 2 and forces retryCount to 0; the decrement after
		        // the attempt makes it -1, so no further attempt runs.
		        if( IsDiskFull(e) ) {
		          data.failedReason = 2;
		          data.failed = true;
		          retryCount = 0; // disk fullはリトライしないこと
		          break;
		        }
		        else if( IsTryAgain(e) ) {
                  if( ++exception_count < 5 ) {
		              // 一時切断エラー
                    delay = true;
                  }
                  else {
                    // リトライしない
                    data.failed = true;
                    break;
                  }
                }
                else {
                  data.failed = true;
                  break;
                }
              }finally{
                if( !delay ) exception_count = 0; // 一回読み込んだらリセット
              }

	          // Transient errors wait 0.1 s; otherwise the loop yields a frame only once every
	          // yieldMaxCount reads.
	          if( delay )	  {
	            yield return new WaitForSeconds(0.1f);
	          }
              else {
	          // 毎回yieldすると時間がかかりすぎるので、間引く
	          if( --yield_count == 0 ) {
	            yield_count = yieldMaxCount;
	            yield return null;
	          }
	        }
          }
      }

		  // The file is flushed and closed on every attempt, success or failure, so the next
		  // attempt's GetFileSize sees what was written.
		  if( null != fileStream ) {
		    fileStream.Flush();
		    fileStream.Close();
		    fileStream.Dispose();
		    fileStream = null;
		  }

		  // Disconnect can throw on a socket that is already closed, so errors are only logged.
		  if( null != client ) {
		    try 
            {
              client.Disconnect(false);
              client.Close();
              client = null;
            }
            catch(Exception e)
            {
              Debug.Log(e);
            }
		  }

      // Success leaves the retry loop directly, because the decrement below would otherwise run
      // even after a good attempt.
      if (!data.failed)
          break;

      //ダウンロードに失敗したのでリトライ
      --retryCount;
    } while (retryCount >= 0) ; // 成功していても-1しちゃうので、成功したらbreakする

      // Reports full progress before extraction, since extraction sends no progress of its own.
      if (!data.failed) {
          eventListener_.SendMessage("onPatchDownloadProgress", 1.0f, SendMessageOptions.DontRequireReceiver);

          //解凍処理
            yield return 0;
          // Waits for extraction to finish; Unzip sets data.failed when it cannot extract, which
          // the check below reads.
          yield return StartCoroutine(Unzip(outputFilePath, data));
          
      }


      if(!data.failed ) {
          //データ処理成功（UIシステム側で、データ初期化処理が走る）
          eventListener_.SendMessage(methodName_, string.Empty, SendMessageOptions.DontRequireReceiver);
      }else {
          // The copy is what RetryGet restarts from when the user picks retry.
          data_ = (WWWData)data.Clone();
          // failedReason 2 means the disk was full, so the user is only offered to quit instead of
          // retrying.
          if( 2 == data.failedReason) {
            PopupUI.instance.ShowOk(Localization.Localize("PATCH7"), gameObject, "Quit");
          }else{
            PopupUI.instance.ShowOkCancel(Localization.Localize("PATCH4"), gameObject, "onRetry", "LoadTitle");
          }
      }
    }

    /// <summary>
    /// Loads a bundle file synchronously from the bundle folder and attaches it to the most
    /// recently added list entry, which LoadBundle adds just before starting this routine.
    /// </summary>
    private IEnumerator LoadRoutine(string fileName) {
      string path = GetBundleLocalPath() + fileName;
      //同期実行で
      AssetBundle assetBundle = AssetBundle.CreateFromFile(path);
      //アセットバンドルの中身は取得完了になるまではnull
      AssetBundleInfo info = assetBundleInfoList_[assetBundleInfoList_.Count - 1];
      // Lets the info object index the bundle's contents before completion is announced.
      info.LoadAssetFileInfo(assetBundle);

      //完了を通知
      eventListener_.SendMessage(methodName_, string.Empty, SendMessageOptions.DontRequireReceiver);
      yield break;
    }
    /// <summary>
    /// Callback method name sent to eventListener_ on completion; shared by every routine and
    /// replaced by each new request.
    /// </summary>
    private string methodName_;
    //アセットバンドルファイルを指定先にダウンロードする関数
    public void DownloadBundle(string path, string subdir, GameObject eventListener, string methodName)
    {
        //イベント送信先登録
        eventListener_ = eventListener;
        // Both listener fields are overwritten, so starting a second request before the first
        // finishes sends both completions to the second caller.
        methodName_ = methodName;
        WWWData data = new WWWData();
        data.www = null;
        data.failed = false;
        data.url = path;
        data.successMethod = subdir;

        // Started by name so that RetryGet can start the same routine with a stored copy of the
        // request.
        StartCoroutine("DownloadRoutine", data);
    }

    /// <summary>
    /// Always adds a list entry; dynamic bundles are only recorded and are filled later by
    /// LoadDynamicAssetBundles, so completion is sent at once for them.
    /// </summary>
    public void LoadBundle(string path, GameObject eventListener, string methodName)
    {
        //リスト登録
        AssetBundleInfo info = new AssetBundleInfo();
        info.path = path;
        assetBundleInfoList_.Add(info);

        //イベント送信先登録
        eventListener_ = eventListener;
        methodName_ = methodName;

        // Non-dynamic bundles are loaded right away by LoadRoutine, which sends the completion
        // itself.
        if( info.IsDynamic() ) {
          // 動的アセットは、今すぐダウンロードしない。
          eventListener_.SendMessage(methodName_, string.Empty, SendMessageOptions.DontRequireReceiver);
     	} else {
	        //ダウンロードコルーチン実行
	        StartCoroutine("LoadRoutine", path);
        }
    }

    //ダウンロードの進捗を返す
    public float GetProgress()
    {
        // Reports 0 when no WWW request is attached to the saved request or when it has failed, 1
        // once the request is done, and otherwise the request's own progress.
        if (null == data_.www)
        {
            return 0.0f;
        }
        if (data_.failed)
        {
            return 0.0f;
        }
        //ダウンロード中かダウンロード完了だった場合
        if (data_.www.isDone)
        {
            return 1.0f;
        }
        return data_.www.progress;
    }


    //アセットバンドルから資産の取得を試みる
    public UnityEngine.Object Load(string path, Type type) {
        //バンドル内にあればバンドル内から取得して返す
        foreach (var info in assetBundleInfoList_) {
            // Bundles are searched in registration order, so when two bundles hold the same path
            // the earliest registered one wins.
            UnityEngine.Object obj = info.Load(path, type);
            if (null != obj) {
                return obj;
            }
        }
        return null;
    }
    //アセットバンドルのアンロード
    public void Unload() {
        // Releases every registered bundle, but the entries stay in the list.
        foreach (var info in assetBundleInfoList_) {
            info.Unload();
        }
    }
    //動的アセットバンドルのアンロード
    public void UnloadDynamicAssetBundles() {
        // Releases only the dynamic bundles, leaving the static ones loaded.
        foreach (var info in assetBundleInfoList_) {
            //動的アセット情報なら
            if (info.IsDynamic()) {
                //アンロードして動的資産の読み込みを有効にする
                info.Unload();
            }
        }
    }

    public AssetBundleInfo LoadMonsterAssetBundle(string path) {
        return null;
    }

    public AssetBundleInfo LoadAssetBundle(string bundleName) {
        return null;
    }

    /// <summary>
    /// Stores the listener and callback, then loads the dynamic bundles that belong to the given
    /// level.
    /// </summary>
    public void LoadDynamicAssetBundles(string levelName,
            GameObject eventListener, string methodName) {
        eventListener_ = eventListener;
        methodName_ = methodName;
        StartCoroutine("LoadDynamicAssetBundles_Routine", levelName);
    }

    /// <summary>
    /// Maps the level name to a bundle name, then loads each dynamic entry whose lower-cased path
    /// contains that name through WWW from the local bundle folder. The listener gets an empty
    /// string on success or the WWW error text on the first failure, after which no more entries
    /// are loaded; when no bundle name matches, nothing is sent at all.
    /// </summary>
    private IEnumerator LoadDynamicAssetBundles_Routine(string levelName) {
        string bundleName = GetBundleNameFromLevelName(levelName);
        // With no bundle name the routine ends without notifying the listener.
        if (string.IsNullOrEmpty(bundleName)) {
            Debug.LogError("[ERROR] CANNOT FIND VALID BUNDLE NAME!!!!");
            yield break;
        }
    
        foreach (var info in assetBundleInfoList_) {
            if (!info.IsDynamic())
                continue;

            //得られたバンドル名で、バンドルリスト内から検索して
            if (!string.IsNullOrEmpty(bundleName)) {
                // Case-insensitive match because the bundle names returned by
                // GetBundleNameFromLevelName are all lower case.
                string lowerPath = info.path.ToLower();
                if (!lowerPath.Contains(bundleName)) {
                    continue;
                }
            }
            //前回のキャッシュデータがクリアされていなかったら
            while( !Caching.ready ) {
              // Waits until Unity's cache system can be used before starting a WWW load.
              yield return 0;
            }

            //キャッシュに保存する情報を合わせて読み込む
            using (WWW www = new WWW("file:///" + GetBundleLocalPath() + Path.GetFileName(info.path))) {
                // Only the file name of info.path is used, so the bundle is always read from the
                // flat local bundle folder.
                yield return www;
                if (www.isDone && string.IsNullOrEmpty(www.error)) {
                    info.assetBundle = www.assetBundle;
                } else {
                    //事前読み込みが出来なかったのでリトライを依頼する??　とりあえず失敗ってことにしているので
                    //その場合は自分でAssetBundleを読み込もうとするのでリトライではない。
                    if (null != eventListener_) {
                        // Stops at the first failed entry; entries already filled keep their
                        // bundles.
                        eventListener_.SendMessage(methodName_, www.error, SendMessageOptions.DontRequireReceiver);
                    }
                    yield break;
                }
            }
        }

        //一通りの読み込みが完了したことを返却
        if (null != eventListener_) {
            eventListener_.SendMessage(methodName_, string.Empty, SendMessageOptions.DontRequireReceiver);

        }
    }

    /// <summary>
    /// Returns the text after the last '/', or the whole path when it has no '/'.
    /// </summary>
    private static string GetFilenameFromPath(string path) {
        int sep = path.LastIndexOf("/");
        if (sep < 0) {
            return path;
        }
        return path.Substring(sep + 1);
    }
    /// <summary>
    /// Checks run in a fixed order and the first match wins. Example: "Hell_Fire_01" lower-cases to
    /// "hell_fire_01", which gives "scene_hell" even though it also contains "fire"; a name
    /// matching none of them gives an empty string.
    /// </summary>
    private static string GetBundleNameFromLevelName(string levelName) {
        string _levelName = levelName.ToLower();
        if (_levelName.Contains("hell")) {
            return "scene_hell";
        } else if (_levelName.Contains("event")) {
            return "scene_event";
        } else if (_levelName.Contains("boss")) {
            return "scene_boss";
        } else if (_levelName.Contains("survivor")) {
            return "scene_survivor";
        } else if (_levelName.Contains("pvp")) {
            return "scene_pvp";
        } else if (_levelName.Contains("dark")) {
            return "scene_dark";
        } else if (_levelName.Contains("fire")) {
            return "scene_fire";
        } else if (_levelName.Contains("nature")) {
            return "scene_nature";
        } else if (_levelName.Contains("star")) {
            return "scene_star";
        } else if (_levelName.Contains("water")) {
            return "scene_water";
        }
        return string.Empty;
    }

    
    /// <summary>
    /// Groups monsters into bundles by the first letter of the name, three letters per bundle.
    /// Example: "chars/mob_Goblin" becomes "goblin", and 'g' - 'a' = 6, 6 / 3 = 2, plus 1 gives
    /// "monster_03"; 'z' gives 25 / 3 + 1 = "monster_09".
    /// </summary>
    public static string GetMonsterBundleName(string path) {
        string name;
        // Only the text after the first '/' is kept, so any deeper folders stay part of the name.
        int pos = path.IndexOf('/');
        if (pos < 0) {
            name = path;
        } else {
            // Lower-cased only when a '/' is present; a path without one keeps its case, so its
            // first letter must already be lower case for the arithmetic below.
            name = path.Substring(pos + 1).ToLower();
        }

        // The "mob_" prefix is removed so mobs share buckets with the other names starting with
        // the same letter.
        if (name.StartsWith("mob_")) {
            name = name.Substring(4).ToLower();
        }

        // An empty name makes this index throw, so the path must have at least one character after
        // the slash and the prefix.
        char top_char = name[0];

        //名前の先頭文字から該当するバンドルを返す
        string bundle_name = "monster" + string.Format("_{0:00}", ((top_char - 'a') / 3) + 1);

        return bundle_name;
    }

    /// <summary>
    /// Creates the folder on first use so callers can write to it immediately; the returned path
    /// always ends with '/'.
    /// </summary>
    public static string GetBundleLocalPath() {
        string path = Application.persistentDataPath + "/bundle/";
        if (!Directory.Exists(path)) {
            Directory.CreateDirectory(path);
        }
        return path;
    }
    //最終解凍処理
    private static void OnDestroyUnzip(string file, ref FileStream fileStream, ref ZipInputStream zipStream, ref FileStream writerStream) {
        // Closes the writer, then the zip stream, then the underlying file stream, nulling each
        // through ref so the caller's variables cannot be closed twice.
        if (null != writerStream) {
            writerStream.Close();
            writerStream.Dispose();
            writerStream = null;
        }
        if (null != zipStream) {
            zipStream.Close();
            zipStream.Dispose();
            zipStream = null;
        }
        if (null != fileStream) {
            fileStream.Close();
            fileStream.Dispose();
            fileStream = null;
        }
        // ZIPファイル削除
        if (!string.IsNullOrEmpty(file) && File.Exists(file)) {
            // Passing an empty path keeps the zip on disk, which Unzip does after a full-disk
            // error.
            File.Delete(file);
        }
    }

    /// <summary>
    /// Number of chunk reads per entry between frame yields in Unzip; it counts buffer reads, not
    /// files.
    /// </summary>
    private static readonly int kUnzipFilesPerUpdate = 5;
    /// <summary>
    ///  ZIP解凍 
    /// </summary>
    /// <param name="file">File.</param>
    /// <param name="data_">Data.</param>
    private static IEnumerator Unzip(string file, WWWData data_) {
        //ZIPを開く
        FileStream fileStream = null;
        // All three streams are kept in locals so every exit path can hand them to OnDestroyUnzip.
        ZipInputStream s = null;
        FileStream streamWriter = null;

        ZipEntry entry = null;
        try {
            // Failure to open the file or read the first entry marks the download as failed and
            // deletes the zip so a retry downloads it again.
            fileStream = new FileStream(file, FileMode.Open);
            s = new ZipInputStream(fileStream);
            entry = s.GetNextEntry();
        } catch (Exception e) {
            Debug.LogError(e.ToString());
            //展開対象がないのでデータ異常
            data_.failed = true;
            OnDestroyUnzip(file, ref fileStream, ref s, ref streamWriter);
            yield break;
        }

        while (null != entry) {
            // Entries are extracted into the folder that holds the zip, keeping the entry's
            // relative path.
            string dir_name = Path.GetDirectoryName(file);
            string filename = dir_name + "/" + entry.Name;
            // Rejects any entry whose resolved path leaves that folder, such as one named "../x",
            // and fails the whole extraction.
            if (!IsInsideFolder(dir_name, filename)) {
                //展開先がフォルダ外なのでデータ異常
                Debug.LogError("invalid zip entry: " + entry.Name);
                data_.failed = true;
                OnDestroyUnzip(file, ref fileStream, ref s, ref streamWriter);
                yield break;
            }
            // Existing files are replaced, not merged.
            if (File.Exists(filename)) {
                File.Delete(filename);
            }
            //インプット用ファイル作成
            using (streamWriter = File.Create(filename) ){
                // Each entry is copied in 80 KB chunks, yielding a frame after every six reads
                // (the counter must exceed 5).
                int yield_count = 0;
                int size = 80 * 1024;
                byte[] data = new byte[size];
                //エントリーのデータちびちび展開
                while (true) {
                    try {
                        // Read returns 0 at the end of the current entry, which ends this copy
                        // loop without closing the zip stream.
                        size = s.Read(data, 0, data.Length);
                        if (size > 0) {
                            streamWriter.Write(data, 0, size);
                        } else {
                            break;
                        }
                    }catch (Exception e) {
                        Debug.LogError(e.ToString());
                        // On a full disk the zip is kept and failedReason is set to 2; any other
                        // read or write error deletes the zip.
                        if (AssetBundleMgr.IsDiskFull(e)) {
                          // ディスクフルエラー
                          data_.failedReason = 2;
                          data_.failed = true;
                          // The writer is closed here through ref before the using block also
                          // disposes it.
                          OnDestroyUnzip(String.Empty, ref fileStream, ref s, ref streamWriter);
                          yield break;
                        } else {
                          //展開エラー
                          data_.failed = true;
                          OnDestroyUnzip(file, ref fileStream, ref s, ref streamWriter);
                          yield break;
                        }
                    }

                    // Counter reaches 6 before the yield, then restarts at 0.
                    if (++yield_count > kUnzipFilesPerUpdate) {
                        //一定間隔でリターン
                        yield_count = 0;
                        yield return null;
                    }
                }
                data = null;

                //エントリー中身のセーブ閉じる
                streamWriter.Flush();
                streamWriter.Close();
            }
            // Cleared so OnDestroyUnzip does not close an already disposed writer.
            streamWriter = null;

            //次のエントリー
            entry = s.GetNextEntry();
            // Yields once between entries as well as inside each entry.
            yield return null;
        }
        // After the last entry all streams are closed and the zip is deleted, leaving only the
        // extracted files.
        OnDestroyUnzip(file, ref fileStream, ref s, ref streamWriter);
    }
    //パスが指定フォルダ内に収まっているか
    private static bool IsInsideFolder(string baseDir, string path) {
        // The trailing separator is forced on so a sibling such as ".../bundle2" is not taken as
        // inside ".../bundle".
        string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
            + Path.DirectorySeparatorChar;
        string full = Path.GetFullPath(path);
        // Ordinal prefix comparison of fully resolved paths, so ".." parts are resolved before the
        // check.
        return full.StartsWith(root, StringComparison.Ordinal);
    }
    /// <summary>
    /// Extracts a zip held in memory into the bundle folder in a single call, returning false on
    /// the first entry that resolves outside the folder or on any exception.
    /// </summary>
    private static bool Save(byte[] bytes, string url)
    {
        try {
            ZipInputStream s = new ZipInputStream(new MemoryStream(bytes));
            ZipEntry theEntry;

            //エントリー
            while ((theEntry = s.GetNextEntry()) != null) {
                // Unlike Unzip, entries go straight under the bundle folder instead of next to a
                // zip file.
                string filename = GetBundleLocalPath() + theEntry.Name;
                // Entries extracted before a bad one stay on disk; only the rest are skipped.
                if (!IsInsideFolder(GetBundleLocalPath(), filename)) {
                    Debug.Log("invalid zip entry: " + theEntry.Name);
                    s.Close();
                    return false;
                }
                // すでに存在するなら削除
                if (File.Exists(filename)) {
                    File.Delete(filename);
                }

                //インプット用ファイル作成
                FileStream streamWriter = File.Create(filename);

                //エントリーのデータちびちび展開
                int size = 2048;
                // Small fixed buffer, since the whole archive is already in memory and nothing
                // here yields.
                byte[] data = new byte[2048];
                while (true) {
                    size = s.Read(data, 0, data.Length);
                    if (size > 0) {
                        streamWriter.Write(data, 0, size);
                    } else {
                        break;
                    }
                }
                data = null;

                //エントリー中身のセーブ閉じる
                streamWriter.Flush();
                streamWriter.Close();
            }

            s.Close();
            s = null;
            Debug.Log(url);
            return true;
        } catch (Exception e) {
            Debug.Log(e.ToString());
            return false;
        }
    }

    /// <summary>
    /// Checks whether a downloaded file under the bundle folder matches the expected contents.
    /// </summary>
    public static bool IsExist(string url, string hash, string simple_hash, long file_size)
    {
        string path = AssetBundleMgr.GetBundleLocalPath() + url;

        // When a quick hash is supplied it is compared together with the file size, and the full
        // MD5 is not computed.
        if (!string.IsNullOrEmpty(simple_hash)) {
            return simple_hash == AssetBundleInfo.GetSimpleMD5(path) && file_size == AssetBundleInfo.GetFileSize(path);
        }
        // Without a quick hash the full MD5 must match; the size is not checked.
        return hash == AssetBundleInfo.GetMD5(path);
    }
}
