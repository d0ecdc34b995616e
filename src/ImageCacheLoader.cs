/*
 * Shows a remote image on a UITexture, reading it from a per-user disk cache when the stored URL
 * still matches and otherwise downloading it and writing it back. LoadImage picks the source
 * through LoadFromCache and registers the request in loadingList_, where a newer request for the
 * same texture cancels an older one. It then starts LoadImage_Routine, which applies the texture,
 * saves uncached results through SaveToCache and notifies the caller. The cache has 100 slots:
 * each slot's user key and URL persist in PlayerPrefs, and its image is a numbered .png file.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 首先从缓存加载图片，如果该图片尚未缓存或原图有更新，则会从服务器下载，并把获取的图片更新到缓存中。
/// </summary>
public class ImageCacheLoader : SingletonMono<ImageCacheLoader>
{
    /// <summary>
    /// Per-request state; isCanceled is set by AddToList when a newer request for the same texture
    /// arrives, and isCached marks a url that already points at the local file, so the result is
    /// not saved again.
    /// </summary>
    public class ImageDownloadData
    {
        public string url;
        public string userid;
        public UITexture texture;
        public int character;
        public bool isCanceled;
        public bool isCached;
    }

    /// <summary>
    /// One cache slot: id names the file and the PlayerPrefs suffix; an empty key or url means the
    /// slot is free.
    /// </summary>
    public class ImageCacheData
    {
        public int id;
        public string key;
        public string url;
    }

    /// <summary>
    /// Only one receiver is kept. A later LoadImage call replaces it, and the first load to finish
    /// that was not cancelled sends the message and clears it.
    /// </summary>
    private GameObject eventReceiver_ = null;
    private List<ImageDownloadData> loadingList_ = new List<ImageDownloadData>();
    /// <summary>
    /// Most recently used first: FindCacheData and FindNewData move a slot to the front, so the
    /// last entry is the one evicted when every slot is taken.
    /// </summary>
    private List<ImageCacheData> cacheList_ = new List<ImageCacheData>();
    private string eventMethod_ = string.Empty;

    /// <summary>
    /// Builds the 100 slots once from PlayerPrefs. SaveToCache relies on LoadFromCache having
    /// already run this for the same userid.
    /// </summary>
    private void Init()
    {
        if (cacheList_.Count > 0)
        {
            // Already initialized.
            return;
        }

        for (int i = 0; i < 100; ++i)
        {
            ImageCacheData data = new ImageCacheData();
            data.id = i;

            if (PlayerPrefs.HasKey("IMAGE_CACHE_KEY" + i))
            {
                data.key = PlayerPrefs.GetString("IMAGE_CACHE_KEY" + i);
            }

            if (PlayerPrefs.HasKey("IMAGE_CACHE_URL" + i))
            {
                data.url = PlayerPrefs.GetString("IMAGE_CACHE_URL" + i);
            }

            cacheList_.Add(data);
        }
    }

    private void DispatchEvent()
    {
        if (null == eventReceiver_)
        {
            return;
        }

        // Clearing after sending means a receiver gets at most one message.
        eventReceiver_.SendMessage(eventMethod_, SendMessageOptions.DontRequireReceiver);
        eventReceiver_ = null;
        eventMethod_ = string.Empty;
    }

    public void LoadImage(string url, UITexture texture, string userid, int character = -1, GameObject eventReceiver = null, string eventMethod = "")
    {
        // Set before the URL check, so an empty URL notifies this receiver at once, and a
        // duplicate request hands its receiver to the load already running.
        eventReceiver_ = eventReceiver;
        eventMethod_ = eventMethod;

        if (IsValidURL(url))
        {
            ImageDownloadData data = new ImageDownloadData();

            // A null result is a cache miss, so the remote url is used and the result is saved
            // once the download finishes.
            data.url = LoadFromCache(url, userid);
            if (string.IsNullOrEmpty(data.url))
            {
                data.isCached = false;
                data.url = url;
            }
            else
            {
                data.isCached = true;
            }

            data.userid = userid;
            data.texture = texture;
            data.isCanceled = false;
            data.character = character;

            if (AddToList(data))
            {
                StartCoroutine("LoadImage_Routine", data);
            }
        }
        else
        {
            // A positive character number shows the bundled image, e.g. 3 loads
            // "ui/character/3.png"; zero or less hides the texture.
            if (character > 0)
            {
                texture.mainTexture = LoadCharacter(character);
                texture.gameObject.SetActive(true);
            }
            else
            {
                texture.mainTexture = null;
                texture.gameObject.SetActive(false);
            }

            DispatchEvent();
        }
    }

    private Texture LoadCharacter(int character)
    {
        return AssetBundleLoader.Load("ui/character/" + character + ".png", typeof(Texture)) as Texture;
    }

    IEnumerator LoadImage_Routine(ImageDownloadData data)
    {
        using (WWW www = new WWW(data.url))
        {
            yield return www;

            // Removed before the cancel check so cancelled requests also leave the list; they
            // return without touching the texture or dispatching.
            RemoveFromList(data);

            if (data.isCanceled)
            {
                yield break;
            }
            
            if (string.IsNullOrEmpty(www.error) && www.isDone && !data.isCanceled && null != data.texture)
            {
                bool isGifImage = (www.bytes[0] == 0x47 && www.bytes[1] == 0x49 && www.bytes[2] == 0x46);

                Texture2D tex = null;

                if (isGifImage)
                {
                    tex = GifDecoder.Decode(www.bytes);
                    data.texture.mainTexture = tex;
                }
                else
                {
                    data.texture.mainTexture = www.texture;
                }

                data.texture.gameObject.SetActive(null != data.texture.mainTexture);

                // A decoded GIF is cached as PNG, so a later load from the .png file takes the
                // non-GIF branch; a GIF that failed to decode is not cached.
                if (!data.isCached)
                {
                    if (!isGifImage)
                    {
                        SaveToCache(www.bytes, data.url, data.userid);
                    }
                    else if (null != tex)
                    {
                        SaveToCache(tex.EncodeToPNG(), data.url, data.userid);
                    }
                }
            }
            else
            {
                // A failed or texture-less load ends here.
                if (null != data.texture)
                {
                    // Without a character image only the object is hidden; its previous
                    // mainTexture stays assigned.
                    if (data.character > 0)
                    {
                        data.texture.mainTexture = LoadCharacter(data.character);
                        data.texture.gameObject.SetActive(true);
                    }
                    else
                    {
                        data.texture.gameObject.SetActive(false);
                    }
                }
            }
        }

        DispatchEvent();
    }

    /// <summary>
    /// Returns false only for a live request with the same texture and url, so no second coroutine
    /// starts; otherwise the request is appended.
    /// </summary>
    private bool AddToList(ImageDownloadData data)
    {
        foreach (ImageDownloadData item in loadingList_)
        {
            // Only the first live entry for this texture is cancelled, because the loop breaks after
            // it.
            if (!item.isCanceled && item.texture == data.texture)
            {
                if (item.url == data.url)
                {
                    return false; // 같은 url이면 로딩을 더 추가하지 않는다.
                }
                else
                {
                    item.isCanceled = true;
                    break;
                }
            }
        }

        loadingList_.Add(data);

        return true;
    }

    private void RemoveFromList(ImageDownloadData data)
    {
        loadingList_.Remove(data);
    }

    private string GetKeyFromUserId(string userid)
    {
        // The key is the MD5 of the userid followed by the Base64 of its UTF-8 bytes, e.g. userid
        // "ab" ends in "YWI=". A user already cached reuses that slot, so a new URL overwrites the
        // old file.
        return CommonUtil.MD5Sum(userid) + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(userid));
    }

    private string GetCacheDirectory()
    {
        return Application.temporaryCachePath + "/image_cache/";
    }

    private string GetFilePath(int id)
    {
        return GetCacheDirectory() + id + ".png";
    }

    private bool IsFileExist(int id)
    {
        return File.Exists(GetFilePath(id));
    }

    private string LoadFromCache(string url, string userid)
    {
        if (string.IsNullOrEmpty(userid))
        {
            return null;
        }

        Init();

        ImageCacheData data = FindCacheData(userid);

        if (null != data && data.url == url && IsFileExist(data.id))
        {
            return "file:///" + GetFilePath(data.id);
        }

        return null;
    }

    private void SaveToCache(byte[] bytes, string url, string userid)
    {
        if (string.IsNullOrEmpty(userid))
        {
            return;
        }

        ImageCacheData data = FindCacheData(userid);

        if (data != null)
        {
            if (data.url == url)
            {
                return;
            }
        }
        else
        {
            // 새 파일에 대한 캐쉬를 할당하기 위하여 캐쉬 리스트를 훑어본다.
            data = FindNewData();
            if (data == null)
            {
                return;
            }
        }

        try
        {
            if (!Directory.Exists(GetCacheDirectory()))
            {
                Directory.CreateDirectory(GetCacheDirectory());
            }

            string filePath = GetFilePath(data.id);
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            FileStream fs = new FileStream(filePath, FileMode.Create);
            fs.Seek(uint.MinValue, SeekOrigin.Begin);
            fs.Write(bytes, 0, bytes.Length);
            fs.Close();

            data.url = url;
            data.key = GetKeyFromUserId(userid);

            PlayerPrefs.SetString("IMAGE_CACHE_KEY" + data.id, data.key);
            PlayerPrefs.SetString("IMAGE_CACHE_URL" + data.id, data.url);
        }
        catch (Exception)
        {
            // Deleting both keys makes the slot read as free the next time the slots are rebuilt
            // from PlayerPrefs.
            PlayerPrefs.DeleteKey("IMAGE_CACHE_KEY" + data.id);
            PlayerPrefs.DeleteKey("IMAGE_CACHE_URL" + data.id);
        }
    }

    /// <summary>
    /// A hit is moved to the front, marking it most recently used.
    /// </summary>
    private ImageCacheData FindCacheData(string userid)
    {
        string key = GetKeyFromUserId(userid);
        ImageCacheData caret = null;

        foreach (ImageCacheData data in cacheList_)
        {
            if (data.key == key)
            {
                caret = data;
                break;
            }
        }

        if (null != caret)
        {
            // 순위를 밀어준다.
            cacheList_.Remove(caret);
            cacheList_.Insert(0, caret);
        }

        return caret;
    }

    /// <summary>
    /// Takes the first free slot without moving it; only when all 100 are taken does it evict the
    /// last, least recently used slot.
    /// </summary>
    private ImageCacheData FindNewData()
    {
        foreach (ImageCacheData data in cacheList_)
        {
            if (string.IsNullOrEmpty(data.key) || string.IsNullOrEmpty(data.url))
            {
                // PlayerPrefs에 저장이 되지 않은 캐쉬가 있으면 해당 캐쉬를 사용한다.
                return data;
            }
        }

        // 캐쉬가 가득 차 있는 상태에서는 LRU 방식으로 가장 오래 된 캐쉬를 선택한다.
        ImageCacheData caret = cacheList_[cacheList_.Count - 1];
        cacheList_.Remove(caret);
        cacheList_.Insert(0, caret);

        return caret;
    }

    /// <summary>
    /// Rejects only null or empty strings; any other text goes to WWW as is.
    /// </summary>
    public static bool IsValidURL(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            return false;
        }

        return true;
    }
}
