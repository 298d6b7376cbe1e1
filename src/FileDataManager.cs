/*
 * Reads and writes UTF-8 text and image files under the application data path, with notes in a
 * Notes subdirectory created on demand. Every path comes from generateFilePath, and the caught
 * file errors are logged and shown as an error popup. It also lists or deletes item data
 * directories and reads the item id list from a JSON array file.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using MiniJSON;

public class FileDataManager : MonoBehaviour
{
	public const string ItemDataFileName = "itemData.txt";
	public const string LogDataFileName = "dialog.txt";
	public const string NoteDataDirName = "Notes";
	public const string NoteDataFileName = "note.txt";
    public const string ItemInfoFileName = "info.txt";
	
	private string applicationPath;

	public enum DataType
	{
		Item,
		Log,
		Note
	}
	// Use this for initialization
	void Awake ()
	{
		setApplicationPath ();
	}

	void setApplicationPath ()
	{
		// The macOS editor uses the temporary cache path; other platforms use the persistent data
		// path.
		if (Application.platform == RuntimePlatform.OSXEditor) {
			applicationPath = Application.temporaryCachePath;
		} else {
			applicationPath = Application.persistentDataPath;
		}
	}
	// Update is called once per frame

	void Update ()
	{
	}

	// ファイルパスを取得するメソッド
	private string generateFilePath (DataType type, string fileName)
	{
		string filePath = string.Empty;
		switch (type) {
		case DataType.Item:
			filePath = Path.Combine (applicationPath, fileName);
			break;
		case DataType.Log:
			filePath = Path.Combine (applicationPath, fileName);
			break;
		case DataType.Note:
			filePath = Path.Combine (applicationPath, NoteDataDirName);
			checkDirectoryPathExists (filePath);
			filePath = Path.Combine (filePath, fileName);
			break;
		}

		return filePath;
	}

	// ファイルパスをチェックして、なければ作成するメソッド
	bool checkDirectoryPathExists (string dirPath)
	{
		if (!Directory.Exists (dirPath)) {
			Directory.CreateDirectory (dirPath);
			return false;
		}
		return true;
	}

	// ファイルのパスをチェックして、なければ作成するメソッド
	bool checkFileExists (string filePath)
	{
		if (!File.Exists (filePath)) {
			createTextFile (filePath);
			return false;
		}
		return true;
	}
	//テキストを作成するメソッド
	void createTextFile (string filePath)
	{
		// Stream/Writerを使って新規作成するファイルを書き込む
		// streamに書き込み許可を与える
		using (FileStream fs = File.Create (filePath)) {
			fs.Close ();
		}
	}

	/// <summary>
	/// WriteLine adds a line break, so with append true each call adds one line.
	/// </summary>
	public void SaveTextInformation (DataType type, string fileName, string content, bool append)
    {
		try {
			string filePath = generateFilePath (type, fileName);
			Debug.Log (filePath);
			using (StreamWriter writer = new StreamWriter (filePath, append, Encoding.UTF8)) {
				writer.WriteLine (content);
				writer.Close ();
			}
		} catch (FileNotFoundException e) {
			handleException (e);
		} catch (DirectoryNotFoundException e) {
			handleException (e);
		}
	}

	/// <summary>
	/// Returns null after an error popup when the file cannot be opened or read.
	/// </summary>
	public string LoadTextInformation (DataType type, string fileName)
	{
		string filePath = generateFilePath (type, fileName);
        Debug.Log (filePath);
		FileInfo fi = new FileInfo (filePath);
		string dataAsJson = string.Empty;
		try {
			using (StreamReader reader = new StreamReader (fi.OpenRead (), Encoding.UTF8)) {
				dataAsJson = reader.ReadToEnd ();
			}
		} catch (Exception e) {
			Debug.Log (e.Message);
			handleException (e);
			dataAsJson = null;
		}
		Debug.Log (dataAsJson);
		return dataAsJson;
    }

	/// <summary>
	/// 全データを削除する
	/// </summary>
	public void DeleteItemData ()
	{
		string itemDataPath = generateFilePath (DataType.Item, string.Empty);
		string[] filePath = Directory.GetFiles (itemDataPath);
		foreach (string file in filePath) {
			File.Delete (file);
		}
		string[] dirPath = Directory.GetDirectories (itemDataPath);
		foreach (string dir in dirPath) {
			Debug.Log ("dir is " + dir);
			string[] subFilePath = Directory.GetFiles (dir);
			foreach (string file in subFilePath) {
				Debug.Log ("subfile is " + file);
				File.Delete (file);
			}
			Directory.Delete (dir);
		}
	}

	/// <summary>
	/// Item ids are the names of the subdirectories under the data path.
	/// </summary>
	public List<string> GetItemIdListFromDir ()
	{
		List<string> itemList = new List<string> ();
		string itemDataPath = generateFilePath (DataType.Item, string.Empty);
		string[] dirPath = Directory.GetDirectories (itemDataPath, "*");
		foreach (string path in dirPath) {
			itemList.Add (Path.GetFileName (path));
		}
		return itemList;
	}

	/// <summary>
	/// メモリに保存したデータからすべてのitemデータのファイルパスを取得してリストに格納して返す
	/// </summary>
	public List<string> GetItemIdList ()
	{
		string logJson = LoadTextInformation (DataType.Item, ItemDataFileName);
		// A missing file makes LoadTextInformation return null. Deserialize then gives null, and
		// the list is empty.
		IList jsonList = (IList)MiniJSON.Json.Deserialize (logJson) ?? new List<object> ();
		List<string> itemList = new List<string> ();
		foreach (string item in jsonList) {
			itemList.Add (item);
		}
		return itemList;
	}

	public List<string> GetNoteList ()
	{
		List<string> noteList = new List<string> ();
		string noteDataPath = generateFilePath (DataType.Note, string.Empty);
		string[] filePath = Directory.GetFiles (noteDataPath, "*");
		foreach (string path in filePath) {
			noteList.Add (Path.GetFileName (path));
		}
		return noteList;
	}

	//保存済みの画像ファイルを読み込んで返す。読み込めなければnullを返す。
	public Texture2D LoadSavedImage (string fileName)
	{
		try {
			string filePath = generateFilePath (DataType.Item, fileName);
			byte[] fileData = File.ReadAllBytes (filePath);
			Texture2D texture = new Texture2D (100, 100, TextureFormat.RGBA32, false);
			if (texture.LoadImage (fileData)) {
				texture.Apply (true, true);
				return texture;
			} else {
				Debug.Log ("can not load image");
			}
		} catch (FileNotFoundException e) {
			handleException (e);
		} catch (DirectoryNotFoundException e) {
			handleException (e);
		}
		return null;
	}

	/// <summary>
	/// dirName and fileName are joined and resolved under the data path as an Item file.
	/// </summary>
	public Texture2D LoadSavedImage (string dirName, string fileName)
	{
		string imagePath = Path.Combine (dirName, fileName);
		return LoadSavedImage (imagePath);
	}

	/// <summary>
	/// Reads from a fixed folder under Application.dataPath; read errors are not caught here.
	/// </summary>
	public Texture2D LoadTest (string fileName)
	{
		string filePath = Path.Combine (Application.dataPath, "Resources/Hitomi/flower2/");
		filePath = Path.Combine (filePath, fileName);
		Debug.Log (filePath);

		byte[] fileData = File.ReadAllBytes (filePath);
		Texture2D texture = new Texture2D (100, 100, TextureFormat.RGBA32, false);
		if (texture.LoadImage (fileData)) {
			return texture;
		} else {
			Debug.Log ("can not load image");
		}
		return null;
	}

	/// <summary>
	/// Reads the item's info.txt under applicationPath; a missing file shows the error popup.
	/// </summary>
	public void LoadItemInfo (string itemId)
	{
		LoadTextInformation (DataType.Item, Path.Combine (itemId, ItemInfoFileName));
	}


	//例外処理に使うメソッド
	private void handleException (Exception e)
	{
		Debug.Log (e.StackTrace);
		ManagerList.PopupManager.PopupError (null);
	}
}
