/*
 * Shows an image on this object's Image, or on its RawImage when there is no Image, from a
 * Hashtable value stored under attr. A Sprite is applied directly, a "head/N" string maps to a
 * built-in head, and an http(s) URL is loaded asynchronously. URL loads try, in order, a static
 * in-memory cache shared by all instances, then a PNG cache on disk keyed by Facebook id, then the
 * network through BestHTTP on iPhone or WWW elsewhere. Finished downloads become a sprite through
 * ImageLoadFinished and are added to the caches. When round is set, the shared material from Init
 * is swapped in or out depending on the kind of sprite.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using BestHTTP;
using UnityEngine;
using UnityEngine.UI;


public class ImgUtils : MonoBehaviour {
	public string url;
	public bool isFitImageSize;
	public bool round=false;
	public string attr;
    public bool doNotCache = true;
    /// <summary>
    /// Maximum age in days of a cached PNG on disk before setSyncImg downloads the image again.
    /// </summary>
    double timeToChangeImg = 5;//5天换一次头像
    /// <summary>
    /// Shared material loaded from Resources by Init, and null until Init runs; assigning it gives
    /// the round look, while setting img.material to null falls back to the default material.
    /// </summary>
    static Material mat;

    private Image _img;
    /// <summary>
    /// Image component fetched lazily and cached after the first successful lookup.
    /// </summary>
    private Image img
    {
        get
        {
            if (_img == null)
            {
                _img = gameObject.GetComponent<Image>();
            }
            return _img;
        }
    }

    public static void Init()
    {
        if (!isInited)
        {
            isInited = true;
            BestHTTP.HTTPManager.IsCachingDisabled = false;
            mat = Resources.Load("Material/Head") as Material;
        }
    }

    void Start() {
		url = url.Trim ();
		attr = attr.Trim ();
	}

    // 图片头像当前只有iOS使用BestHttp
    static int maxSize = 200;
    /// <summary>
    /// urls and textures are parallel lists that form the in-memory cache: the texture at an index
    /// belongs to the URL at the same index, up to maxSize entries.
    /// </summary>
    static List<string> urls = new List<string>();
    static List<Texture2D> textures = new List<Texture2D>();

    static string cacheDir = "img_cache/";
    static bool isInited = false;

    /// <summary>
    /// 图片接口一律异步加载，仅供直接填充数据
    /// </summary>
    void setSyncImg(string url)
    {
        if(string.IsNullOrEmpty(url))
        {
            return;
        }
        Texture2D tex = GetTexture(url);
        if (tex != null)
        {
            ImageLoadFinished(tex);
            return;
        }

        // Disk cache files are named after the numeric Facebook id in the URL, so only URLs that
        // match that pattern can be served from disk.
        string fbid = GetFBIdFromUrl(url);
        DateTime time = FileEx.GetLastWriteTime(GetCacheFilePath() + fbid + ".png");
        // True when the cached file is stale: for a file written 6 days ago, now is past the write
        // time plus 5 days, so the image is downloaded again.
        bool imgTime = DateTime.Compare(DateTime.Now, time.AddDays(timeToChangeImg)) > 0;
        // The user's own headUrl always skips the disk cache.
        if (!string.IsNullOrEmpty(fbid) && Global.userData.headUrl != url && File.Exists(GetCacheFilePath() + fbid + ".png") && !imgTime)
        {
            CoroutineProxy.Start(loadFromFile(fbid));
        }
        else
        {
            // While a Facebook picture downloads, a built-in head sprite is shown, with the
            // default material when round is set.
            if (isFBHead(url))
            {
                //强制替换FB头像
                if(round)
                {
                    img.material = null;
                }
                img.sprite = Global.GetHead(26);    
            }
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                LoadWithBestHttp(url);
            }
            else
            {
                CoroutineProxy.Start(LoadWithWWW(url));
            }
        }
    }
    public void updateData(Hashtable data) {
        Image img = this.gameObject.GetComponent<Image>();
        RawImage rimg = null;
        if(img == null)
        {
            rimg = this.gameObject.GetComponent<RawImage>();
        }

        // An optional bool under attr + "_display" toggles visibility of the Image, or of the
        // RawImage when no Image is present.
        if (data.ContainsKey(attr+"_display")) {
            if(img != null)
            {
                img.enabled = (bool)data[attr + "_display"];
            }
            else
            {
                rimg.enabled = (bool)data[attr + "_display"];
            }


        }
        if (data.ContainsKey(attr)) {
            // Only an exact Sprite type matches here; other value types fall through to the string
            // check.
            if (data[attr].GetType() == typeof(Sprite))
            {
      
                Sprite sp = (Sprite)data[attr];
                if (img != null)
                {
                    // Sprites whose UVs do not span the full texture, such as atlas frames, must
                    // use the default material; full-texture sprites get mat when round is set.
                    bool isNormalUV = IsNormalUV(sp);
                    //non-normal的休眠动画要用默认材质
                    if (IsUsingRoundMaterial() && !isNormalUV)
                    {
                        img.material = null;
                    }
                    else
                    {
                        if (round && isNormalUV && !IsUsingRoundMaterial())
                        {
                            img.material = mat;
                        }
                    }

                    img.sprite = sp;
                }
                else
                {
                    rimg.texture = sp.texture;
                }

                if (sp!=null && isFitImageSize) {
                    gameObject.GetComponent<RectTransform> ().sizeDelta = new Vector2(sp.rect.width,sp.rect.height);
                }
            } else if (data[attr].GetType() == typeof(string)) {
				string converted = (string)data [attr];
                string loweredConverted = converted.ToLower();
                if (converted.StartsWith("http://") || converted.StartsWith("https://"))
                {
                    url = converted;
                    setSyncImg(converted);
                }
				else {
					Sprite sprite = null;
                    if (loweredConverted.StartsWith("head/"))
                    {
                        sprite = Global.GetHead(int.Parse(converted.Substring(5)));
                    }
					if (sprite != null) {
						if (round && img != null) {
                            if (loweredConverted.StartsWith("head/"))
                            {
                                // Built-in head sprites are shown without the round material.
                                if (img.material.ToString().Contains("Head"))
                                {
                                    img.material = null;
                                }
                            }
                            else
							{
                                if (!IsUsingRoundMaterial())
                                {
                                    img.material = mat;
                                }
							}

						}

                        if (img != null)
                        {
                            img.sprite = sprite;
                        }
                        else
                        {
                            rimg.texture = sprite.texture;
                        }
					}

				}
            }
        }
    }

    bool IsUsingRoundMaterial()
    {
        // Identifies the round material by the text "Head" in the material's string form, which
        // includes its name.
        return img.material.ToString().Contains("Head");
    }

    public void updateImage(Hashtable ht) {
		if (attr.Length > 0) {
			if (ht.ContainsKey(attr)) {
				// Any value is turned into a string, and setSyncImg ignores empty ones.
				setSyncImg (ht [attr].ToString ());
			}
		}
	}

    void LoadWithBestHttp(string url)
    {
        HTTPManager.SendRequest(url, OnImageDownloaded);
    }

    void OnImageDownloaded(HTTPRequest request, HTTPResponse response)
    {
        if(response != null && response.IsSuccess)
        {
            // Only a successful response is decoded and cached.
            ImageLoadFinished(response.DataAsTexture2D);
            // Unlike the WWW path, this caches the result under the request URI even for the
            // user's own headUrl, so the image may also be written to disk.
            SaveImgToLocal(response.DataAsTexture2D, request.Uri.ToString());
        }
    }

    static bool isFBHead(string url)
    {
        return url.Contains("facebook.com");
    }

    IEnumerator LoadWithWWW(string url)
    {
        WWW www = new WWW(url);
        yield return www;

        if (string.IsNullOrEmpty(www.error)) {

            ImageLoadFinished(www.texture);
            // The user's own head is kept only in memory and is never written to disk.
            if(url != Global.userData.headUrl)
            {
                SaveImgToLocal(www.texture, url);
            }
            else
            {
                AddTexture(url, www.texture);
            }
		}
    }

    void ImageLoadFinished(Texture2D image)
    {
        // When the texture or the target Image is missing, an error is logged and the call ends
        // without changes.
        if(image == null || img == null || gameObject == null)
        {
            Debug.LogError(string.Format("NullReference. image:{0}   img:{1}  gameObject:{2}.", image == null, img == null, gameObject == null));
            return;
        }

        RectTransform rectT = gameObject.GetComponent<RectTransform>();
        if (rectT == null)
        {
            Debug.LogError(string.Format("NullReference. rectT:{0}", rectT == null));
            return;
        }

        Rect rect;
        float min = Mathf.Min(image.width, image.height);
        rect = new Rect(0, 0, image.width, image.height);

        if (round && !IsUsingRoundMaterial())
        {
            img.material = mat;
        }

        // The sprite covers the whole texture and uses the RectTransform's pivot, so it lines up
        // with the layout.
        img.sprite = Sprite.Create(image, rect, rectT.pivot);
    }

    public bool IsNormalUV(Sprite sp)
    {
        // Any UV coordinate strictly between 0 and 1 makes the result false: an atlas sprite with
        // x 0.25 is not normal, while a sprite over the full texture with corners at 0 and 1 is.
        // An empty UV array counts as normal.
        bool isNormalUV = true;
        Vector2[] uvs = sp.uv;
        for (int i = 0, count = uvs.Length; i < count; i++)
        {
            if ((uvs[i].x > 0 && uvs[i].x < 1) || (uvs[i].y > 0 && uvs[i].y < 1))
            {
                isNormalUV = false;
            }
        }
        return isNormalUV;
    }
    void SetWithDefaultImg( Sprite sp )
    {
        img.material = null;
        img.sprite = sp;
    }

    public void RoundImage(UserImageType imgType)
    {
        // Facebook images get mat and System images lose it, each only when round is set; other
        // values change nothing.
        switch (imgType)
        {
            case UserImageType.Facebook:
                if (round && !IsUsingRoundMaterial())
                {
                    img.material = mat;
                }
                break;
            case UserImageType.System:
                if (round && IsUsingRoundMaterial())
                {
                    img.material = null;
                }
                break;
        }
    }

    IEnumerator loadFromFile(string fbid)
    {
        // Reads the cached PNG through WWW, using a File: URL built from the cache directory and
        // the id.
        string filePath = "File:" + GetCacheFilePath() + fbid + ".png";
        WWW www = new WWW(filePath);
        yield return www;
        ImageLoadFinished(www.texture);
    }

    void SaveImgToLocal(Texture2D texture,string url)
    {
        // The disk write is skipped when doNotCache is true, which is the default, or in the
        // editor, but the texture always goes into the memory cache.
        if(!doNotCache && !Utils.IsUnityEditor() )//unity editor测试 不缓存
        {
            string fbid = GetFBIdFromUrl(url);
            string filePath = GetCacheFilePath() + fbid + ".png";
            FileEx.WriteBytes(filePath, texture.EncodeToPNG());
        }
        AddTexture(url, texture);
    }

    #region URL 处理

    static string GetCacheFilePath()
    {
        return Env.dataPath + cacheDir;
    }

    static string GetFBIdFromUrl(string url)
    {
        string str = string.Empty;
        Regex reg = new Regex(@"facebook.com/(?<fbid>\d+)/");
        Match m = reg.Match(url);
        if (m.Success)
        {
            str = m.Groups["fbid"].Value;
        }
        return str;
    }
    #endregion

    static void AddTexture(string url, Texture2D texture)
    {
        // Empty URLs, null textures and URLs already present are ignored, so the first texture
        // stored for a URL stays cached.
        if (string.IsNullOrEmpty(url) || texture == null || urls.Contains(url))
        {
            return;
        }
        // When the cache is full, the oldest inserted entry is dropped from both lists at once so
        // their indices stay aligned; lookups do not refresh this order.
        if (urls.Count >= maxSize)
        {
            urls.RemoveAt(0);
            textures.RemoveAt(0);
        }
        urls.Add(url);
        textures.Add(texture);
    }

    static Texture2D GetTexture(string url)
    {
        // Linear search over at most maxSize entries; a miss returns null.
        int index = urls.IndexOf(url);
        if (index >= 0)
        {
            return textures[index];
        }
        return null;
    }

}
