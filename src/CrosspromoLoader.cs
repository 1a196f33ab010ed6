/*
 * Keeps a static list of cross-promotion items parsed from JSON and loads their icons in the
 * background. LoadCrosspromo adds each entry that has url and icon fields. The id is an MD5 hash
 * of the entry's JSON text, so repeated loads skip known entries. It then starts a coroutine on
 * the singleton instance. The coroutine checks that each item's link responds, downloads its icon
 * into a sprite, and announces the item's id through OnNewItemIsReady.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using System.Linq;
using System;

public class CrosspromoLoader : MonoSingleton<CrosspromoLoader>
{
    /// <summary>
    /// Invoked from the coroutine, on the main thread, with the id of each item whose icon has just
    /// become ready.
    /// </summary>
    public static Action<string> OnNewItemIsReady;

    /// <summary>
    /// Builds a new list on every read, holding only items that have a loaded sprite.
    /// </summary>
    public static List<string> ItemsID => processedItems.Where(itm => itm.isReady).Select(itm => itm.id).ToList();

    /// <summary>
    /// Static, so items persist across calls and buttons for the whole session. This class only
    /// ever adds entries.
    /// </summary>
    static List<Item> processedItems = new List<Item>();

    class Item
    {
        public Item(string id, string linkUrl, string iconUrl)
        {
            this.id = id;
            this.linkUrl = linkUrl;
            this.iconUrl = iconUrl;
            isValid = false;
        }

        public string id
        {
            get;
            private set;
        }

        public string linkUrl
        {
            get;
            private set;
        }

        public string iconUrl
        {
            get;
            private set;
        }

        public Sprite img
        {
            get;
            private set;
        }
        public bool isReady => (img != null);

        /// <summary>
        /// Set once the link URL has loaded without error. A valid item that comes up again in the
        /// queue waits before its next attempt.
        /// </summary>
        public bool isValid
        {
            get;
            private set;
        }

        public void SetValid()
        {
            isValid = true;
        }

        public void SetLoaded(Sprite img)
        {
            this.img = img;
        }
    }

    public static Sprite GetSprite(string id)
    {
        var find = processedItems.Find(itm => itm.id == id);
        if(find != null)
        {
            return find.img;
        }
        return null;
    }

    public static string GetUrl(string id)
    {
        var find = processedItems.Find(itm => itm.id == id);
        if(find != null)
        {
            return find.linkUrl;
        }
        return null;
    }

    public static void LoadCrosspromo(string json)
    {
        if(string.IsNullOrEmpty(json))
        {
            return;
        }

        // Entries missing either url or icon are skipped.
        var jsonObj = new JSONObject(json);
        string[] fieldNames = { "url", "icon" };
        lock (processedItems)
        {
            for (int i = 0; i < jsonObj.Count; i++)
            {
                if (jsonObj[i].HasFields(fieldNames))
                {
                    // Создаем уникальный хэш из ссылок
                    var jsonHash = MD5Hash(jsonObj[i].ToString());
                    // An entry with exactly the same text is not added again. A repeated call with
                    // the same JSON still starts a new pass for items that lack a sprite.
                    if (processedItems.FindIndex(itm => itm.id == jsonHash) >= 0)
                    {
                        continue;
                    }

                    // Values are URL-unescaped and stripped of backslashes. For example, an
                    // escaped "a\/b" becomes "a/b".
                    string linkUrl = ClearString(jsonObj[i].GetField(fieldNames[0]).str);
                    string iconUrl = ClearString(jsonObj[i].GetField(fieldNames[1]).str);

                    processedItems.Add(new Item(jsonHash, linkUrl, iconUrl));
                }
            }
        }
        // Each call starts a separate pass over the items that still lack a sprite.
        Instance.StartCoroutine(LoadAndValidateCrosspromo());
    }

    static IEnumerator LoadAndValidateCrosspromo()
    {
        // Real-time wait used both while offline and before retrying an item whose link is already
        // validated.
        float stopTimeSec = 5f;

        // Snapshot of the items without a sprite when the pass begins. Items added later are
        // handled by the next call's pass.
        Queue<Item> processQ = new Queue<Item>(processedItems.Count);
        lock (processedItems)
        {
            foreach (var item in processedItems.FindAll(itm => !itm.isReady))
            {
                processQ.Enqueue(item);
            }
        }

        while (processQ.Count > 0)
        {
            // While offline, nothing is dequeued; reachability is checked again every stopTimeSec
            // seconds of real time.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                // Если соединение не установлено, эмулируем таск чтобы его дождаться и начать работу
                var defaultWaiter = new WaitForSecondsRealtime(stopTimeSec);
                yield return defaultWaiter;
                continue;
            }

            var item = processQ.Dequeue();
            // A validated link here means an earlier icon download failed, so each retry is spaced
            // by stopTimeSec.
            if (item.isValid)
            {
                var defaultWaiter = new WaitForSecondsRealtime(stopTimeSec);
                yield return defaultWaiter;
            }

            // The link is requested only to see that it responds. On an error the item leaves this
            // pass and returns only with a later LoadCrosspromo call.
            WWW www = new WWW(item.linkUrl);
            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                // The link request is disposed before the variable is reused for the icon request.
                www.Dispose();
                item.SetValid();
                www = new WWW(item.iconUrl);

                yield return www;

                if (string.IsNullOrEmpty(www.error))
                {
                    // The pivot is the bottom-left corner, not the centre. Each read of www.texture
                    // makes a new texture, so it is read once.
                    var iconTexture = www.texture;
                    var itemTexture = Sprite.Create(iconTexture, new Rect(0, 0, iconTexture.width, iconTexture.height), new Vector2(0f, 0f));
                    // An item that another pass made ready meanwhile is not announced twice.
                    if(itemTexture != null && !item.isReady)
                    {
                        itemTexture.name = item.id;
                        item.SetLoaded(itemTexture);

                        if (OnNewItemIsReady != null)
                        {
                            OnNewItemIsReady(item.id);
                        }
                    }
                }
                else
                {
                    // Если ошибка - сбрасываем очередь чтобы дождаться новой попытки
                    processQ.Enqueue(item);
                }
            }
            // Disposes the last request, whether it was the link or the icon.
            www.Dispose();
        }
    }

    static string ClearString(string str) {
        return WWW.UnEscapeURL(str).Replace("\\", string.Empty);
    }

    /// <summary>
    /// Hex-encodes the 16-byte MD5 digest of the UTF-8 text as 32 lowercase characters, which serve
    /// as the item id.
    /// </summary>
    public static string MD5Hash(string input)
    {
        StringBuilder hash = new StringBuilder();
        using MD5CryptoServiceProvider md5provider = new MD5CryptoServiceProvider();
        byte[] bytes = md5provider.ComputeHash(new UTF8Encoding().GetBytes(input));
     
        for (int i = 0; i < bytes.Length; i++)
        {
            hash.Append(bytes[i].ToString("x2"));
        }
        return hash.ToString();
    }

}
