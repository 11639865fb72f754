/*
 * Checks the network by fetching a URL, then requests a JSON array of ad entries from a web
 * service and loads each entry's image into a sprite. Each image is read from a cached .jpg in
 * persistent storage when one exists; otherwise it is downloaded and written to that cache. The
 * three coroutines run as a chain: LetCheckTheConnection sets imInited on success and starts
 * GetAllData, which fills the arrays and starts DownloadAllImageIfNeed. Index i in _IMGName,
 * _IMGLink, _lAndroid, _lIOS and _Photos describes the same ad.
 */
using UnityEngine;
using LitJson;

public class MyPromotion : MonoBehaviour
{
	public bool imInited;

	public Sprite[] _Photos;

	/// <summary>
	/// GetAllData appends mySelf to this URL, so it must end with the query parameter that takes
	/// that value.
	/// </summary>
	public string webServiceUrl = "https://script.google.com/macros/s/YOUR_SCRIPT_ID/exec?action=GetMyAd&self=";
	public string connectionCheckUrl = "http://google.com";
	const string mySelf = "kpopnames";
	/// <summary>
	/// Seconds GetAllData waits for the ad list before giving up.
	/// </summary>
	const float maxWaitTime = 60f;

	/// <summary>
	/// Only the starting texture size; LoadImage then resizes the texture to the stored image's own
	/// dimensions.
	/// </summary>
	const int orgX = 480;
	const int orgY = 160;

	string saveFolder;

	/// <summary>
	/// These preset arrays are replaced in GetAllData by arrays sized to the number of JSON items.
	/// </summary>
	public string[] _IMGName = new string[15];
	public string[] _IMGLink = new string[15];
	public string[] _lAndroid = new string[15];
	public string[] _lIOS = new string[15];

	void Start()
	{
		// After a successful check imInited stays true, so a later Start on this instance neither
		// recreates the folder nor refetches.
		if (!imInited)
		{
			saveFolder = Application.persistentDataPath + "/Ads/";
			if (!System.IO.Directory.Exists(saveFolder)) System.IO.Directory.CreateDirectory(saveFolder);

			StartCoroutine(LetCheckTheConnection());
		}
	}

	System.Collections.IEnumerator LetCheckTheConnection()
	{
		WWW www = new WWW(connectionCheckUrl);
		yield return www;

		if (www.error == null)
		{
			imInited = true;
			StartCoroutine(GetAllData());
		}
	}

	System.Collections.IEnumerator GetAllData()
	{
		bool haveError = false;
		string connectionString = webServiceUrl + mySelf;
		Debug.Log("connectionString:\n" + connectionString);

		// The deadline is an absolute game time; started at Time.time 10, the request is abandoned
		// once Time.time reaches 70.
		float endWait = Time.time + maxWaitTime;
		WWW www = new WWW(connectionString);

		while (!www.isDone)
		{
			if (Time.time >= endWait)
			{
				Debug.Log("Over max wait time");
				haveError = true;
				yield break;
			}
			yield return null;
		}

		if (!www.isDone || !string.IsNullOrEmpty(www.error))
		{
			haveError = true;
			yield break;
		}

		if (!haveError)
		{
			string jsonData = www.text;
			JsonData[] jdItems;

			// A reply that does not parse as a JSON array ends the coroutine and leaves the
			// earlier arrays unchanged.
			try 
			{
				jdItems = JsonMapper.ToObject<JsonData[]>(jsonData);
			}
			catch
			{
				yield break;
			}

			if (jdItems != null)
			{
				_IMGName = new string[jdItems.Length];
				_IMGLink = new string[jdItems.Length];
				_lAndroid = new string[jdItems.Length];
				_lIOS = new string[jdItems.Length];
				_Photos = new Sprite[jdItems.Length];

				for (int i = 0; i < jdItems.Length; i++)
				{
					_IMGName[i] = (string)jdItems[i]["ImageName"];
					_IMGLink[i] = (string)jdItems[i]["ImageLink"];
					_lAndroid[i] = (string)jdItems[i]["Android"];
					_lIOS[i] = (string)jdItems[i]["iOS"];
				}

				StartCoroutine(DownloadAllImageIfNeed());

			}
		}
	}

	System.Collections.IEnumerator DownloadAllImageIfNeed()
	{
		for (int i = 0; i < _IMGLink.Length; i++)
		{
            // Names come from the server, so the resolved path is checked against saveFolder
            // before it is read or written.
            string thePath = saveFolder + _IMGName[i] + ".jpg";
            bool inSaveFolder = IsInsideSaveFolder(thePath);
            // An entry whose path falls outside the folder is still downloaded and shown but never
            // written to the cache.
            if (inSaveFolder && System.IO.File.Exists(thePath))
            {
                    byte[] bytes = System.IO.File.ReadAllBytes(thePath);

                    Texture2D grpTexture = new Texture2D(orgX, orgY, TextureFormat.ARGB32, false);
                    grpTexture.filterMode = FilterMode.Bilinear;
                    grpTexture.LoadImage(bytes);

                    Rect grpRect = new Rect(0f, 0f, grpTexture.width, grpTexture.height);
                    _Photos[i] = Sprite.Create(grpTexture, grpRect, new Vector2(0.5f, 0.5f));
                    yield return new WaitForEndOfFrame();
            }
            else
            {
                WWW _Connection = new WWW(_IMGLink[i]);
                yield return _Connection;

                // A failed download leaves that entry's _Photos slot null.
                if (_Connection.error == null && _Connection.bytes != null)
                {
                    if (inSaveFolder) System.IO.File.WriteAllBytes(thePath, _Connection.bytes);

                    Texture2D tex = _Connection.texture;
                    Rect rect = new Rect(0, 0, tex.width, tex.height);
                    _Photos[i] = Sprite.Create(tex, rect, new Vector2(0.5f, 0.5f));
                }
            }
		}
	}

	/// <summary>
	/// Resolves both paths to absolute form and tests the prefix ordinally; any exception from path
	/// resolution returns false, which turns off caching for that entry.
	/// </summary>
	bool IsInsideSaveFolder(string path)
	{
		try
		{
			string baseFull = System.IO.Path.GetFullPath(saveFolder);
			string full = System.IO.Path.GetFullPath(path);
			return full.StartsWith(baseFull, System.StringComparison.Ordinal);
		}
		catch (System.Exception)
		{
			return false;
		}
	}

}
