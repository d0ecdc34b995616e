/*
 * Keeps metadata for each asset bundle and loads game resources, first from downloaded asset
 * bundles and then from Unity's built-in Resources. AssetBundleInfo pairs an open AssetBundle with
 * a name-to-hash list parsed from a JSON file, and offers MD5 helpers over a whole file or its
 * first 512 KB. AssetBundleLoader.Load chooses a bundle to open from the resource path, asks
 * AssetBundleMgr for the object, retries under a language-specific localization path, and unloads
 * the bundle it opened. If the object is still missing, it falls back to Resources.Load with the
 * extension stripped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using LitJson;

/// <summary>
/// リソースパス名の取得
/// </summary>
public class AssetFileInfo {
    /// <summary>
    /// Filled from one object in the "files" array of a bundle info JSON; any of the three fields
    /// stays null if its property is absent from that object.
    /// </summary>
    public string name = null;
    public string hash = null;
    public string meta_hash = null;
}

public class AssetBundleInfo {
    public int version = 0;
    public string path = null;
    public AssetBundle assetBundle = null;
    /// <summary>
    /// Keyed by file name; when the JSON lists a name twice, LoadAssetFileInfo keeps the first
    /// entry and drops the later one.
    /// </summary>
    public Dictionary<string, AssetFileInfo> assetList = new Dictionary<string, AssetFileInfo>();
    private List<string> removeFileList_ = new List<string>();

    public AssetFileInfo GetFileInfo(string name) {
        //資産リスト検索
        if (!assetList.ContainsKey(name)) {
            return null;
        }
        return assetList[name];
    }
    /// <summary>
    /// Returns false while no bundle is attached, that is before LoadAssetFileInfo(AssetBundle) is
    /// called or after Unload.
    /// </summary>
    public bool IsExist(string name) {
        if (null == assetBundle) {
            return false;
        }
        return assetBundle.Contains(name);
    }

    /// <summary>
    /// Returns null under the same condition as IsExist, so a caller cannot tell a missing bundle
    /// from a missing asset.
    /// </summary>
    public UnityEngine.Object Load(string path, Type type) {
        if (null == assetBundle) {
            return null;
        }
        return assetBundle.Load(path, type);
    }


    /// <summary>
    /// アセットバンドルインスタンスがあるファイルから資産ファイル名一覧の読み込み
    /// </summary>
    /// <param name="assetBundle">Asset bundle.</param>
    public void LoadAssetFileInfo(AssetBundle assetBundle) {
        //アセットバンドル情報
        this.assetBundle = assetBundle;
    }
    /// <summary>
    /// アセットバンドルキャッシュにあるファイルから資産ファイル名一覧を読み込み
    /// </summary>
    /// <param name="fileName">File name.</param>
    public void LoadAssetFileInfo(string fileName) {
        //アセットインフォリスト
        if (!File.Exists(fileName)) {
            return;
        }

        AssetFileInfo fileInfo = null;
        // The whole file is read into memory and tokenized with LitJson; only a property named
        // "files" is acted on and every other token is skipped by the outer loop.
        TextReader t_reader = File.OpenText(fileName);
        JsonReader reader = new JsonReader(t_reader.ReadToEnd());
        while( reader.Read() ) {
            // The inner loop consumes tokens until the array closes: an object start begins a new
            // entry, property tokens fill it, and an object end stores it. For example
            // {"files":[{"name":"a.png","hash":"h1"}]} adds one entry keyed "a.png" with meta_hash
            // null.
            if( JsonUtil.IsPropertyToken( reader ) && JsonUtil.IsPropertyName( reader, "files" ) ) {
                //files
                while( reader.Read() ) {
                    if( JsonUtil.IsArrayEndToken( reader ) ) {
                        break;
                    }
                    if( JsonUtil.IsObjectStartToken( reader ) ) {
                        fileInfo = new AssetFileInfo();
                        continue;
                    }
                    if( JsonUtil.IsObjectEndToken( reader ) ) {
                        if( !assetList.ContainsKey( fileInfo.name ) )
                            assetList.Add( fileInfo.name, fileInfo );
                        continue;
                    }
                    if( JsonUtil.IsPropertyToken( reader ) ) {
                        if( JsonUtil.IsPropertyName( reader, "name" ) ) {
                            fileInfo.name = JsonUtil.GetValue( reader );
                        }
                        else if( JsonUtil.IsPropertyName( reader, "hash" ) ) {
                            fileInfo.hash = JsonUtil.GetValue( reader );
                        }
                        else if( JsonUtil.IsPropertyName( reader, "meta_hash" ) ) {
                            fileInfo.meta_hash = JsonUtil.GetValue( reader );
                        }
                    }
                }
            }
        }
        t_reader.Close();
    }
    public void Unload() {
        if (null != assetBundle) {
            // Unload(false) releases the bundle itself but keeps objects already loaded from it
            // alive, so objects handed out by AssetBundleLoader.Load stay usable afterwards.
            assetBundle.Unload(false);
        }
        assetBundle = null;
    }

    #region 静的アセットの設定
    /// <summary>
    /// Requires path to be set; any bundle path containing "scene_" counts as dynamic and every
    /// other path counts as static.
    /// </summary>
    public bool IsStatic() {
        // ステージバンドルは動的アセット
        if (path.Contains("scene_")) {
            return false;
        }

        //それ以外は静的アセット
        return true;
    }

    //動的アセットかどうか
    public bool IsDynamic() {
        return !IsStatic();
    }
    #endregion

    /// <summary>
    /// Produces the 32-character uppercase hex MD5 of the entire file, or an empty string if
    /// opening or hashing throws.
    /// </summary>
    public static string GetMD5(string path) {
		StringBuilder sb = new StringBuilder();
		try {
			// Md5ハッシュ
			FileStream fs = File.OpenRead(path);
			using( MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider() ) {
				byte[] data = md5.ComputeHash( fs );
				for( int i=0; i<data.Length; i++ ) {
					sb.Append( data[i].ToString( "X2" ) );
				}
			}
			fs.Close();
		} catch( Exception ) {
		}
		return sb.ToString();
    }

    // １部のみのハッシュ（主にBundleチェック用）
    public static string GetSimpleMD5(string path) {
        StringBuilder sb = new StringBuilder();
        try {
            // 先頭512KBでハッシュ化する
            int size = (1 << 19);	// 512KB : 512 * 1024byte
            byte[] data = ReadFile(path, size);
            if (data == null) {
                return string.Empty;
            }
            // Md5ハッシュ
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            try {
                byte[] bin = md5.ComputeHash(data, 0, data.Length);
                for (int i = 0; i < bin.Length; i++) {
                    sb.Append(bin[i].ToString("X2"));
                }
            } finally {
                if (null != (object)md5)
                    ((IDisposable)md5).Dispose();
            }
            data = null;
        } catch (Exception) {
        }
        return sb.ToString();
    }
    /// <summary>
    /// Returns at most size bytes from the start of the file, or null on any exception, which
    /// GetSimpleMD5 turns into an empty string.
    /// </summary>
    private static byte[] ReadFile(string path, int size) {
        try {
            using (FileStream fileStream = File.OpenRead(path)) {
                int need_size = size;
                // A 200,000-byte file read with size 524,288 gives a 200,000-byte buffer.
                if (fileStream.Length < size)
                    need_size = (int)fileStream.Length;
                byte[] data = new byte[need_size];
                int read_size = 0;
                // Stream.Read may return fewer bytes than requested, so reading repeats until the
                // buffer is full.
                do {
                    read_size += fileStream.Read(data, read_size, need_size - read_size);
                } while (read_size < need_size);

                return data;
            }
        } catch (Exception) {
            return null;
        }
    }

    /// <summary>
    /// Returns 0 both for an empty file and for one that cannot be opened.
    /// </summary>
    public static long GetFileSize(string path) {
        try {
            using (System.IO.FileStream fs = File.OpenRead(path)) {
                return fs.Length;
            }
        } catch (Exception) {
            return 0;
        }
    }

    /// <summary>
    /// Unity本体のAssetを検索
    /// </summary>
    /// <returns>The object.</returns>
    /// <param name="root">Root.</param>
    /// <param name="info">Info.</param>
    private UnityEngine.Object GetObject(string root, AssetFileInfo info) {
        // info.name is appended to root with no separator, so root needs a trailing slash, as the
        // loader's path constants have.
        string path = root + info.name;
        return Resources.LoadAssetAtPath(path, typeof(UnityEngine.Object));
    }

}

public class AssetBundleLoader
{
    public AssetBundleLoader()
    {
    }
    #region アセットバンドルのパス
    public static string assetResourcePath = "Assets/Bundle/GameResource/";
    public static string assetLangResourcePath = "Assets/Bundle/GameResource/localization/";
    #endregion

    /// <summary>
    /// Only UI paths outside "ui/character/" and BGM paths open a bundle here; any other path
    /// relies on whatever AssetBundleMgr already holds.
    /// </summary>
    public static UnityEngine.Object Load(string path, Type type) {
        //リソースが置かれているバンドルを先に読み込む

        AssetBundleInfo bundleInfo = null;
        if (path.Contains("ui/") && !path.Contains("ui/character/")) {
            //UIバンドル名を調べてアンロードしておく
            bundleInfo = LoadUIAssetBundle(path);
        } else if (path.Contains("sound/bgm/")) {
            //サウンドバンドル名を調べてアンロードしておく
            bundleInfo = LoadSoundAssetBundle(path);
        }

        //リソース読み込み
        UnityEngine.Object obj = AssetBundleMgr.Instance.Load(path, type);
        if (null == obj) {
            //ロケール情報を含めて取得しなおす
            string path2 = "localization/" + LocalizationModule.GetLanguageCode()
                + "/" + path;
            obj = AssetBundleMgr.Instance.Load(path2, type);
        }
        // The bundle is unloaded only after both lookups, so the localized retry can still read
        // from it.
        if (null != bundleInfo) {
            //アセットバンドル読み込み済みのオブジェクトを返却して
            //アセットバンドル本体をアンロードしておく
            //UIの予測読み込み対策
            bundleInfo.Unload();
        }
        if (null == obj) {
            // Resources.Load takes paths without an extension: "ui/title/bg.png" becomes
            // "ui/title/bg". sep > 0 leaves a path that starts with its only dot unchanged.
            int sep = path.LastIndexOf(".");
            if (sep > 0) {
                path = path.Substring(0, sep);
            }
            //取得できないので、Unity組み込みの方の取得を試す
            obj = Resources.Load(path, type);
        }

        return obj;
    }
    /// <summary>
    /// 単一アセットバンドルファイルの読み込み
    /// ゲームリソースのパスを考慮しない場当たり的な実装
    /// </summary>
    /// <param name="path">Path.</param>
    private static AssetBundleInfo LoadUIAssetBundle(string path) {
        //pathからバンドルの識別名を割り出してアセットバンドルの読み込みをBundleMgrに依頼する
        path = path.Replace("ui/", "ui_");

        int pos = path.IndexOf('/');
        if (pos < 0) {
            //キャラクター画像の指定か
            return null;
        }
        path = path.Substring(0, pos);
        return AssetBundleMgr.Instance.LoadAssetBundle(path);

    }

    /// <summary>
    /// テキストアセットバンドルファイルの読み込み
    /// </summary>
    /// <returns>The URL.</returns>
    /// <param name="path">Path.</param>
    private static AssetBundleInfo LoadTextAssetBundle(string path) {
        // The path argument is ignored; this always requests the bundle named "text".
        string bundle_name = "text";
        return AssetBundleMgr.Instance.LoadAssetBundle(bundle_name);
    }
    /// <summary>
    ///  サウンドアセットバンドルファイルの読み込み
    /// </summary>
    /// <returns>The URL.</returns>
    /// <param name="path">Path.</param>
    private static AssetBundleInfo LoadSoundAssetBundle(string path) {
        // The path argument is ignored; every BGM path maps to the single "sound_bgm" bundle.
        string bundle_name = "sound_bgm";
        return AssetBundleMgr.Instance.LoadAssetBundle(bundle_name);
    }
}
