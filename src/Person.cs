/*
 * Represents a social-network user, pooled so each id maps to one instance: Create returns the
 * stored Person for a known id and ignores the other arguments passed. Each new Person gets its
 * own copy of the default picture, which LoadPictureImpl overwrites with the downloaded image when
 * the URL ends in a supported extension. Equality and hashing go by id only.
 */
using System.Collections;
using UnityEngine;
using System;

public class Person {
	protected static Texture2D _defaultPicture;
	protected string _id;
	protected string _name;
	protected string _firstName;
	protected string _pictureUrl;
	protected Texture2D _picture;
	protected bool _picLoaded;
	
	private Person () {}
	private Person (string id, string name, string firstName, string pictureUrl) {
		_id = id;
		_name = name;
		_firstName = firstName;
		_pictureUrl = pictureUrl;
		// A per-person copy lets a downloaded image fill this texture while the shared default
		// stays unchanged.
		_picture = new Texture2D(defaultPicture.width, defaultPicture.height, TextureFormat.ARGB32, false);
		_picture.SetPixels(defaultPicture.GetPixels());
		_picture.Apply();
		// Kept across scene loads together with the pooled Person that owns it.
		GameObject.DontDestroyOnLoad(_picture);
	}
	
	protected static System.Collections.Generic.Dictionary<string, Person> pool = new System.Collections.Generic.Dictionary<string, Person>();
	protected static System.Collections.ArrayList supportedImages = new System.Collections.ArrayList(new string[] {".jpg", ".jpeg", ".png"});

	public static Texture2D defaultPicture {
		get {
			if (_defaultPicture == null) {
				_defaultPicture = (Texture2D)Resources.Load("default_user_pic");
				GameObject.DontDestroyOnLoad(_defaultPicture);
			}
			return _defaultPicture;
		}
	}

	public string id {
		get {
			return this._id;
		}
	}
	
	public string name {
		get {
			return this._name;
		}
	}
	
	public string firstName {
		get {
			return this._firstName;
		}
	}

	public string pictureUrl {
		get {
			return this._pictureUrl;
		}
	}

	public Texture2D picture {
		get {
			return this._picture;
		}
	}

	/// Construct a new person or return the existing instance if we have one.
	public static Person Create (string id, string name, string firstName, string pictureUrl) {
		Person p;
		// Entries are never removed here, so every pooled Person stays referenced; a null id makes
		// the dictionary throw.
		if (pool.ContainsKey(id)) { p = pool[id]; }
		else {
			p = new Person(id, name, firstName, pictureUrl);
			pool.Add(id, p);
		}
		return p;
	}

	/// Load the profile picture from the web
	public Coroutine LoadPicture () {
		return LoadPicture(false);
	}
	
	/// Load the profile picture from the web
	public Coroutine LoadPicture (bool forceReload) {
		return Coroutines.Run(LoadPictureImpl(forceReload));
	}
	
	protected IEnumerator LoadPictureImpl (bool reload) {
		if (_picLoaded && !reload) { yield break; }
		int dot = _pictureUrl.LastIndexOf('.');
		// The extension keeps its dot and is matched case-sensitively: "a.png" gives ".png" and
		// loads, "a.JPG" gives ".JPG" and is skipped, and a URL with no dot gives an empty string
		// and is skipped.
		string extension = dot >= 0 ? _pictureUrl.Substring(dot) : string.Empty;
		if (!supportedImages.Contains(extension)) { yield break; };
		WWW www = new WWW(_pictureUrl);
		yield return www;
		// On a download error _picLoaded stays false, so a later call tries again.
		if (!string.IsNullOrEmpty(www.error)) { yield break; }
		www.LoadImageIntoTexture(_picture);
		_picLoaded = true;
		
	}
	
	// Debug output
	public override string ToString ()
	{
		return "(id: "+_id+", name: "+_name+", firstName: "+_firstName+", picture: "+_pictureUrl+")";
	}
	
	public override bool Equals(object obj) {
		// Delegates to the == operator, which compares ids.
		return obj is Person && this == (Person)obj;
	}
	
	public override int GetHashCode() {
		return id.GetHashCode();
	}
	
	~Person () {
		GameObject.Destroy(_picture);
	}
	
	public static bool operator == (Person a, Person b) {
		// reference equality
		if (System.Object.ReferenceEquals(a, b)) { return true; }
		
		// null check
		if ((object)a == null || (object)b == null) { return false; }
		
		// value equality
		return a.id == b.id;
	}
	
	public static bool operator != (Person a, Person b) {
		return !(a == b);
	}
}
